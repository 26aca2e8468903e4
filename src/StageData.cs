/*
 * Holds one stage as a ScriptableObject asset: player start positions, enemies, bubble spawners,
 * boss, clear-food positions, six extra-bubble slots, rank time limits, and a grid of block cells
 * stored as rows. blockDataTbl is indexed [y].List[x], and GetBlockData treats row 0 as the floor.
 * SetBlockDataSize builds the grid, AppendBlockDataSize widens it and SetBlockData fills it.
 * RefreshDataTbl then trims empty right-hand columns and top rows and works out the displayed
 * extent in DispNumX and DispNumY. A stageID of -1, which Init restores, marks the asset as
 * holding no stage.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX
{
    /// <summary>
    /// ステージデータ格納クラス
    /// </summary>
    [CreateAssetMenu(menuName = "ScriptableObject/StageData", fileName = "StageData")]
    public class StageData : ScriptableObject
    {
        [SerializeField]
        private int stageID = -1;

        /// <summary>
        /// Indexed by (int)PLAYER_CTRL with no bounds check, so a value outside 0 to 3 throws.
        /// </summary>
        [SerializeField]
        private Vector3[] playerStartPos = new Vector3[4];
        public bool[] playerIsLeft = new bool[4];

        [SerializeField]
        public List<EnemyInfo> enemyList = new List<EnemyInfo>();

        [SerializeField]
        public List<BlockDataList> blockDataTbl = new List<BlockDataList>();

        [SerializeField]
        public List<BubbleSpownerInfo> spownerList = new List<BubbleSpownerInfo>();

        [SerializeField]
        public BOSS_KIND bossKind;

        /// <summary>
        /// Fifteen slots; the accessors ignore ids of 15 or more, but a negative id throws.
        /// </summary>
        [SerializeField]
        private Vector3[] clearFoodPos = new Vector3[15];



        /// <summary>
        /// One slot per extra kind, up to six; the accessors create a missing entry on first touch,
        /// so even a read can change the asset.
        /// </summary>
        [SerializeField]
        private ExtendBubbleInfo[] exBubbleInfos = new ExtendBubbleInfo[6];

        /// <summary>
        /// Both display counts are written by RefreshDataTbl and reset by Init.
        /// </summary>
        [SerializeField]
        public int DispNumX;
        [SerializeField]
        public int DispNumY;

		[SerializeField]
		public float clearRankTimeS;
		[SerializeField]
		public float clearRankTimeA;

		// 画像の指定のためのデータ
		public int imageDataID = 0;

        public BGM_ID bgmID = 0;

        public bool isHard;


        public void SetStageID(int id)
        {
            stageID = id;
        }

        public int GetStageID()
        {
            return stageID;
        }

        public bool IsData()
        {
            // True once SetStageID has given a non-negative id.
            return (stageID >= 0);
        }

        /// <summary>
        /// プレイヤーの初期位置取得
        /// </summary>
        /// <param name="pl"></param>
        /// <returns></returns>
        public Vector3 GetPlayerStartPos(PLAYER_CTRL pl)
        {
            return playerStartPos[(int)pl];
        }
        /// <summary>
        /// プレイヤーの初期位置設定
        /// </summary>
        /// <param name="pl"></param>
        /// <param name="pos"></param>
        public void SetPlayerStartPos(PLAYER_CTRL pl, Vector3 pos)
        {
            playerStartPos[(int)pl] = pos;
        }

        /// <summary>
        /// ステージクリア時の概観表示座標取得
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Vector3 GetClearFoodPos(int id)
        {
            if(id >= 15)
            {
                return Vector3.zero;
            }
            return clearFoodPos[id];
        }

        /// <summary>
        /// ステージクリア時の概観表示座標設定
        /// </summary>
        /// <param name="id"></param>
        /// <param name="pos"></param>
        public void SetClearFoodPos(int id, Vector3 pos)
        {
            if(id >= 15)
            {
                return;
            }
            clearFoodPos[id] = pos;
        }








        /// <summary>
        /// エキストラバブル出現設定状態取得
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsExBubble(EXTEND_KIND id)
        {
            if ((int)id >= 6) { return false; }
            if (exBubbleInfos[(int)id] == null) { exBubbleInfos[(int)id] = new ExtendBubbleInfo(); }
            return exBubbleInfos[(int)id].isSet;
        }
        /// <summary>
        /// エキストラバブル出現設定状態設定
        /// </summary>
        /// <param name="id"></param>
        /// <param name="tf"></param>
        public void SetExBubble(EXTEND_KIND id, bool tf)
        {
            if ((int)id >= 6) { return; }
            if (exBubbleInfos[(int)id] == null) { exBubbleInfos[(int)id] = new ExtendBubbleInfo(); }
            exBubbleInfos[(int)id].isSet = tf;
        }
        /// <summary>
        /// エキストラ出現時間取得
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public float GetExBubbleLife(EXTEND_KIND id)
        {
            if ((int)id >= 6) { return 0f; }
            if (exBubbleInfos[(int)id] == null) { exBubbleInfos[(int)id] = new ExtendBubbleInfo(); }
            return exBubbleInfos[(int)id].lifeTime;
        }
        /// <summary>
        /// エキストラ出現時間設定
        /// </summary>
        /// <param name="id"></param>
        /// <param name="sec"></param>
        public void SetExBubbleLife(EXTEND_KIND id, float sec)
        {
            if ((int)id >= 6) { return; }
            if (exBubbleInfos[(int)id] == null) { exBubbleInfos[(int)id] = new ExtendBubbleInfo(); }
            exBubbleInfos[(int)id].lifeTime = sec;
        }
        /// <summary>
        /// エキストラ出現座標取得
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Vector3 GetExBubblePos(EXTEND_KIND id)
        {
            if ((int)id >= 6) { return Vector3.zero; }
            if (exBubbleInfos[(int)id] == null) { exBubbleInfos[(int)id] = new ExtendBubbleInfo(); }
            return exBubbleInfos[(int)id].pos;
        }
        /// <summary>
        /// エキストラ出現座標設定
        /// </summary>
        /// <param name="id"></param>
        /// <param name="pos"></param>
        public void SetExBubblePos(EXTEND_KIND id, Vector3 pos)
        {
            if ((int)id >= 6) { return; }
            if (exBubbleInfos[(int)id] == null) { exBubbleInfos[(int)id] = new ExtendBubbleInfo(); }
            exBubbleInfos[(int)id].pos = pos;
        }


        /// <summary>
        /// 面データのサイズ設定
        /// newになったデータなのでinit
        /// </summary>
        /// <param name="w"></param>
        /// <param name="h"></param>
        public void SetBlockDataSize(int w, int h)
        {
            // w and h are the highest column and row indices, because both loops are inclusive: w
            // 3 and h 2 build 3 rows of 4 empty cells. Any existing grid is thrown away first.
            if (w < 0 || h < 0) { return; }

            blockDataTbl.Clear();
            for (int i=0;i<=h;i++)
            {
                List<BlockData> newList = new List<BlockData>();
                for(int j=0;j<=w;j++)
                {
                    BlockData newData = new BlockData(false);
                    newList.Add(newData);
                }
                BlockDataList dataList = new BlockDataList(newList);
                blockDataTbl.Add(dataList);
            }
        }
        /// <summary>
        /// 面データのサイズ拡張
        /// データがある場合に利用
        /// </summary>
        /// <param name="w"></param>
        /// <param name="h"></param>
        public void AppendBlockDataSize(int w, int h)
        {
            if (w < 0 || h < 0) { return; }

            // The width comes from row 0 alone, and no row or column is removed here.
            int xSize = GetXNum();
            int ySize = GetYNum();

            // Each existing row is widened with the missing width cells.
            for (int i = 0; i < ySize; i++)
            {
                List<BlockData> newList = new List<BlockData>();

                // Existing rows get cells from index xSize up to w inclusive, so they end w + 1
                // wide; if w is below xSize, nothing is added.
                for (int j = xSize; j <= w; j++)
                {
                    BlockData newData = new BlockData(false);
                    newList.Add(newData);
                }

                blockDataTbl[i].List.AddRange(newList);
            }
            // New rows are added only up to index h - 1, so the grid ends with h rows. Example: 3
            // rows of 4 widened with w 5 and h 4 gives rows 0 to 2 two more cells each and adds
            // row 3 with 6 cells, so 4 rows of 6.
            for (int i = ySize; i < h; i++)
            {
                List<BlockData> newList = new List<BlockData>();
                for (int j = 0; j <= w; j++)
                {
                    BlockData newData = new BlockData(false);
                    newList.Add(newData);
                }
                BlockDataList dataList = new BlockDataList(newList);
                blockDataTbl.Add(dataList);
            }
        }

        public void SetBlockData(BlockData data, int x,int y)
        {
            // Out-of-range coordinates are ignored silently; the grid never grows here.
            if (x < 0 || y < 0) { return; }
            if (blockDataTbl.Count <= y) { return; }
            if (blockDataTbl[y].List.Count <= x) { return; }
            blockDataTbl[y].List[x] = data;
        }

        public bool GetBlockData(ref BlockData data, int x, int y)
        {
            // Returns false and leaves data unchanged when x or y falls outside the grid; each
            // row's own width is checked.
            if (x < 0 || y < 0) { return false; }
            if (blockDataTbl.Count <= y) { return false; }
            if (blockDataTbl[y].List.Count <= x) { return false; }
            data = blockDataTbl[y].List[x];

            //y==0は誰がみても床なので、コリジョンはあるってことが保証されないと構造が成り立たない
            if (y == 0)
            {
                data.isContact = true;
            }

            return true;
        }

        public bool IsExist()
        {
            return (GetXNum() > 0 && GetYNum() > 0);
        }

        public int GetXNum()
        {
            // Reports row 0's width as the grid width; an empty table gives 0.
            if (blockDataTbl.Count <= 0) { return 0; }
            return blockDataTbl[0].List.Count;
        }
        public int GetYNum()
        {
            return blockDataTbl.Count;
        }

        /// <summary>
        /// ステージサイズ比率
        /// </summary>
        /// <returns></returns>
        public float GetStageSizeRate()
        {
            // Compares the grid with a 50 by 26 cell size and returns the larger ratio: 60 by 20
            // gives 1.2 and about 0.77, so 1.2. An empty grid gives 0.
            float rateX = (float)GetXNum()/50f;
            float rateY = (float)GetYNum()/26f;

            if (rateX <= 0f && rateY < 0f)
            {
                return 1f;
            }
            if (rateX > rateY)
            {
                return rateX;
            }
            return rateY;
        }

        /// <summary>
        /// 最大高さ取得
        /// </summary>
        /// <returns></returns>
        public int GetMaxHeight()
        {
            // Scans from the top row down to row 3 and returns the first row whose every cell is
            // solid, meaning in contact and not one-way; a row with no cells also passes. Example:
            // 10 rows where only row 8 is full gives 8. If no row qualifies, or there are fewer
            // than four rows, the result is the row count plus 2.
            for(int i=blockDataTbl.Count - 1; i>2; i--)
            {
                List<BlockData> notSolid = blockDataTbl[i].List.FindAll(x => x.IsContact() == false || x.IsOneway() == true);
                if (notSolid.Count <= 0)
                {
                    return i;
                }
            }
            return GetYNum()+2;
        }

        /// <summary>
        /// ボス種類
        /// </summary>
        /// <returns></returns>
        public BOSS_KIND GetBossKind()
        {
            return bossKind;
        }

        public bool IsSkullStage()
        {
            // True when any enemy is one of the four skull kinds.
            return (enemyList.FindAll(e =>  e.enemyKind == ENEMY_KIND.SKULL_H ||
                                            e.enemyKind == ENEMY_KIND.SKULL_V ||
                                            e.enemyKind == ENEMY_KIND.SKULL_O_H ||
                                            e.enemyKind == ENEMY_KIND.SKULL_O_V).Count > 0);
        }

        public void RefreshDataTbl()
        {
            //X削り
            int lastXIndex = 0;

            foreach (var dataList in blockDataTbl)
            {
                // lastXIndex becomes one past the last active cell over all rows.
                int checkIndex = dataList.List.FindLastIndex(x => (x.IsActive() == true));
                ++checkIndex;
                if (checkIndex > lastXIndex)
                {
                    lastXIndex = checkIndex;
                }
            }
            // Every row is cut to lastXIndex cells, so a column survives only if some row has an
            // active cell at or past it; with no active cell anywhere, every row is emptied.
            foreach (var dataList in blockDataTbl)
            {
                int count = dataList.List.Count;
                if (count > lastXIndex)
                {
                    dataList.List.RemoveRange(lastXIndex, count - lastXIndex);
                }
            }


            //Y削り
            int lastYIndex = 0;
            // lastYIndex becomes one past the last row with an active cell, so only the empty rows
            // at the top are trimmed.
            for (int i=0;i<blockDataTbl.Count; ++i)
            {
                // Num is one past the row's last active cell, so a row with only inactive cells
                // counts as empty, and with no active cell at all every row is removed.
                if(blockDataTbl[i].Num() > 0)
                {
                    lastYIndex = i + 1;
                }
            }
            if(lastYIndex < blockDataTbl.Count)
            {
                blockDataTbl.RemoveRange(lastYIndex,blockDataTbl.Count - lastYIndex);
            }

            //表示範囲（スクロール範囲）を調べる
            DispNumX = 0;
            DispNumY = 0;
            // The display extent is measured after trimming, so displayed cells beyond the last
            // active column or above the last active row are already gone and do not count.
            foreach (var dataList in blockDataTbl)
            {
                // DispNumX is one past the last displayed cell over all rows.
                int checkIndex = dataList.List.FindLastIndex(x => (x.IsDisp() == true));
                if(checkIndex + 1 > DispNumX)
                {
                    DispNumX = checkIndex + 1;
                }
            }
            // Scans from the top down and stops at the first row with a displayed cell; if there
            // is none, DispNumY stays 0.
            for(int i = blockDataTbl.Count - 1; i >= 0; --i)
            {
                if (blockDataTbl[i].DispNum() <= 0)
                {
                    continue;
                }
                DispNumY = i + 1;
                break;
            }
        }

		public STAGE_CLEAR_RANK GetRank(float time)
		{
			// Lower is better: a time up to clearRankTimeS gives S, up to clearRankTimeA gives A,
			// and anything else gives B. Example: with limits 60 and 90, a 75 second clear gives
			// A. After Init both limits are 0, so any positive time gives B.
			if (time <= clearRankTimeS)
			{
				return (STAGE_CLEAR_RANK.S);
			}
			else if (time <= clearRankTimeA)
			{
				return (STAGE_CLEAR_RANK.A);
			}

			return (STAGE_CLEAR_RANK.B);
		}

		/// <summary>
		/// ステージのスコアのおおよその最大値
		/// ランダムの振れ幅は考慮せず、バブルが割れる前提
		/// </summary>
		/// <returns></returns>
		public int GetStageScoreMax()
		{
			int retScore = 0;

			// Sランクの概算を用いて、MAXを求める
			if(GlobalData.Instance)
			{
				FOOD_KIND foodKind = FoodManager.GetCreateFoodKind(enemyList.Count);
				int score = GlobalData.Instance.GetFoodInfo(foodKind, FOOD_SIZE.SMALL).score;
				int num = FoodManager.GetCreaFoodNum(STAGE_CLEAR_RANK.S, false);

				int score2 = GlobalData.Instance.GetFoodInfo(foodKind, FOOD_SIZE.LARGE).score;
				int num2 = FoodManager.GetCreaFoodNum(STAGE_CLEAR_RANK.S, true);

				// Small-food score for one food per enemy plus the S-rank small count, and
				// large-food score for the S-rank large count: small 100, 5 enemies, 3 extra
				// small, large 500 and 1 large give 100 × 8 + 500 = 1300. Without a GlobalData
				// instance the result is 0.
				retScore = score * (enemyList.Count + num) + score2 * num2;
			}

			return retScore;
		}
		/// <summary>
		/// Same estimate as the instance method, with the enemy count passed in instead of taken
		/// from enemyList.
		/// </summary>
		public static int GetStageScoreMax(int enemyNum)
		{
			int retScore = 0;

			// Sランクの概算を用いて、MAXを求める
			if(GlobalData.Instance)
			{
				FOOD_KIND foodKind = FoodManager.GetCreateFoodKind(enemyNum);
				int score = GlobalData.Instance.GetFoodInfo(foodKind, FOOD_SIZE.SMALL).score;
				int num = FoodManager.GetCreaFoodNum(STAGE_CLEAR_RANK.S, false);

				int score2 = GlobalData.Instance.GetFoodInfo(foodKind, FOOD_SIZE.LARGE).score;
				int num2 = FoodManager.GetCreaFoodNum(STAGE_CLEAR_RANK.S, true);

				retScore = score * (enemyNum + num) + score2 * num2;
			}

			return retScore;
		}

		/// <summary>
		/// 初期化
		/// 値の初期化
		/// 格納データの破棄
		/// </summary>
		public void Init()
        {
            // -1 makes IsData false until a new id is set.
            stageID = -1;

            for (int i=0;i< playerStartPos.Length;++i)
            {
                playerStartPos[i] = Vector3.zero;
            }
            for (int i = 0; i < playerIsLeft.Length; ++i)
            {
                playerIsLeft[i] = false;
            }

            enemyList.Clear();

            blockDataTbl.Clear();

            spownerList.Clear();

            for (int i = 0; i < clearFoodPos.Length; ++i)
            {
                clearFoodPos[i] = Vector3.zero;
            }
            // Existing extra-bubble entries are reset in place; null entries stay null until an
            // accessor creates them. imageDataID, bgmID and isHard are not reset here.
            for (int i = 0; i < exBubbleInfos.Length; ++i)
            {
                if (exBubbleInfos[i] != null)
                {
                    exBubbleInfos[i].init();
                }
            }


            bossKind = BOSS_KIND.NONE;

            DispNumX = 0;
            DispNumY = 0;
            clearRankTimeS = 0f;
            clearRankTimeA = 0f;
        }

        public override string ToString()
        {
            // JsonUtility writes the asset's public and SerializeField fields, including the block
            // grid and the lists.
            return JsonUtility.ToJson(this);
        }
    }
    /// <summary>
    /// エキストラバブル情報
    /// </summary>
    [System.Serializable]
    public class ExtendBubbleInfo
    {
        public bool isSet;
        public Vector3 pos;
        public float lifeTime;

        public void init()
        {
            isSet = false;
            pos = Vector3.zero;
            // New and reset entries default to off, at the origin, with 10 seconds of life.
            lifeTime = 10f;
        }

        public ExtendBubbleInfo()
        {
            init();
        }
    }

    // ブロック編集のための追加クラス
    // 自動で編集するにはデータが複雑すぎるのとソートが破綻するのでざっくり横にまとめるデータを作る
    [System.Serializable]
    public class BlockDataList
    {
        public List<BlockData> List = new List<BlockData>();

        public BlockDataList(List<BlockData> list)
        {
            // Keeps the passed list itself, so later changes to that list show in this row.
            List = list;
        }

        public int Num()
        {
            // One past the last active cell, or 0 when the row has none; inactive cells before
            // that cell still count.
            return List.FindLastIndex(x => (x.IsActive() == true)) + 1;
        }
        public int DispNum()
        {
            // Same as Num, but for displayed cells.
            return List.FindLastIndex(x => (x.IsDisp() == true)) + 1;
        }
    }
}
