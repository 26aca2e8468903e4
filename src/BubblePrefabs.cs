/*
 * ScriptableObject asset listing one bubble prefab per kind; GetPrefab returns the first entry
 * whose kind matches, or null when none does.
 */
using UnityEngine;

namespace LORNEREX
{
    [CreateAssetMenu(menuName = "ScriptableObject/BubblePrefabs", fileName = "BubblePrefabs")]
    public class BubblePrefabs : ScriptableObject
    {
        [SerializeField]
        private BubbleBase[] prefabs = new BubbleBase[(int)BUBBLE_KIND.NUM];

        public BubbleBase GetPrefab(BUBBLE_KIND kind)
        {
            for (int i = 0; i < prefabs.Length; i++)
            {
                // The array's order doesn't matter, because entries are matched by their kind
                // field.
                if (prefabs[i].kind == kind)
                {
                    return prefabs[i];
                }
            }

            return null;
        }
    }
}
