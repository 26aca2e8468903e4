/*
 * Holds the list of stage image assets and answers lookups by icon id or by editor tab, reading
 * each entry's iconData.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX
{
    [CreateAssetMenu(
    menuName = "ScriptableObject/EditImageDataTbl",
    fileName = "EditImageDataTbl")]
    public class EditImageDataTbl : ScriptableObject
    {
        [SerializeField]
        private List<EditImageData> list = new List<EditImageData>();

        public int GetDataNum()
        {
            return list.Count;
        }

        public EditImageData GetData(int id)
        {
            // Returns the first entry with a matching id, or null when none match.
            return list.Find(o => o.iconData.id == id);
        }

        public List<EditImageData> GetDataList(EditIconData.TAB_KIND kind)
        {
            // Returns a new list each call; TAB_KIND.ANY returns every entry.
            return list.FindAll(o => (kind == EditIconData.TAB_KIND.ANY || o.iconData.tabKind == kind));
        }

    }
}
