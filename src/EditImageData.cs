/*
 * Asset for one stage image choice: its icon data, stage layout, background music (AREA1 by
 * default) and boss kind. The hard flag is not stored but derived from the icon's tab. ToString
 * dumps the serialized fields as JSON.
 */
using UnityEngine;

namespace LORNEREX
{
    [CreateAssetMenu(
     menuName = "ScriptableObject/EditImageData",
     fileName = "EditImageData")]
    public class EditImageData : ScriptableObject
    {
        [SerializeField]
        public EditIconData iconData;

        [SerializeField]
        public StageData stageData;

        [SerializeField]
        public BGM_ID bgmID = BGM_ID.AREA1;

        [SerializeField]
        public BOSS_KIND bossKind;


        public bool IsHard()
        {
            // Hard means the icon sits on the HARD tab; a missing iconData counts as not hard.
            return (iconData != null && iconData.tabKind == EditIconData.TAB_KIND.HARD);
        }
        public BOSS_KIND GetBossKind()
        {
            return bossKind;
        }
        public override string ToString()
        {
            return JsonUtility.ToJson(this);
        }
    }
}
