/*
 * Asset describing one placeable editor enemy: its shared icon data, anger level, enemy kind and
 * hard flag. ToString dumps the serialized fields as JSON.
 */
using UnityEngine;

namespace LORNEREX
{
    [CreateAssetMenu(
     menuName = "ScriptableObject/EditEnemyData",
     fileName = "EditEnemyData")]
    public class EditEnemyData : ScriptableObject
    {
        [SerializeField]
        public EditIconData iconData;

        [SerializeField]
        public uint angryLv;

        [SerializeField]
        public ENEMY_KIND enemyKind;

        [SerializeField]
        public bool isHard = false;

        public override string ToString()
        {
            return JsonUtility.ToJson(this);
        }
    }
}
