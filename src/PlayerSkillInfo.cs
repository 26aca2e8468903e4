/*
 * Holds serialized data for one player skill: kind, counts per level, timing, images and text IDs.
 * The text getters turn IDs into translated strings through GlobalData and return an empty string
 * when it does not exist. Construction calls init, so a new instance starts with kind NONE.
 */
using UnityEngine;
using System;

/* プレイヤースキル情報 */
namespace LORNEREX
{
    [Serializable]
    public class PlayerSkillInfo
    {
        [SerializeField] public SKILL_KIND kind;// スキル種類
        /// <summary>
        /// One count for each level, from 1 to 3.
        /// </summary>
        [SerializeField] private int[] num = new int[3];    // 個数[LVn]

        [SerializeField] public float time; // スキル時間(秒)
        [SerializeField] public float size = 0.0f;

        /// <summary>
        /// One image per language, indexed by the language value.
        /// </summary>
        [ SerializeField, NamedArray(typeof(LANGUAGE))] public Sprite[] nameImg = new Sprite[15];
        [SerializeField] public float energyMax;    // スキル獲得時の所持エネルギー
        [SerializeField] public Sprite iconS, iconL;    // アイコン

        [SerializeField] public int skillNameID;             // スキル名ID
        [SerializeField] public int skillTextID;             // スキル説明ID
        [SerializeField] public int skillLvUpTextID;             // スキルレベルアップ説明ID

        [SerializeField] public Sprite itemIcon;
        [SerializeField] public int itemNameID;              // 出現アイテムの名前
        [SerializeField] public int itemTextID;              // 出現アイテムの説明

        // 出現数取得
        public int GetSkillNum(int lv)
        {
            // Levels outside 1 to 3 give 0. Level 2 reads num[1].
            if(lv<=0 || lv>3) { return 0; }
            return num[lv - 1];
        }

        // スキルの名前を取得
        public string GetSkillName()
        {
            if (GlobalData.Instance == null) return "";

            return GlobalData.Instance.GetTransTxt(skillNameID);
        }

        public Sprite GetNameImg()
        {
            // Uses the current language's image when the array is long enough. Otherwise it falls
            // back to the first entry, or returns null if the array is empty.
            if (GlobalData.Instance && nameImg.Length > (int)GlobalData.Instance.GetLanguage())
            {
                return nameImg[(int)GlobalData.Instance.GetLanguage()];
            }
            if (nameImg.Length > 0)
            {
                return nameImg[0];
            }
            return null;
        }

        // スキルの説明取得
        public string GetSkillText()
        {
            if (GlobalData.Instance == null) return "";

            return GlobalData.Instance.GetTransTxt(skillTextID);
        }
        public string GetSkillLvUpText()
        {
            if (GlobalData.Instance == null) return "";

            return GlobalData.Instance.GetTransTxt(skillLvUpTextID);
        }

        // 出現アイテムの名前取得
        public string GetItemName()
        {
            if (GlobalData.Instance == null) return "";

            return GlobalData.Instance.GetTransTxt(itemNameID);
        }

        // 出現アイテムの効果取得
        public string GetItemText()
        {
            if (GlobalData.Instance == null) return "";

            return GlobalData.Instance.GetTransTxt(itemTextID);
        }

        // データの初期化
        public PlayerSkillInfo init()
        {
            // Only these fields are reset. energyMax, the images and the item IDs keep their
            // values.
            kind = SKILL_KIND.NONE;

            for(int i = 0;i<num.Length;++i)
            {
                num[i] = 0;
            }
            time = 0.0f;
            size = 0.0f;
            skillNameID = 0;
            skillTextID = 0;
            // Returns itself so it can be chained, as PlayerSkillInfos does.
            return this;
        }

        public PlayerSkillInfo()
        {
            this.init();
        }

    }
}
