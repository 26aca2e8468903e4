/*
 * Keeps one scene-wide TrophyManager and turns game events into Steam achievements. Event methods
 * (stage clear, ending, EXTEND, star completion and others) pick a TrophyName. Every path ends in
 * UnlockTrophy(int), which looks up the achievement string, sets it, also sets entry 0 once every
 * other entry is held, and stores the stats. Nothing reaches Steam when SteamManager is not
 * initialized, yet the public unlock methods still return true. UnlockGuaranteeTrophy reissues
 * some unlocks from flags kept in save data.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

namespace LORNEREX
{
    public class TrophyManager : MonoBehaviour
    {
		//トロフィーのID
		public enum TrophyName
		{
			Trophy00,
			Trophy01,
			Trophy02,
			Trophy03,
			Trophy04,
			Trophy05,
			Trophy06,
			Trophy07,
			Trophy08,
			Trophy09,
			Trophy10,
			Trophy11,
			Trophy12,
			Trophy13,
			Trophy14,
			Trophy15,
			Trophy16,
			Trophy17,
			Trophy18,
		}

		/// <summary>
		/// Values are positions in the saved trophyFlag array used by UnlockGuaranteeTrophy, not
		/// TrophyName values; NUM bounds that loop.
		/// </summary>
		public enum GUARANTEE_TROPHY_ID
		{
			TROPHY_ID_13 = 0,
			TROPHY_ID_14 = 1,
			TROPHY_ID_15 = 2,
			TROPHY_ID_16 = 3,
			TROPHY_ID_06 = 4,
			TROPHY_ID_12 = 5,

			NUM = 6
		}

		//シングルトン実装
		private static TrophyManager _instance;
		public static TrophyManager Instance { get { return _instance; } }

		/// <summary>
		/// Key is the TrophyName value as an int. Key 0 is the all-achievements entry that
		/// UnlockTrophy sets itself, and IsGetAllAchievement walks keys 1 to Count-1, so keys must
		/// stay contiguous from 0.
		/// </summary>
		private readonly Dictionary<int, string> steamTrophyClearDic = new Dictionary<int, string>()
		{
			{ 0,	"NEW_ACHIEVEMENT_2_0" },		//9999個集める
			{ 1,	"NEW_ACHIEVEMENT_2_1" },		//１周クリア
			{ 2,	"NEW_ACHIEVEMENT_2_2" },		//ステージ１
			{ 3,	"NEW_ACHIEVEMENT_2_3" },		//ステージ２
			{ 4,	"NEW_ACHIEVEMENT_2_4" },		//ステージ３
			{ 5,	"NEW_ACHIEVEMENT_2_5" },		//ステージ４
			{ 6,	"NEW_ACHIEVEMENT_2_6" },		//ステージ５ クリア
			{ 7,	"NEW_ACHIEVEMENT_2_7" },		//ステージ６ クリア
			{ 8,	"NEW_ACHIEVEMENT_2_8" },		//ステージ７ クリア
			{ 9,	"NEW_ACHIEVEMENT_2_9" },		//ステージ８ クリア
			{ 10,	"NEW_ACHIEVEMENT_2_10" },		//ステージ９ クリア
			{ 11,	"NEW_ACHIEVEMENT_2_11" },		//ステージ10 クリア
			{ 12,	"NEW_ACHIEVEMENT_2_12" },		//ハードモードで１周クリア
			{ 13,	"NEW_ACHIEVEMENT_2_13" },		//EXTEND狙い(ノーマル)	フル１周クリア
			{ 14,	"NEW_ACHIEVEMENT_2_14" },		//EXTEND狙い(ハード)	フル１周クリア
			{ 15,	"NEW_ACHIEVEMENT_2_15" },		//ノーマルモードでスターを全て入手
			{ 16,	"NEW_ACHIEVEMENT_2_16" },		//ハードモードでスターを全て入手
			{ 17,	"NEW_ACHIEVEMENT_2_17" },		//収録ステージを1周クリア
			{ 18,	"NEW_ACHIEVEMENT_2_18" },		//チャレンジステージをクリア
		};

		//ステージクリアゲットトロフィー辞書
		private readonly Dictionary<int, TrophyName> stageClearDic = new Dictionary<int, TrophyName>()
		{
			{1,	TrophyName.Trophy01},
			{2,	TrophyName.Trophy02},
			{3,	TrophyName.Trophy03},
			{4,	TrophyName.Trophy04},
			{5, TrophyName.Trophy05},
			{6, TrophyName.Trophy07},
			{7, TrophyName.Trophy08},
			{8, TrophyName.Trophy09},
			{9, TrophyName.Trophy10},
			{10, TrophyName.Trophy11},
		};

        /// <summary>
        /// The first TrophyManager to wake becomes Instance and any later one destroys its whole
        /// GameObject; Instance is null until then.
        /// </summary>
        void Awake()
        {
            if (!_instance)
            {
                _instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

		void Start()
		{
		}

		public bool UnlockTrophy(int nextTrophyId)
		{
			// When Steam is not initialized the unlock is dropped, not queued, and the method
			// still returns true.
			if (SteamManager.Initialized) {
				SteamFriends.GetPersonaName();
				// An index missing from the dictionary throws KeyNotFoundException before any
				// stats are stored.
				SteamUserStats.SetAchievement(steamTrophyClearDic[nextTrophyId]);
				// The check runs after SetAchievement and before StoreStats, so both achievements
				// go out in the one StoreStats call.
				if(IsGetAllAchievement())
					SteamUserStats.SetAchievement(steamTrophyClearDic[0]);
				SteamUserStats.StoreStats();
			}
			return true;
		}

		bool IsGetAllAchievement()
		{
			bool isGetAchievement;
			// Returns false at once if entry 0 is already held, so it is not set again. Otherwise
			// it returns true only when keys 1 through Count-1 are all held, which is 18 checks
			// for 19 entries.
			SteamUserStats.GetAchievement(steamTrophyClearDic[0], out isGetAchievement);
			//既に取得済み
			if (isGetAchievement)return false;
			for (int i = 1; i < steamTrophyClearDic.Count; ++i) {
				SteamUserStats.GetAchievement(steamTrophyClearDic[i], out isGetAchievement);

				//1つでも取れていないものがある
				if (!isGetAchievement)return false;
			}
			return true;
		}

		public bool UnlockStageClearTrophy(int clearStage)
		{
			// clearStage must be 1 to 10. Stages 1 to 5 map to Trophy01 to Trophy05, while stages
			// 6 to 10 skip Trophy06 and map to Trophy07 to Trophy11, so stage 6 gives index 7. Any
			// other value throws KeyNotFoundException.
			UnlockTrophy((int)stageClearDic[clearStage]);
			return true;
		}
		public bool UnlockEndingTrophy(int hard)
		{
			// hard is compared with 0, so any non-zero value counts as hard and gives Trophy12.
			UnlockTrophy(hard == 0 ? (int)TrophyName.Trophy06 : (int)TrophyName.Trophy12);
			return true;
		}
		public bool UnlockCompleteEXTENDTrophy(bool isHard)
		{
			UnlockTrophy(isHard ? (int)TrophyName.Trophy14 : (int)TrophyName.Trophy13);
			return true;
		}
		public bool UnlockCompleteStarTrophy(int hard)
		{
			UnlockTrophy(hard == 0 ? (int)TrophyName.Trophy15 : (int)TrophyName.Trophy16);
			return true;
		}
		public bool UnlockOriginalClearTrophy()
		{
			// Uses the TrophyName overload, which casts to int and calls UnlockTrophy(int).
			UnlockTrophy(TrophyName.Trophy17);
			return true;
		}
		public bool UnlockChallengeClearTrophy()
		{
			UnlockTrophy(TrophyName.Trophy18);
			return true;
		}

		public bool UnlockTrophy(TrophyName trophyName)
		{
			UnlockTrophy((int)trophyName);
			return true;
		}



		//各EXTENDステージクリアで達成となるはずの
		//EXTENDトロフィーの保険処理
		public void UnlockGuaranteeTrophy(int clearStage)
		{
			// Rebuilt on every call. Keys are GUARANTEE_TROPHY_ID positions, so position 4 gives
			// Trophy06 and position 5 gives Trophy12.
			var guaranteeTrophyIdDic = new Dictionary<int, TrophyName>()
			{
				{(int)GUARANTEE_TROPHY_ID.TROPHY_ID_13, 	TrophyName.Trophy13},
				{(int)GUARANTEE_TROPHY_ID.TROPHY_ID_14, 	TrophyName.Trophy14},
				{(int)GUARANTEE_TROPHY_ID.TROPHY_ID_15, 	TrophyName.Trophy15},
				{(int)GUARANTEE_TROPHY_ID.TROPHY_ID_16, 	TrophyName.Trophy16},
				{(int)GUARANTEE_TROPHY_ID.TROPHY_ID_06, 	TrophyName.Trophy06},
				{(int)GUARANTEE_TROPHY_ID.TROPHY_ID_12, 	TrophyName.Trophy12}
			};

			// For each set save flag, the trophy is reissued only for a matching stage: position 4
			// on stage 5, position 5 on stage 10, positions 0 and 2 on stages 1 to 5, and
			// positions 1 and 3 on stages 6 to 10. Example: clearStage 5 with flags 0 and 4 set
			// unlocks Trophy13 and Trophy06, each with its own StoreStats.
			for (int i = 0; i < (int)GUARANTEE_TROPHY_ID.NUM; ++i){
				if (i == (int)GUARANTEE_TROPHY_ID.TROPHY_ID_06){
					//ノーマルＷ１判定
					if(GlobalData.Instance.saveData.param.trophyFlag[i])
					{
						if(clearStage == 5){
							UnlockTrophy((int)guaranteeTrophyIdDic[i]);
						}
					}
				}else if (i == (int)GUARANTEE_TROPHY_ID.TROPHY_ID_12){
					//ハードＷ１判定
					if(GlobalData.Instance.saveData.param.trophyFlag[i])
					{
						if(clearStage == 10){
							UnlockTrophy((int)guaranteeTrophyIdDic[i]);
						}
					}
				}else if (i == (int)GUARANTEE_TROPHY_ID.TROPHY_ID_13
					|| i == (int)GUARANTEE_TROPHY_ID.TROPHY_ID_15){
					//ノーマルEXTEND判定(フル１周)
					if(GlobalData.Instance.saveData.param.trophyFlag[i])
					{
						if(clearStage >= 1 && clearStage <= 5){
							UnlockTrophy((int)guaranteeTrophyIdDic[i]);
						}
					}
				}else if (i == (int)GUARANTEE_TROPHY_ID.TROPHY_ID_14
					|| i == (int)GUARANTEE_TROPHY_ID.TROPHY_ID_16){
					//ハードEXTEND判定
					if(GlobalData.Instance.saveData.param.trophyFlag[i])
					{
						if(clearStage >= 6 && clearStage <= 10){
							UnlockTrophy((int)guaranteeTrophyIdDic[i]);
						}
					}
				}
			}
		}


    }

}
