/*
 * Shows the skill gained from an area extension: its icon, a level badge, a count text and a
 * level-up description. Init looks up the current area's extendSkill in GlobalData and passes that
 * skill info on, and Awake clears the icon and text beforehand.
 */
using UnityEngine;

using UnityEngine.UI;

using LORNEREX;

namespace LORNEREX
{
    public class ExtendGetUI : UIPartController
    {
        [SerializeField]
        UnityEngine.UI.Image itemImg = null;
        [SerializeField]
        UnityEngine.UI.Image itemLvImg = null;
        [SerializeField]
        UnityEngine.Sprite[] itemLvSprites = null;
        [SerializeField]
        TMPro.TextMeshProUGUI itemNumTxt= null;
        [SerializeField]
        TranslationTMP itemInfoTMP = null;

        private void Start()
        {
        }

        private void Awake()
        {
            if (itemImg)
            {
                itemImg.sprite = null;
            }
            if (itemInfoTMP)
            {
                itemInfoTMP.SetText();
            }
        }

        public override void Init()
        {
            AreaData areaInfo = GlobalData.Instance.GetAreaData();
            // Without area data nothing changes beyond what Awake cleared.
            if (areaInfo != null)
            {
                PlayerSkillInfo info = GlobalData.Instance.GetSkillInfo(areaInfo.extendSkill);

                Init(info);
            }
        }

        public void Init(PlayerSkillInfo info)
        {
            // Null info leaves every field as it was.
            if (info != null)
            {
                int lv = GlobalData.Instance.GetSkillLevel(info.kind);
                // The level is clamped to the sprite range: with 3 sprites, -1 becomes 0 and 5
                // becomes 2.
                if(lv < 0)
                {
                    lv = 0;
                }
                if (lv >= itemLvSprites.Length)
                {
                    lv = itemLvSprites.Length - 1;
                }

                if (itemImg)
                {
                    itemImg.sprite = info.iconS;
                }
                if (itemLvImg)
                {
                    itemLvImg.sprite = itemLvSprites[lv];
                }
                if (itemNumTxt)
                {
                    // The count uses the clamped level, so it matches the badge shown.
                    itemNumTxt.SetText("× " + info.GetSkillNum(lv));
                }
                if (itemInfoTMP)
                {
                    itemInfoTMP.SetTextID(info.skillLvUpTextID);
                }
            }
        }


    }
}
