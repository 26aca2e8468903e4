/*
 * Holds per-area tuning data as a Unity asset and turns play results into scores and a star rank.
 * AreaDataTbl looks an area up by ID in its serialized list. Each AreaData owns its stages and
 * score settings. Its methods score clear time, chain count and a per-stage time bonus, and
 * compare a total against star thresholds derived from the stages' maximum scores.
 */
namespace LORNEREX
{
	using UnityEngine;
	using System.Collections.Generic;

	[CreateAssetMenu(menuName = "ScriptableObject/AreaDataTbl", fileName = "AreaDataTbl")]
	public class AreaDataTbl : ScriptableObject
	{
		[SerializeField]
		List<AreaData> list = new List<AreaData>();

		public AreaData GetAreaData(int areaID)
		{
			// Returns the first area whose areaID matches, or null when none does; entries with a
			// duplicate ID after the first are never reached.
			return list.Find(x => (x.areaID == areaID));
		}
	}


	[System.Serializable]
	public class AreaData
	{
		public int areaID;
		[NamedArray(typeof(LANGUAGE))]
		public Sprite[] areaNameSprites = new Sprite[15];
		public List<StageData> stageData = new List<StageData>();
		public SKILL_KIND presentSkill;
		public SKILL_KIND extendSkill;

		[SerializeField]
		int[] starScores = new int[3];
		[SerializeField]
		float clearTimeTarget = 300.0f;
		[SerializeField]
		int clearTimeScore = 50000;
		/// <summary>
		/// Indexed by chain count, and GetChainNumScore clamps to the last entry, so counts of 12
		/// and up all pay 1.5 times chainNumScore.
		/// </summary>
		float[] chainNumScoreRateTbl =
		{
			0.0f, 0.1f, 0.2f, 0.3f, 0.4f, 0.6f, 0.8f, 1.0f, 1.1f, 1.2f,
			1.3f, 1.4f, 1.5f, 1.5f, 1.5f
		};
		[SerializeField]
		int chainNumScore = 10000;
		/// <summary>
		/// Fallback star thresholds as fractions of the summed maximum stage score, for one, two
		/// and three stars.
		/// </summary>
		float[] starScoreRate = { 0.025f, 0.05f, 0.10f };

		[SerializeField]
		List<int> stageScore = new List<int>();

		public int GetClearTimeScore(float sec)
		{
			// 2倍以上はクリアタイム:0
			float timeRate = Mathf.Floor(sec) / clearTimeTarget;
			// Seconds are floored before the ratio is taken. With the defaults 300 and 50000,
			// 150.7 s gives 0.5 and 75000 points, 0 s gives the 100000 cap, and 600 s or more
			// gives 0.
			if (timeRate >= 2.0f)
			{
				return 0;
			}
			return Mathf.RoundToInt((float)clearTimeScore * (2.0f - timeRate));
		}

		public int GetChainNumScore(int num)
		{
			if (num < chainNumScoreRateTbl.Length)
			{
				// Integer division and then multiplication round down to a multiple of 10; with
				// the default 10000, a chain of 5 gives 6000.
				return (Mathf.RoundToInt((float)chainNumScore * chainNumScoreRateTbl[num]) / 10) * 10;
			}
			return (Mathf.RoundToInt((float)chainNumScore * chainNumScoreRateTbl[chainNumScoreRateTbl.Length - 1]) / 10) * 10;
		}

		public int GetStarNum(int score)
		{
			int starScore = 0;
			int playScore = 0;
			foreach (var stage in stageData)
			{
				// The thresholds scale with the sum of every stage's maximum score.
				playScore += stage.GetStageScoreMax();
			}

			// ★2倍で★3個
			for (int i = 2; i >= 0; --i)
			{
				// Checked from three stars down, so the highest threshold met wins. A fixed
				// threshold of zero or less falls back to the rate: a 1000000 total gives 25000,
				// 50000 and 100000, so a score of 60000 earns two stars.
				starScore = i < starScores.Length ? starScores[i] : 0;
				// 固定値が無い場合は算出
				if (starScore <= 0)
				{
					// 割合から算出
					starScore = Mathf.RoundToInt((float)(playScore * starScoreRate[i]));
				}

				// スコアを超えている場合
				if (score >= starScore)
				{
					return (i + 1);
				}
			}

			return 0;
		}

		/// <summary>
		/// 指定ステージ情報の取得
		/// </summary>
		public StageData GetStageData(int no)
		{
			// ステージの指定番号の範囲を超えていないかチェック
			if (stageData.Count <= no)
			{
				return null;
			}
			return stageData[no];
		}

		/// <summary>
		/// 指定ステージIDの取得
		/// </summary>
		public int GetStageID(int no)
		{
			// ステージの指定番号の範囲を超えていないかチェック
			if (stageData.Count <= no || stageData[no] == null)
			{
				return 0;
			}

			return stageData[no].GetStageID();
		}

		/// <summary>
		/// ステージの数を取得
		/// </summary>
		public int GetStageDataNum()
		{
			return stageData.Count;
		}

		/// <summary>
		/// 指定したデータがエリア最後のステージかを返す
		/// </summary>
		public bool IsLastStage(StageData data)
		{
			// ステージの指定番号の範囲を超えていないかチェック
			if (data == null)
			{
				return false;
			}
			if (stageData.Count <= 0)
			{
				return true;
			}
			// Compares with the last stage whose IsExist() is true, so trailing entries that don't
			// exist are ignored; when no entry exists FindLast yields null, and a non-null data is
			// then not last.
			return stageData.FindLast(x => x.IsExist()) == data;
		}

		/// <summary>
		/// ステージスコアの取得(時間ボーナスを除く)
		/// </summary>
		public int GetStageScore(int no)
		{
			// ステージの指定番号の範囲を超えていないかチェック
			if (stageData.Count <= no || stageData[no] == null)
			{
				return 0;
			}

			// Bounds are checked against stageData, but the value comes from the parallel
			// stageScore list, so that list needs an entry at every valid stage index.
			return stageScore[no];
		}


		/// <summary>
		/// 挑戦ステージのスコアボーナスを算出
		/// </summary>
		public int ChallengeStageScoreBonus(int stageNo, float sec)
		{
			// ステージの指定番号の範囲を超えていないかチェック
			StageData stage = GetStageData(stageNo);
			if (stage == null)
			{
				return 0;
			}

			// This local hides the stageScore field within the method.
			int stageScore = GetStageScore(stageNo);
			// Unlike GetClearTimeScore, the seconds aren't floored here. With a stage score of
			// 10000 and clearRankTimeS of 60, 30 s gives a rate of 0.5 and 15000, while 150 s
			// passes the 2.0 cutoff and gets the flat 10 percent, 1000.
			float timeRate = sec / stage.clearRankTimeS;
			// 2倍以上は残り時間ボーナス:0
			if (timeRate >= 2.0f)
			{
				// ボーナス0は法外なので、拡張で10%はあげる
				return Mathf.RoundToInt((float)stageScore * 0.1f);
			}
			return Mathf.RoundToInt((float)stageScore * (2.0f - timeRate));
		}

	}
}
