/*
 * Holds the list of block assets and answers lookups by icon id or by editor tab. Both lookups
 * read each entry's iconData, so every entry needs one assigned.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX
{
    [CreateAssetMenu(
    menuName = "ScriptableObject/EditBlockDataTbl",
    fileName = "EditBlockDataTbl")]
    public class EditBlockDataTbl : ScriptableObject
    {
        [SerializeField]
        private List<EditBlockData> list = new List<EditBlockData>();

        public int GetDataNum()
        {
            return list.Count;
        }

        public EditBlockData GetData(int id)
        {
            // Returns the first entry with a matching id, so later entries with the same id are
            // never found; returns null when none match.
            return list.Find(o => o.iconData.id == id);
        }

        public List<EditBlockData> GetDataList(EditIconData.TAB_KIND kind)
        {
            // Builds a new list on each call. With TAB_KIND.ANY, every entry is returned
            // regardless of its own tab.
            return list.FindAll(o => (kind == EditIconData.TAB_KIND.ANY || o.iconData.tabKind == kind));
        }

    }
}
