/*
 * Serializable icon description embedded in each block, enemy and image asset. The table lookups
 * match on id and filter on tabKind. The text ids select the info or unlock text shown by
 * EditIconObj. GetContentStatus asks GlobalData for this icon's status by kind and id.
 */
using UnityEngine;

namespace LORNEREX
{
    [System.Serializable]
    public class EditIconData
    {
        public enum ICON_KIND
        {
            IMAGE, BLOCK, ENEMY, WIND, SAVE, WORKSHOP,

            NUM,
        }

        public enum TAB_KIND
        {
            NORMAL,
            HARD,
            SKULL,
            ONEWAY,
            DAMAGE,
            ETC,

            /// <summary>
            /// ANY is a filter value for the table lookups that matches every entry; NUM is the
            /// count.
            /// </summary>
            ANY, NUM,
        }

        [SerializeField]
        public int id = -1;

        [SerializeField]
        public int infoTxtID = -1;

        [SerializeField]
        public int unlockTxtID = -1;

        [SerializeField]
        public ICON_KIND iconKind;

        [SerializeField]
        public TAB_KIND tabKind;

        [SerializeField]
        public Sprite sprite;

        public StageEditModeManager.CONTENT_STATUS GetContentStatus()
        {
            if(this == null)
            {
                return StageEditModeManager.CONTENT_STATUS.NUM;
            }
            // The status is fetched from GlobalData on each call rather than stored here.
            return GlobalData.Instance.GetEditContentStatus(iconKind, id);
        }

    }
}
