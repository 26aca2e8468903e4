/*
 * Asset describing one placeable editor block: its shared icon data, model and decoration model
 * file names, kind, size and hard flag. EditBlockDataTbl finds these assets by iconData.id.
 * ToString dumps the serialized fields as JSON.
 */
using UnityEngine;

namespace LORNEREX
{
    [CreateAssetMenu(
     menuName = "ScriptableObject/EditBlockData",
     fileName = "EditBlockData")]
    public class EditBlockData : ScriptableObject
    {
        [SerializeField]
        public EditIconData iconData;
        [SerializeField]
        public string modelFileName;
        [SerializeField]
        public string decoModelFileName;

        /// <summary>
        /// A public field of a serializable type is serialized by Unity even without the attribute.
        /// </summary>
        public BLOCK_KIND blockKind;

        [SerializeField]
        public BLOCK_SIZE blockSize;

        [SerializeField]
        public bool isHard = false;

        public override string ToString()
        {
            return JsonUtility.ToJson(this);
        }
    }
}
