/*
 * Holds the list of enemy assets and answers lookups by icon id or by editor tab, reading each
 * entry's iconData.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX
{
    [CreateAssetMenu(
    menuName = "ScriptableObject/EditEnemyDataTbl",
    fileName = "EditEnemyDataTbl")]
    public class EditEnemyDataTbl : ScriptableObject
    {
        [SerializeField]
        private List<EditEnemyData> list = new List<EditEnemyData>();

        public int GetDataNum()
        {
            return list.Count;
        }

        public EditEnemyData GetData(int id)
        {
            // Returns the first entry whose id matches, or null when none does; duplicate ids
            // after the first are unreachable.
            return list.Find(o => o.iconData.id == id);
        }

        public List<EditEnemyData> GetDataList(EditIconData.TAB_KIND kind)
        {
            // Returns a new list each call; TAB_KIND.ANY matches every entry.
            return list.FindAll(o => (kind == EditIconData.TAB_KIND.ANY || o.iconData.tabKind == kind));
        }

    }
}
