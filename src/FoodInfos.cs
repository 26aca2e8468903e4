/*
 * Stores score and energy per food kind and size in an asset table. A lookup returns the first
 * entry matching both, or else a default built by init.
 */
using UnityEngine;

namespace LORNEREX
{
    [System.Serializable]
    public struct FoodInfo
    {
        [SerializeField]
        public FOOD_KIND kind;
        [SerializeField]
        public FOOD_SIZE size;
        [SerializeField]
        public int score;
        [SerializeField]
        public float energy;

        /// <summary>
        /// Sets BANANA, SMALL, zero score and zero energy on this copy and returns it, so a missing
        /// table entry yields food worth nothing.
        /// </summary>
        public FoodInfo init()
        {
            kind = FOOD_KIND.BANANA;
            size = FOOD_SIZE.SMALL;
            score = 0;
            energy = 0f;
            return this;
        }
    }

    // 食べ物情報
    [CreateAssetMenu(menuName = "ScriptableObject/FoodInfos", fileName = "FoodInfos")]
    public class FoodInfos : ScriptableObject
    {
        [SerializeField]
        FoodInfo[] foodInfos = new FoodInfo[7];

        public FoodInfo GetFoodInfo(FOOD_KIND kind, FOOD_SIZE size)
        {
            foreach (FoodInfo foodInfo in foodInfos)
            {
                if (foodInfo.kind == kind && foodInfo.size == size)
                {
                    return foodInfo;
                }
            }
            return new FoodInfo().init();
        }
    }
}
