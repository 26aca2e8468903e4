/*
 * Keeps a pool of food objects and spawns them as regular drops, stage-clear rewards and boss
 * food. PoolCreate must fill the pool first. Each create call takes the first idle object and
 * returns null when none is free. Clear-reward counts per rank live in a static table that also
 * feeds the maximum-count queries. Food stats come from GlobalData, and regular drops report their
 * kind to StageManager.
 */
using LORNEREX;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LORNEREX
{
    public class FoodManager : Singleton<FoodManager>
    {
        [SerializeField]
        int poolNum = 128;
        [SerializeField]
        FoodObject foodPrefab;

        List<FoodObject> foods = new List<FoodObject>();

        static FOOD_KIND[] foodArray = new FOOD_KIND[]
        {
            FOOD_KIND.BANANA,
            FOOD_KIND.BANANA,
            FOOD_KIND.ORANGE,
            FOOD_KIND.PEACH,
            FOOD_KIND.WATERMELON,
            FOOD_KIND.GRAPE,
            FOOD_KIND.PINEAPPLE,
            FOOD_KIND.DIAMOND
        };

        /// <summary>
        /// Counts past the end of the table clamp to its last entry: 0 and 1 give BANANA, and 7 or
        /// more gives DIAMOND.
        /// </summary>
        public static FOOD_KIND GetCreateFoodKind(int cnt)
        {
            if (cnt >= foodArray.Length)
            {
                return foodArray[foodArray.Length - 1];
            }
            return foodArray[cnt];
        }

        private struct ClearFoodNumData
        {
            public int smallNum;
            public int largeNum;

            public ClearFoodNumData(int s, int b)
            {
                smallNum = s;
                largeNum = b;
            }
        }

        /// <summary>
        /// Ranks not listed here produce no clear food.
        /// </summary>
        private static Dictionary<STAGE_CLEAR_RANK, ClearFoodNumData> clearFoodNumDic = new Dictionary<STAGE_CLEAR_RANK, ClearFoodNumData>()
        {
            { STAGE_CLEAR_RANK.B, new ClearFoodNumData(3, 0) },
            { STAGE_CLEAR_RANK.A, new ClearFoodNumData(8, 1) },
            { STAGE_CLEAR_RANK.S, new ClearFoodNumData(12, 3) },
        };

        // クリア餌の生成数を取得
        public static int GetCreaFoodNum(STAGE_CLEAR_RANK rank, bool isLarge)
        {
            if (clearFoodNumDic.ContainsKey(rank))
            {
                if (!isLarge)
                {
                    return clearFoodNumDic[rank].smallNum;
                }
                else
                {
                    return clearFoodNumDic[rank].largeNum;
                }
            }
            return 0;
        }

        /// <summary>
        /// With the table as shown, this gives 15 in total for rank S, made of 3 large and 12
        /// small.
        /// </summary>
        public int ClearFoodMaxNum()
        {
            return clearFoodNumDic.Values.Max(x => x.largeNum + x.smallNum);
        }

        public int ClearFoodMaxNumLarge()
        {
            return clearFoodNumDic.Values.Max(x => x.largeNum);
        }

        public int ClearFoodMaxNumSmall()
        {
            return clearFoodNumDic.Values.Max(x => x.smallNum);
        }

        public void PoolCreate()
        {
            // Only tops the pool up to poolNum, so repeat calls add nothing once it is full; a
            // failed Instantiate leaves a gap that a later call fills.
            if (foods.Count >= poolNum)
            {
                return;
            }
            for (int i = foods.Count; i < poolNum; i++)
            {
                FoodObject temp = Instantiate(foodPrefab);
                if (temp)
                {
                    temp.transform.parent = transform;
                    temp.SetIdle();
                    foods.Add(temp);
                }
            }
        }

        public FoodObject FoodCreate(FOOD_KIND kind, FOOD_SIZE size, Vector2 pos, bool isClearFood)
        {
            FoodObject f = foods.Find(x => x.IsIdle());
            FoodInfo info = GlobalData.Instance.GetFoodInfo(kind, size);
            // The position is passed through AdjustStagePos, which BossFoodCreate does not do.
            pos = StageManager.Instance.AdjustStagePos(pos);

            // The kind is reported to StageManager before the pool check, so it is recorded even
            // when no idle object is found.
            if(!isClearFood)
                StageManager.Instance.SetClearFoodKind(kind);

            if (f != null)
                return f.Init(info, pos, isClearFood);
            return null;
        }

        public void ClearFoodsCreate(ref StageData data, STAGE_CLEAR_RANK rank, FOOD_KIND kind)
        {
            if (!clearFoodNumDic.ContainsKey(rank))
            {
                return;
            }
            // 大きい餌の設定
            for (int i = 0; i < clearFoodNumDic[rank].largeNum; i++)
            {
                FoodCreate(kind, FOOD_SIZE.LARGE, data.GetClearFoodPos(i), true);
            }
            // Large and small food share the position slots. Large food uses indices 0 to
            // largeNum-1 and small food continues from there; for rank A that is slot 0 large and
            // slots 1 to 8 small.
            int cnt = clearFoodNumDic[rank].largeNum;
            for (int i = cnt; i < clearFoodNumDic[rank].smallNum + cnt; i++)
            {
                FoodCreate(kind, FOOD_SIZE.SMALL, data.GetClearFoodPos(i), true);
            }
        }

        // ボスの食べ物生成
        public FoodObject BossFoodCreate(FOOD_KIND kind, FOOD_SIZE size, Vector2 pos)
        {
            FoodObject f = foods.Find(x => x.IsIdle());
            FoodInfo info = GlobalData.Instance.GetFoodInfo(kind, size);
            if (f != null)
                return f.InitBossFood(info, pos);
            return null;
        }

        public void DestroyAllFood()
        {
            // Every pooled object has its model returned and is deactivated. State is left as it
            // was, but IsIdle treats inactive objects as free.
            for (int i = foods.Count - 1; i >= 0; i--)
            {
                DestroyFood(foods[i]);
            }
        }

        public void DestroyFood(FoodObject food)
        {
            food.ReturnPoolModel();
            food.gameObject.SetActive(false);
        }

        // オブジェクトが存在しているか確認する
        // true : 食べ物が存在している, false : 食べ物が存在していない
        public bool IsFood()
        {
            // True while any pooled object is active, has a model and is in a state other than
            // IDLE.
            if (foods.Exists(x => !x.IsIdle()))
            {
                return true;
            }
            return false;
        }
    }
}
