/*
 * Asset that owns a list of wind entries and looks them up by icon ID, by direction and power, or
 * by tab kind.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX
{
    [CreateAssetMenu(menuName = "ScriptableObject/EditWindDataTbl", fileName = "EditWindDataTbl")]
    public class EditWindDataTbl : ScriptableObject
    {
        [SerializeField] List<EditWindData> list = new List<EditWindData>();

        public int GetDataNum ()
        {
            return list.Count;
        }

        public EditWindData GetData (int id)
        {
            // Returns the first match, or null if no entry has that icon ID.
            return list.Find(o => o.iconData.id == id);
        }

        public EditWindData GetData(DIR dir, EditWindData.WindPower power)
        {
            // For NONE the direction is ignored, so the first NONE entry is returned for any dir.
            return list.Find(o => o.windPower == power && (power == EditWindData.WindPower.NONE || o.windDir == dir));
        }
        public List<EditWindData> GetDataList ( EditIconData.TAB_KIND kind )
        {
            // ANY returns every entry.
            return list.FindAll ( o => kind == EditIconData.TAB_KIND.ANY || o.iconData.tabKind == kind );
        }
    }
}
