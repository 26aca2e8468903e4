/*
 * Keeps the game's session-wide state in one persistent MonoBehaviour singleton and routes reads
 * and writes of saved progress through it. Per-area records in saveData.param.areaStats are looked
 * up by area ID and player count; most area getters and setters scan that array, act on the first
 * match, and fall back to a fixed default when nothing matches. Init should run before the rest,
 * since it prepares and loads save data and sets language, culture, volumes and player slots.
 * Initialize copies the shared area, skill, food and text assets, and the lookups that use them
 * fall back to defaults while they are missing. An edit stage, once set, changes the area ID,
 * stage ID, game mode and hard flag that callers see, and album and edit-content unlocks are
 * computed on demand from stars, clears and play flags.
 */
using Steamworks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace LORNEREX
{
	/// <summary>
	/// Session fields such as stageID, stageNo, playerEntry, playerModel and editStageData are kept
	/// outside saveData.param, so they are not part of what DataSave hands to saveData.Save.
	/// </summary>
	public class GlobalData : MonoBehaviour
	{
		/// <summary>
		/// Set by the first Awake to run and null until then, so Instance returns null if read
		/// before any GlobalData has woken.
		/// </summary>
		private static GlobalData _instance;
		/// <summary>
		/// Several methods here call through Instance instead of this; both refer to the same
		/// object as long as this component is the one that won in Awake.
		/// </summary>
		public static GlobalData Instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// Persistent progress: Init creates it when null, and every area, skill, album, movie and
		/// edit-status accessor indexes into its param, so those calls rely on Init having run.
		/// </summary>
		public BBSaveData saveData;
		
		// プレイヤーCPUのモデル
		private PLAYER_CTRL[] playerModel = new PLAYER_CTRL[4];

		// プレイヤー参加情報
		private bool[] playerEntry = new bool[4];
		
		// HボタンのTotalスコア
		private string TotalScore = "";

		//暗号鍵
		private String keyword = "KEY_PLACEHOLDER";
		
		//ゲームモード A：基本挑戦　B：エディットモード 
		private GAME_MODE gameMode = 0;

		// エンディングフラグ
		private bool isEnding = false;
		
		// 選択中のステージ番号 0～
		private int stageID = 0;

		// エディットモードの時の編集データ
		private StageData editStageData = null;

		// ゴール時に読む、次に行くべきステージ番号
		// 0～2の繰り返している場合があるので別で保有している
		private int stageNo = 0;

		// エリアの情報
		private AreaDataTbl areaDataTbl;

		// プレイヤースキル情報
		private PlayerSkillInfos skillInfos;

		// 食べ物情報
		private FoodInfos foodInfos;

		// ローカルSDカードのステージデータを使用する
		public bool useSDCardStageData = true;

		// 初期化済みかどうか
		public bool isInit;
		
		/// <summary>
		/// Init sets this to Japanese and InitTargetLanguage then replaces it from the Steam
		/// language; GetTransTxt, GetAreaNameSprite and SetCrossButtonType all read it.
		/// </summary>
		[SerializeField]
		private LANGUAGE language;
        /// <summary>
        /// Copy of the translation asset made in Initialize; loaded only once, because later calls
        /// skip it while it is set.
        /// </summary>
        private TranslationTextData transTxtData;

        /// <summary>
        /// Each asset is looked up in the share_data bundle and, when found, replaced by an
        /// Instantiate copy, so runtime changes never touch the loaded asset. A missing asset
        /// leaves its field as it was, and the matching getters then return their fallbacks.
        /// </summary>
        public IEnumerator Initialize()
        {
            // Only the translation data is guarded; the area, skill and food tables are looked up
            // and replaced again on every call.
            if (transTxtData == null)
            {
                var data = ResourceManager.Instance.FindAsset<TranslationTextData>("share_data", "translationText.asset", false);
                if (data)
                {
                    transTxtData = Instantiate(data);
                }
            }

            // GetAreaData and everything built on it return null or skip area checks while this
            // table is absent.
            var areaData = ResourceManager.Instance.FindAsset<AreaDataTbl>("share_data", "AreaDataTbl.asset", false);
            if (areaData)
            {
                areaDataTbl = Instantiate(areaData);
            }

            // Without this table GetSkillInfo returns a freshly initialised PlayerSkillInfo for
            // every kind.
            var skillData = ResourceManager.Instance.FindAsset<PlayerSkillInfos>("share_data", "PlayerSkillInfos.asset", false);
            if (skillData)
            {
                skillInfos = Instantiate(skillData);
            }

            // Without this table GetFoodInfo returns a new FoodInfo for every kind and size.
            var foodData = ResourceManager.Instance.FindAsset<FoodInfos>("share_data", "FoodInfos.asset", false);
            if (foodData)
            {
                foodInfos = Instantiate(foodData);
            }

            // Debug用：プレイヤー数を１人にする
            SetPlayerNum(1);

            // The coroutine ends on its first step because the lookups above return their results
            // directly and there is nothing to wait for.
            yield break;
        }

		/// <summary>
		/// The first instance to wake claims _instance; any later one destroys its whole
		/// GameObject, so other components on that object are removed along with it.
		/// </summary>
		private void Awake()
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

		//-------------------------------------------------------
		// 初期化
		//-------------------------------------------------------
		public void Init( bool isDebug = true )
		{
			// Temporary value; InitTargetLanguage below replaces it from the Steam client language
			// before anything in Init reads it.
			language = LANGUAGE.JPN;

			// 初期化
			InitTargetLanguage();

			// An existing saveData object is kept and reset by InitData rather than replaced, so
			// references other code holds to it stay valid.
			if (this.saveData == null)
			{
				this.saveData = new BBSaveData();
			}
			// Runs before the setters below because they write into saveData.param.
			this.saveData.InitData();

            // Debug start selects area -1, the value AddAreaID wraps to after 13; otherwise area
            // 1, which IsAreaOpen always reports as open.
            if (isDebug)
            {
                SetAreaID(-1);
            }
            else
            {
                SetAreaID(1);
            }


			 // All four slots start with no skill selected; these writes, like the area ID above,
			 // happen after InitData and before DataLoad.
			 SetSkillKind( PLAYER_CTRL.PL_1, SKILL_KIND.NONE );
			 SetSkillKind( PLAYER_CTRL.PL_2, SKILL_KIND.NONE );
			 SetSkillKind( PLAYER_CTRL.PL_3, SKILL_KIND.NONE );
			 SetSkillKind( PLAYER_CTRL.PL_4, SKILL_KIND.NONE );

            // データ読み込み
            DataLoad();

            //音量を初期化
            InitSoundVol();
            //プレイヤーモデルと参加者の選択を初期化
            InitPlayerEntry();
            // Each slot is mapped to its own model, and only player 1 is entered by
            // InitPlayerEntry just before.
            InitPlayerModel();
            // Drops key guide registrations made before this initialisation, so
            // UpdateButtonKeyConfig only reaches configs registered afterwards.
            KeyConfigGuideListList.Clear();

            // Set only after loading and all defaults are applied, so a true value means the whole
            // sequence finished.
            isInit = true;
        }

        //暗号化
        public string Encryption(byte[] _data)
        {
            // Each data byte is XORed with the key byte at the same position modulo the key length
            // and written as exactly three decimal digits, so the output is three times as long as
            // the input. Example: two bytes whose XORed values are 7 and 200 become "007200"; an
            // empty array gives an empty string.
            var data = _data;
            // The key is used as its UTF-8 bytes, the same conversion Decryption applies.
            var keyBytes = System.Text.Encoding.UTF8.GetBytes(this.keyword);

            //XOR演算で暗号化して文字列にする
            return data
                .Select((t, i) => (byte)(t ^ keyBytes[i % keyBytes.Length]))
                .Aggregate("", (x, y) => x + string.Format("{0:000}", y));
        }

        //複合化
        public byte[] Decryption(string _data)
        {
            // Inverse of Encryption: the text is cut into three-digit groups, each parsed as a
            // byte and XORed with the key byte at its position. The length is divided by three
            // with truncation, so trailing digits that don't fill a group are dropped; a group
            // that is not a number from 0 to 255 makes byte.Parse throw.
            var keyBytes = System.Text.Encoding.UTF8.GetBytes(this.keyword);

            var encryptedText = _data;

            //3桁単位で(byte変換してから)XOR演算で復号して配列にして返す
            return Enumerable
                .Repeat((byte)0, encryptedText.Length / 3)
                .Select((t, i) => byte.Parse(encryptedText.Substring(i * 3, 3)))
                .Select((t, i) => (byte)(t ^ keyBytes[i % keyword.Length]))
                .ToArray();
        }

        //NEWTOTAL算出・取得
        public int GetNewTotalScore()
        {
            //届いた暗号化データを複合化
            byte[] decrybyte = Decryption(TotalScore);
            //byteを文字列に変換暗号解除
            return Int32.Parse(System.Text.Encoding.UTF8.GetString(decrybyte));
        }

        //========================================================
        //  ハイスコアを設定
        //========================================================
        public bool SetHIScore(int id, int score, int playerNum = 1)
        {

            //スコアを文字列からbyteへ変換、暗号化のあと文字列に代入する
            byte[] array = Encoding.UTF8.GetBytes(score.ToString());
            // Stores the score as encrypted digit text for GetNewTotalScore, which SetRankingScore
            // uploads. This happens before the area lookup, so the last score passed is kept even
            // when no record matches; until it has run once TotalScore is empty and Int32.Parse in
            // GetNewTotalScore throws on it.
            this.TotalScore = Encryption(array);

            // Stops at the first record matching both area ID and player count and passes back
            // that record's own SetHIScore result.
            for (int i = 0; i < saveData.param.areaStats.Length; i++)
			{
				if( saveData.param.areaStats[i].IsAreaID(id, playerNum) )
				{
                    return saveData.param.areaStats[i].SetHIScore(score);
				}
			}

            // No record exists for this area and player count, so nothing was written to save
            // data.
            return false;
		}
		//========================================================
		//  ハイスコアを取得
		//========================================================
		public int GetHIScore(int id, int playerNum = 1)
		{
			// Returns the first matching record's score; 0 when none matches, the same value an
			// unplayed area would show.
			foreach (var area in saveData.param.areaStats)
			{
				if ( area.IsAreaID(id, playerNum) )
				{
					return area.hiscore;
				}
			}
			return 0;
		}


        /// <summary>
        /// エリアIDにおける最大ハイスコアを出す
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int GetHIScore(int id,bool multi)
        {
            //１人用のハイスコアを取得
            int hiScore = 0;
            // Single-player returns the first one-player record at once. Multi-player scans every
            // record and keeps the highest score among the 2-, 3- and 4-player ones. Example: 500,
            // 800 and 300 for two, three and four players give 800; no match gives 0.
            foreach (var area in saveData.param.areaStats)
            {
                if (multi == false)
                {
                    if (area.IsAreaID(id, 1))
                    {
                        return area.hiscore;
                    }
                }
                else
                {
                    if (area.IsAreaID(id, 2) || area.IsAreaID(id, 3) || area.IsAreaID(id, 4))
                    {
                        hiScore = hiScore < area.hiscore ? area.hiscore : hiScore;
                    }
                }
            }
            return hiScore;
        }

        /// <summary>
        /// ハイスコアを取得（今遊んでいるエリアIDから）
        /// </summary>
        /// <returns></returns>
        public int GetHIScore()
		{
			// Uses the current area ID, which is -1 while an edit stage is set, and the one-player
			// record.
			return GetHIScore( GetAreaID(), 1 );
		}

        //========================================================
        //  ハイスコアをランキング側に送信
        //========================================================
        public bool SetRankingScore()
        {
            // Uploads only when the ranking option in save data is on; false tells the caller
            // nothing was sent.
            if (Instance.saveData.param.rankingOnOff == true)
            {
                // The score comes from the encrypted TotalScore, so SetHIScore must have stored
                // one first. Area ID and entered player count are read now, so they must still
                // describe the run being ranked. The int values are cast to unsigned types, and a
                // negative one would wrap to a large number.
                RankingManager.Instance.UploadScore(GetAreaID(), GetPlayerNum(), (uint)GetNewTotalScore(), (ulong)GetClearFloor(GetAreaID(), GetPlayerNum()));
                return true;
            }
            else
            {
                return false;
            }
        }

        public void SetNetworkStandby()
        {
        }
        /// <summary>
        /// ウィンドウモードかフルスクリーンモードか
        /// </summary>
        /// <param name="_resolutionType"></param>
        /// <param name="_fullScreenModeType"></param>
        public void SetScreenResolution(ResolutionType _resolutionType, int _fullScreenModeType)
		{
			// Only 0 selects a borderless full-screen window; 1, 2 or any other value is windowed,
			// and 2 also gets the title-bar handling in CO_ScreenResolution.
			FullScreenMode windowMode = _fullScreenModeType == 0 ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
			// Runs as a coroutine because the cameras are adjusted only after the mode change has
			// had frames to take effect.
			StartCoroutine(CO_ScreenResolution(_resolutionType, windowMode, _fullScreenModeType));
		}
		/// <summary>
		/// After the resolution change and one more frame, every camera that exists is given the
		/// chosen width and height; for mode 2 that is the full height, not the reduced window
		/// height.
		/// </summary>
		IEnumerator CO_ScreenResolution(ResolutionType resolutionType, FullScreenMode fullScreenMode, int _fullScreenModeType)
		{
			// Mode 2 makes the window 32 pixels shorter than the chosen height and, after 0.1
			// seconds, has DisvisibleTitleBar hide the title bar. The cursor is hidden in both
			// branches.
			if( _fullScreenModeType == 2)
			{
				Screen.SetResolution( resolutionType.Width, resolutionType.Height - 32, fullScreenMode );
				Cursor.visible = false;
				yield return new WaitForSeconds(0.1f);
				DisvisibleTitleBar.Instance.SetDisvisibleTitleBar();
			}
			else
			{
				Screen.SetResolution( resolutionType.Width, resolutionType.Height, fullScreenMode );
				Cursor.visible = false;
			}

			// ウィンドウモード・フルスクリーン切り替え完了するまで待つ
			yield return null;


			// WorldManager, GameUIManager and SystemUIManager instances are used without a null
			// check, so they must exist; only the two edit-mode managers are reached through ?.
			// and may be absent.
			if( WorldManager.Instance.GameCamera() != null )
			{
				WorldManager.Instance.GameCamera().TransformWorld( resolutionType.Width, resolutionType.Height );
			}
			if( GameUIManager.Instance.UICamera() != null )
			{
				GameUIManager.Instance.UICamera().TransformWorld( resolutionType.Width, resolutionType.Height );
			}
			if( SystemUIManager.Instance.UICamera() != null  )
			{
				SystemUIManager.Instance.UICamera().TransformWorld( resolutionType.Width, resolutionType.Height );
			}
			if( StageEditModeManager.Instance?.UICamera() != null )
			{
				StageEditModeManager.Instance?.UICamera().TransformWorld( resolutionType.Width, resolutionType.Height );
			}
			if(StageEditModeManager.Instance?.UICamera2()!=null)
			{
				StageEditModeManager.Instance?.UICamera2().TransformWorld(resolutionType.Width, resolutionType.Height);
			}
			if(StageEditModeUIManager.Instance?.UIEntrycamera()!=null)
			{
				StageEditModeUIManager.Instance.UIEntrycamera().TransformWorld(resolutionType.Width, resolutionType.Height);
			}
		}

        //========================================================
        //  クリアフロア数を設定
        //========================================================
        public bool SetClearFloor(int id, int floor, int playerNum = 1)
        {
            // Writes through the record's SetClearFloor and returns true whenever a record for the
            // area and player count exists, whatever that method keeps.
            for (int i = 0; i < saveData.param.areaStats.Length; i++)
            {
                if (saveData.param.areaStats[i].IsAreaID(id, playerNum))
                {
                    saveData.param.areaStats[i].SetClearFloor(floor);
                    return true;
                }
            }

            return false;
        }
        //========================================================
        //  クリアフロア数を取得
        //========================================================
        public int GetClearFloor(int id, int playerNum)
        {
            // First matching record's cleared floors; 0 when none matches.
            foreach (var area in saveData.param.areaStats)
            {
                if (area.IsAreaID(id, playerNum))
                {
                    return area.clearFloor;
                }
            }
            return 0;
        }


        /// <summary>
        /// エリアIDにおける最大クリアフロア数を出す
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int GetClearFloor(int id)
        {
            //２人以上のクリアフロア数の中から最大クリアフロア数を取得
            int clearFlr = 0;
            int tmpFlr = 0;
            // Takes the largest cleared floor over player counts 1 to 4, the one-player record
            // included. Example: 12, 0, 20 and 7 give 20; an area with no records gives 0.
            for (int i = 1; i <= 4; i++)
            {
                tmpFlr = GetClearFloor(id, i);
                clearFlr = clearFlr < tmpFlr ? tmpFlr : clearFlr;
            }
            return clearFlr;
        }


        //========================================================
        //  遊んだフロア数を設定
        //========================================================
        public bool SetPlayedFloor(int id, int floor, int playerNum = 1)
        {
            // Same lookup as SetClearFloor, through the record's SetPlayedFloor; true only when a
            // record was found.
            for (int i = 0; i < saveData.param.areaStats.Length; i++)
            {
                if (saveData.param.areaStats[i].IsAreaID(id, playerNum))
                {
                    saveData.param.areaStats[i].SetPlayedFloor(floor);
                    return true;
                }
            }

            return false;
        }
        //========================================================
        //  最大遊んだフロア数を取得
        //========================================================
        public int GetPlayedFloor(int id, int playerNum)
        {
            // First matching record's played floors; 0 when none matches.
            foreach (var area in saveData.param.areaStats)
            {
                if (area.IsAreaID(id, playerNum))
                {
                    return area.playedFloor;
                }
            }
            return 0;
        }

        /// <summary>
        /// エリアIDにおける最大遊んだフロア数を出す
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int GetPlayedFloor(int id)
        {
            //２人以上のクリアフロア数の中から最大クリアフロア数を取得
            int clearFlr = 0;
            int tmpFlr = 0;
            // Largest played floor over player counts 1 to 4; GetChallengePlayedFloor uses this
            // for area 13.
            for (int i = 1; i <= 4; i++)
            {
                tmpFlr = GetPlayedFloor(id, i);
                clearFlr = clearFlr < tmpFlr ? tmpFlr : clearFlr;
            }
            return clearFlr;
        }

        /// <summary>
        /// 新規エリアかどうか
        /// </summary>
        /// <param name="id"></param>
        /// <param name="playerNum"></param>
        /// <returns></returns>
        public bool IsNewArea(int id, int playerNum = 1)
        {
            // An area counts as new when its record is neither played nor cleared; with no record
            // at all it is also reported as new.
            foreach (var area in saveData.param.areaStats)
            {
                if (area.IsAreaID(id, playerNum))
                {
                    return area.isPlay == false && area.isClear == false;
                }
            }
            return true;
        }

        //========================================================
        //  クリアタイムを設定
        //========================================================
        public void SetClearTime(int id, float time, int playerNum = 1)
        {
            // Does nothing when no record matches; the record's SetClearTime decides what is kept.
            for (int i = 0; i < saveData.param.areaStats.Length; i++)
            {
                if (saveData.param.areaStats[i].IsAreaID(id, playerNum))
                {
                    saveData.param.areaStats[i].SetClearTime(time);
                    return;
                }
            }
        }
        //========================================================
        //  クリアタイムを取得
        //========================================================
        public float GetClearTime(int id, int playerNum = 1)
        {
            foreach (var area in saveData.param.areaStats)
            {
                if (area.IsAreaID(id, playerNum))
                {
                    return area.clearTime;
                }
            }
            // Returned when no record exists for the area and player count.
            return 5999f;
        }

        /// <summary>
        /// クリアタイムを取得（今遊んでいるエリアIDから）
        /// </summary>
        /// <returns></returns>
        public float GetClearTime()
        {
            // Current area, one-player record.
            return GetClearTime(GetAreaID(),1);
        }

        /// <summary>
        /// エリアＩＤテーブルを返す
        /// </summary>
        /// <returns></returns>
        public AreaDataTbl GetAreaDataTbl()
        {
            return areaDataTbl;
        }

		public AreaData GetAreaData(int areaID)
        {
            // Null until Initialize has found the area table; GetAreaNameSprite, IsAreaItemGet and
            // IsExtendItemGet check for that null.
            if (areaDataTbl == null)
			{
                return null;
			}
            return areaDataTbl.GetAreaData(areaID);
        }
        public AreaData GetAreaData()
        {
            if (areaDataTbl == null)
            {
                return null;
            }
            // Uses the current area ID, so an edit stage looks up area -1.
            return areaDataTbl.GetAreaData(GetAreaID());
        }

        /// <summary>
        /// エリア名の文字画像を取得
        /// </summary>
        /// <returns></returns>
        public Sprite GetAreaNameSprite()
        { 
            return GetAreaNameSprite(GetAreaID());
        }
        /// <summary>
        /// エリア名の文字画像を取得
        /// </summary>
        /// <param name="areaID"></param>
        /// <returns></returns>
        public Sprite GetAreaNameSprite(int areaID)
        {
            AreaData data = GetAreaData(areaID);
            if (data != null)
            {
            // The sprite array is indexed by the LANGUAGE enum's numeric value, so it needs an
            // entry for every language value that can be active.
            return data.areaNameSprites[(int)GlobalData.Instance.GetLanguage()];
		    }
	        // No area data for this ID, or no table loaded.
	        return null;
        }

        /// <summary>
        /// スキル情報を取得
        /// </summary>
        /// <param name="kind"></param>
        /// <returns></returns>
        public PlayerSkillInfo GetSkillInfo(SKILL_KIND kind)
        {
            // Without the skill table a freshly initialised PlayerSkillInfo is returned, so
            // callers always get an object back.
            if (skillInfos == null)
			{
                PlayerSkillInfo info = new PlayerSkillInfo();
                return info.init();
			}
            return skillInfos.GetSkillInfo(kind);
        }
        /// <summary>
        /// スキル情報を取得
        /// </summary>
        /// <param name="pl"></param>
        /// <returns></returns>
        public PlayerSkillInfo GetSkillInfo(PLAYER_CTRL pl)
        {
            // Resolves the slot's selected skill kind first; a slot at or past PLAYER_CTRL.NUM
            // gives SKILL_KIND.NONE.
            return GlobalData.Instance.GetSkillInfo(GetSkillKind(pl));
        }

        /// <summary>
        /// スキル保有可能数を取得
        /// </summary>
        /// <param name="pl"></param>
        /// <returns></returns>
        public int GetSkillNumMax(PLAYER_CTRL pl)
        {
            return GetSkillNumMax(GetSkillKind(pl));
        }
        /// <summary>
        /// スキル保有可能数を取得
        /// </summary>
        /// <param name="skill"></param>
        /// <returns></returns>
        public int GetSkillNumMax(SKILL_KIND skill)
        {
            // GetSkillLevel gives 0 for an unowned skill or an out-of-range kind, and the skill
            // info maps that level to the count allowed.
            return GetSkillInfo(skill).GetSkillNum(GetSkillLevel(skill));
        }

        /// <summary>
        /// スキルエナジー可能数を取得
        /// </summary>
        /// <param name="pl"></param>
        /// <returns></returns>
        public float GetSkillEnergyMax(PLAYER_CTRL pl)
        {
            return GetSkillEnergyMax(GetSkillKind(pl));
        }
        /// <summary>
        /// スキルエナジー可能数を取得
        /// </summary>
        /// <param name="skill"></param>
        /// <returns></returns>
        public float GetSkillEnergyMax(SKILL_KIND skill)
        {
            // Energy maximum is read straight from the skill info and does not depend on the
            // upgrade level.
            return GetSkillInfo(skill).energyMax;
        }


        //============================================================
        //  グローバルフラグ取得用関数
        //============================================================
        public bool IsOpenAlbumContent(ALBUM_CONTENT content)
        {
            // Computed from progress on every call: tracks 1, 2 and 13 and the opening movie are
            // always open, and tracks 3 to 12 each need three one-player stars on areas 1 to 10 in
            // order (track n needs area n-2). The rest follow area clears, the challenge-open flag
            // or floors played in the challenge.
            switch (content)
            {
                case ALBUM_CONTENT.BGM_1:
                    return true;
                case ALBUM_CONTENT.BGM_2:
                    return true;
                case ALBUM_CONTENT.BGM_3:
                    return GetAreaStarNum(1, 1) >= 3;
                case ALBUM_CONTENT.BGM_4:
                    return GetAreaStarNum(2, 1) >= 3;
                case ALBUM_CONTENT.BGM_5:
                    return GetAreaStarNum(3, 1) >= 3;
                case ALBUM_CONTENT.BGM_6:
                    return GetAreaStarNum(4, 1) >= 3;
                case ALBUM_CONTENT.BGM_7:
                    return GetAreaStarNum(5, 1) >= 3;
                case ALBUM_CONTENT.BGM_8:
                    return GetAreaStarNum(6, 1) >= 3;
                case ALBUM_CONTENT.BGM_9:
                    return GetAreaStarNum(7, 1) >= 3;
                case ALBUM_CONTENT.BGM_10:
                    return GetAreaStarNum(8, 1) >= 3;
                case ALBUM_CONTENT.BGM_11:
                    return GetAreaStarNum(9, 1) >= 3;
                case ALBUM_CONTENT.BGM_12:
                    return GetAreaStarNum(10, 1) >= 3;
                case ALBUM_CONTENT.BGM_13:
                    return true;
                case ALBUM_CONTENT.BGM_14:
                    // Track 14 opens on a one-player clear of area 5, the same condition
                    // IsHardModeOpen uses.
                    return IsAreaClear(5, 1);
                case ALBUM_CONTENT.MOVIE_OP:
                    return true;
                case ALBUM_CONTENT.MOVIE_ED:
                    // The ending movie needs a one-player clear of area 10.
                    return IsAreaClear(10, 1);
                case ALBUM_CONTENT.CHALLENGE_TITLE:
                    return saveData.param.isChallengeOpen;
                case ALBUM_CONTENT.CHALLENGE_SKILL:
                    return saveData.param.isChallengeOpen;
                case ALBUM_CONTENT.CHALLENGE_BGM_1:
                    // The challenge tracks need the best floor played in area 13 over all player
                    // counts: 50, 80 and 99. Example: 85 floors opens the first two only.
                    return GetChallengePlayedFloor() >= 50;
                case ALBUM_CONTENT.CHALLENGE_BGM_2:
                    return GetChallengePlayedFloor() >= 80;
                case ALBUM_CONTENT.CHALLENGE_BGM_3:
                    return GetChallengePlayedFloor() >= 99;
                case ALBUM_CONTENT.CHALLENGE_BGM_4:
                    // The fourth challenge track needs a one-player clear of area 13.
                    return IsAreaClear(13, 1);
                case ALBUM_CONTENT.CHALLENGE_RESULT:
                    return saveData.param.isChallengeOpen;
            }
            // Any content value not listed above counts as locked.
            return false;
        }


        //============================================================
        //  オープン済みフラグ取得用関数
        //============================================================
        public bool IsPlayAlbumContent(ALBUM_CONTENT content)
        {
            // Negative enum values and values past the saved array read as not played instead of
            // throwing.
            if (content < 0 || (int)content >= saveData.param.isPlayAlbumContent.Length)
            {
                return false;
            }
            return saveData.param.isPlayAlbumContent[(int)content];
        }
        public void SetPlayAlbumContent(ALBUM_CONTENT content, bool tf)
        {
            // Out-of-range values are ignored, so nothing is written.
            if (content < 0 || (int)content >= saveData.param.isPlayAlbumContent.Length)
            {
                return;
            }
            saveData.param.isPlayAlbumContent[(int)content] = tf;

        }
        //============================================================
        //  オープン表示済みフラグ取得用関数
        //============================================================
        public bool IsDispOpenAlbumContent(ALBUM_CONTENT content)
        {
            // Same range guard as IsPlayAlbumContent, applied to the separate shown-as-open array.
            if (content < 0 || (int)content >= saveData.param.isDispOpenAlbumContent.Length)
            {
                return false;
            }
            return saveData.param.isDispOpenAlbumContent[(int)content];
        }
        public void SetDispOpenAlbumContent(ALBUM_CONTENT content, bool tf)
        {
            // Out-of-range values are ignored, so nothing is written.
            if (content < 0 || (int)content >= saveData.param.isDispOpenAlbumContent.Length)
            {
                return;
            }
            saveData.param.isDispOpenAlbumContent[(int)content] = tf;

        }

        //============================================================
        //  エディットのコンテンツのフラグ設定
        //============================================================
        //  1:未入手　2:入手　3:NEW
        public StageEditModeManager.CONTENT_STATUS GetEditContentStatus(EditIconData.ICON_KIND kind, int id)
        {
            // Each icon kind has its own status array in save data; an id outside it, or an
            // unknown kind, reads as NOT_HAVE.
            switch (kind)
            {
                case EditIconData.ICON_KIND.IMAGE:
                    if (id < 0 || id >= saveData.param.editImageStatus.Length) return StageEditModeManager.CONTENT_STATUS.NOT_HAVE;
                    return saveData.param.editImageStatus[id];
                case EditIconData.ICON_KIND.BLOCK:
                    if (id < 0 || id >= saveData.param.editBlockStatus.Length) return StageEditModeManager.CONTENT_STATUS.NOT_HAVE;
                    return saveData.param.editBlockStatus[id];
                case EditIconData.ICON_KIND.ENEMY:
                    if (id < 0 || id >= saveData.param.editEnemyStatus.Length) return StageEditModeManager.CONTENT_STATUS.NOT_HAVE;
                    return saveData.param.editEnemyStatus[id];
                default:
                    return StageEditModeManager.CONTENT_STATUS.NOT_HAVE;
            }
        }
        public void SetEditContentStatus(EditIconData.ICON_KIND kind, int id, StageEditModeManager.CONTENT_STATUS status)
        {
            switch (kind)
            {
                case EditIconData.ICON_KIND.IMAGE:
                    if (id < 0 || id >= saveData.param.editImageStatus.Length) return;
                    // Statuses only move up in enum order: a write whose value is below the stored
                    // one is ignored. Example: stored 3 and new 2 leaves 3; stored 2 and new 3
                    // stores 3.
                    if ((int)saveData.param.editImageStatus[id] > (int)status) return;  //上位状態なら代わらない
                    saveData.param.editImageStatus[id] = status;
                    break;
                case EditIconData.ICON_KIND.BLOCK:
                    if (id < 0 || id >= saveData.param.editBlockStatus.Length) return;
                    if ((int)saveData.param.editBlockStatus[id] > (int)status) return;  //上位状態なら代わらない
                    saveData.param.editBlockStatus[id] = status;
                    break;
                case EditIconData.ICON_KIND.ENEMY:
                    if (id < 0 || id >= saveData.param.editEnemyStatus.Length) return;
                    if ((int)saveData.param.editEnemyStatus[id] > (int)status) return;  //上位状態なら代わらない
                    saveData.param.editEnemyStatus[id] = status;
                    break;
                default:
                    return;
            }
        }

        //============================================================
        //  エディットのコンテンツの開封済みステータス設定
        //============================================================
        //  NEW　→　同種(ICON_KIND)の表示で入手になるステータスを使う
        public void SetDispOpneEditContentStatus(EditIconData.ICON_KIND kind)
        {
            // Every entry of the kind that is GET is moved to NEW through SetEditContentStatus, so
            // the upward-only rule applies and the write takes effect only if NEW's enum value is
            // not below GET's. Once applied, IsDispOpneEditContentStatus stops reporting those
            // entries.
            switch (kind)
            {
                case EditIconData.ICON_KIND.IMAGE:
                    for (int i = 0; i < saveData.param.editImageStatus.Length; i++)
                    {
                        //入手してれば開封表示済にする
                        if (GetEditContentStatus(kind, i) == StageEditModeManager.CONTENT_STATUS.GET)
                        {
                            SetEditContentStatus(kind,i , StageEditModeManager.CONTENT_STATUS.NEW);
                        }
                    }
                    break;
                case EditIconData.ICON_KIND.BLOCK:
                    for (int i = 0; i < saveData.param.editBlockStatus.Length; i++)
                    {
                        //入手してれば開封表示済にする
                        if ( GetEditContentStatus(kind, i) == StageEditModeManager.CONTENT_STATUS.GET)
                        {
                            SetEditContentStatus(kind,i , StageEditModeManager.CONTENT_STATUS.NEW);
                        }
                    }
                    break;
                case EditIconData.ICON_KIND.ENEMY:
                    for (int i = 0; i < saveData.param.editEnemyStatus.Length; i++)
                    {
                        //入手してれば開封表示済にする
                        if (GetEditContentStatus(kind, i) == StageEditModeManager.CONTENT_STATUS.GET)
                        {
                            SetEditContentStatus(kind,i , StageEditModeManager.CONTENT_STATUS.NEW);
                        }
                    }
                    break;
                default:
                    return;
            }
        }

        // エディットコンテンツを解放済みかどうかチェック
        public bool IsOpenEditContent(EditIconData.ICON_KIND kind, int id)
        {
            // Dispatches to the per-kind unlock rules; an unknown kind is never open.
            switch (kind)
            {
                case EditIconData.ICON_KIND.IMAGE:
                    return IsOpenEditImageContent(id);
                case EditIconData.ICON_KIND.BLOCK:
                    return IsOpenEditBlockContent(id);
                case EditIconData.ICON_KIND.ENEMY:
                    return IsOpenEditEnemyContent(id);
            }
            return false;
        }
        //============================================================
        //  エディットのイメージコンテンツのオープン済みステータス設定
        //============================================================
        // エディットコンテンツを解放済みかどうかチェック
        public bool IsOpenEditImageContent(int id)
        {
            // Id 0 is always open; ids 1 to 9 need three one-player stars on areas 2 to 10 (id n
            // needs area n+1); ids 10 and 11 need area 13 played with any player count; any other
            // id stays closed.
            switch (id)
            {
                case 0://ブック
                    return true;
                case 1://本島砂漠
                    return GetAreaStarNum(2, 1) >= 3;
                case 2://本島雪山
                    return GetAreaStarNum(3, 1) >= 3;
                case 3://火山島海底
                    return GetAreaStarNum(4, 1) >= 3;
                case 4://火山島火山
                    return GetAreaStarNum(5, 1) >= 3;
                case 5://白騎士王国門前
                    return GetAreaStarNum(6, 1) >= 3;
                case 6://白騎士王国城下町
                    return GetAreaStarNum(7, 1) >= 3;
                case 7://白騎士王国城内
                    return GetAreaStarNum(8, 1) >= 3;
                case 8://赤騎士王国門前
                    return GetAreaStarNum(9, 1) >= 3;
                case 9://赤騎士王国城下町
                    return GetAreaStarNum(10, 1) >= 3;
                case 10:
                    return IsAreaPlayAny(13);
                case 11:
                    return IsAreaPlayAny(13);
            }
            return false;
        }

        //============================================================
        //  エディットのブロックコンテンツのオープン済みステータス設定
        //============================================================
        // エディットコンテンツを解放済みかどうかチェック
        public bool IsOpenEditBlockContent(int id)
        {
            // Block ids are not ordered by unlock. Ids 0 and 3 are always open; the rest need two
            // one-player stars on one of areas 2 to 10, area 13 played with any player count, or a
            // one-player clear of area 13. Ids not listed stay closed.
            switch (id)
            {
                case 0://通常ブロック
                    return true;
                case 3://爆弾ねずみブロック
                    return true;
                case 5://草原ブロック
                    return GetAreaStarNum(2, 1) >= 2;
                case 7://飛び跳ねブロック
                    return GetAreaStarNum(3, 1) >= 2;
                case 11://穴ブロック
                    return GetAreaStarNum(4, 1) >= 2;
                case 21://横回転砲台
                    return GetAreaStarNum(4, 1) >= 2;
                case 14://砂漠ブロック
                    return GetAreaStarNum(5, 1) >= 2;
                case 4://爆弾ブロック
                    return GetAreaStarNum(6, 1) >= 2;
                case 6://電撃ブロック
                    return GetAreaStarNum(7, 1) >= 2;
                case 16://影ブロック
                    return GetAreaStarNum(7, 1) >= 2;
                case 8://溶岩ブロック
                    return GetAreaStarNum(8, 1) >= 2;
                case 9://溶岩２ブロック
                    return GetAreaStarNum(8, 1) >= 2;
                case 10://雪ブロック
                    return GetAreaStarNum(9, 1) >= 2;
                case 12://螺旋上がり台
                    return GetAreaStarNum(9, 1) >= 2;
                case 13://鉱石ブロック
                    return GetAreaStarNum(10, 1) >= 2;
                case 15://トルネードブロック
                    return GetAreaStarNum(10, 1) >= 2;
                case 17://ボス１出現石板
                    return IsAreaPlayAny(13);
                case 1://ボス２出現石板
                    return IsAreaPlayAny(13);
                case 22://隕石
                    return IsAreaPlayAny(13);
                case 18://赤ボス出現石板
                    return IsAreaClear(13,1);
                case 19://白ボス出現石板
                    return IsAreaClear(13,1);
                case 20://巨大ボス出現石板
                    return IsAreaClear(13,1);
                case 2://目玉ボス出現石板
                    return IsAreaClear(13,1);
            }
            return false;
        }

        //============================================================
        //  エディットの敵コンテンツのオープン済みステータス設定
        //============================================================
        // エディットコンテンツを解放済みかどうかチェック
        public bool IsOpenEditEnemyContent(int id)
        {
            // Ids start at 1, so id 0 and ids above 38 fall to the closed default. All other ids
            // need a one-player clear of one of areas 1 to 10, except 37 (area 13 played with any
            // player count) and 38 (area 13 cleared).
            switch (id)
            {
                case 1://ネズミ
                    return true;
                case 2://ペンギン
                    return IsAreaClear(1, 1);
                case 3://クマ
                    return IsAreaClear(1, 1);
                case 4://アザラシ
                    return IsAreaClear(2, 1);
                case 5://サボテン
                    return IsAreaClear(2, 1);
                case 6://ツタ
                    return IsAreaClear(3, 1);
                case 7://サカナ
                    return IsAreaClear(1, 1);
                case 8://カニ
                    return IsAreaClear(2, 1);
                case 9://ウミオトコ
                    return IsAreaClear(3, 1);
                case 10://ウニ
                    return IsAreaClear(2, 1);
                case 11://ハリネズミ
                    return IsAreaClear(4, 1);
                case 12://カマキリ
                    return IsAreaClear(5, 1);
                case 13://トリ
                    return IsAreaClear(3, 1);
                case 14://フライパン
                    return IsAreaClear(4, 1);
                case 15://サボテンバとグほか
                    return IsAreaClear(5, 1);
                case 16://植物火球砲台
                    return IsAreaClear(4, 1);
                case 17://雪だるま
                    return IsAreaClear(5, 1);
                case 18://ゲソ
                    return IsAreaClear(5, 1);
                case 19://スケルトン
                    return IsAreaClear(6, 1);
                case 20://ウサギ
                    return IsAreaClear(6, 1);
                case 21://キノコ
                    return IsAreaClear(6, 1);
                case 22://スパイクボール
                    return IsAreaClear(7, 1);
                case 23://グリズリー
                    return IsAreaClear(7, 1);
                case 24://白騎士
                    return IsAreaClear(8, 1);
                case 25://プクプク
                    return IsAreaClear(6, 1);
                case 26://ハリ太郎
                    return IsAreaClear(7, 1);
                case 27://ジェット騎士
                    return IsAreaClear(8, 1);
                case 28://飛空船
                    return IsAreaClear(7, 1);
                case 29://紅虎
                    return IsAreaClear(9, 1);
                case 30://グルルンリン
                    return IsAreaClear(6, 1);
                case 31://赤騎士
                    return IsAreaClear(8, 1);
                case 32://紅虎
                    return IsAreaClear(9, 1);
                case 33://赤騎士
                    return IsAreaClear(10, 1);
                case 34://紅虎
                    return IsAreaClear(9, 1);
                case 35://黄騎士
                    return IsAreaClear(10, 1);
                case 36://赤騎士
                    return IsAreaClear(10, 1);
                case 37://VS目玉親父・最終面以外使ってない
                    return IsAreaPlayAny(13);
                case 38://VS幻影覇王・最終面以外使ってない
                    return IsAreaClear(13,1);
            }
            return false;
        }

        //============================================================
        //  エディットのコンテンツの表示済みステータス設定
        //============================================================
        // NEW からの変更タイミングはトリガー制御なので　GetEditContentStatus やIsOpenEditBlockContent は使わない
        public bool IsDispOpneEditContentStatus(EditIconData.ICON_KIND kind)
        {
            // Writes the arrays directly: any NOT_HAVE entry whose unlock rule now passes becomes
            // GET. It then reports whether any entry of the kind is GET, meaning unlocked but not
            // yet moved on by SetDispOpneEditContentStatus; an unknown kind returns false.
            bool isNew = false;

            switch (kind)
            {
                case EditIconData.ICON_KIND.IMAGE:
                    for (int i = 0; i < saveData.param.editImageStatus.Length; i++)
                    {
                        //NEW 及び、解放済みなら NEW にする
                        if (saveData.param.editImageStatus[i] == StageEditModeManager.CONTENT_STATUS.NOT_HAVE
                            && IsOpenEditContent(kind, i))
                        {
                            // Direct assignment bypasses the upward-only check in
                            // SetEditContentStatus, but it only ever starts from NOT_HAVE.
                            saveData.param.editImageStatus[i] = StageEditModeManager.CONTENT_STATUS.GET;
                        }
                        //NEW がないか調べる
                        if (saveData.param.editImageStatus[i] == StageEditModeManager.CONTENT_STATUS.GET)
                        {
                            // The loop keeps going after a hit so every newly unlocked entry is
                            // still promoted in the same call.
                            isNew = true;
                        }
                    }
                    break;
                case EditIconData.ICON_KIND.BLOCK:
                    for (int i = 0; i < saveData.param.editBlockStatus.Length; i++)
                    {
                        //NEW 及び、解放済みなら NEW にする
                        if (saveData.param.editBlockStatus[i] == StageEditModeManager.CONTENT_STATUS.NOT_HAVE
                            && IsOpenEditContent(kind, i))
                        {
                            saveData.param.editBlockStatus[i] = StageEditModeManager.CONTENT_STATUS.GET;
                        }
                        //NEW がないか調べる
                        if (saveData.param.editBlockStatus[i] == StageEditModeManager.CONTENT_STATUS.GET)
                        {
                            isNew = true;
                        }
                    }
                    break;
                case EditIconData.ICON_KIND.ENEMY:
                    for (int i = 0; i < saveData.param.editEnemyStatus.Length; i++)
                    {
                        //NEW 及び、解放済みなら NEW にする
                        if (saveData.param.editEnemyStatus[i] == StageEditModeManager.CONTENT_STATUS.NOT_HAVE
                            && IsOpenEditContent(kind, i))
                        {
                            saveData.param.editEnemyStatus[i] = StageEditModeManager.CONTENT_STATUS.GET;
                        }
                        //NEW がないか調べる
                        if (saveData.param.editEnemyStatus[i] == StageEditModeManager.CONTENT_STATUS.GET)
                        {
                            isNew = true;
                        }
                    }
                    break;
            }
            //NEWがあるかを返す
            return isNew;
        }

        /// <summary>
        /// 沖食べ物情報を取得
        /// </summary>
        /// <param name="kind"></param>
        /// <returns></returns>
        public FoodInfo GetFoodInfo(FOOD_KIND kind, FOOD_SIZE size)
        {
            // Unity's bool conversion is false when the table was never loaded or has been
            // destroyed; a new FoodInfo is returned then.
            if(foodInfos)
            {
                return foodInfos.GetFoodInfo(kind, size);
            }
            return new FoodInfo();
        }


        //============================================================
        //  ボタンガイドマネージャーリストを登録、排除、更新
        //============================================================

        List<ButtonKeyConfig> KeyConfigGuideListList = new List<ButtonKeyConfig>();

        public void RegisteKeyGuideList(ButtonKeyConfig buttonKeyConfig)
        {
            // Adding the same config twice keeps two entries, and it then receives UpdateConfig
            // twice per update.
            this.KeyConfigGuideListList.Add(buttonKeyConfig);
        }

        public void RemoveKeyGuideList(ButtonKeyConfig buttonKeyConfig)
        {
            // List.Remove takes out only the first matching entry and does nothing for a config
            // that isn't registered.
            this.KeyConfigGuideListList.Remove(buttonKeyConfig);
        }

        public void UpdateButtonKeyConfig()
        {
            // Calls every registered config in registration order. An UpdateConfig that registers
            // or removes a config while this loop runs makes the foreach throw, because the list
            // changes during enumeration.
            foreach (ButtonKeyConfig buttonKeyConfig in KeyConfigGuideListList)
            {
                buttonKeyConfig.UpdateConfig();
            }
        }
        //============================================================
        //  言語設定取得
        //============================================================
        public LANGUAGE InitTargetLanguage()
		{
			// Maps the Steam client's game language name to LANGUAGE; any unlisted name ends up as
			// US English. Only nine LANGUAGE values can come out of this switch.
			switch ( Steamworks.SteamApps.GetCurrentGameLanguage() ) 
			{
				default:
					language = LANGUAGE.ENG_US;
					break;
				case "japanese":
					language = LANGUAGE.JPN;
					break;
				case "english":
					language = LANGUAGE.ENG_US;
					break;
				case "french":
					language = LANGUAGE.FRE;
					break;
				case "german":
					language = LANGUAGE.GER;
					break;
				case "italian":
					language = LANGUAGE.ITA;
					break;
				case "spanish":
					language = LANGUAGE.SPA;
					break;
				case "schinese":
					language = LANGUAGE.SCH;
					break;
				case "tchinese":
					language = LANGUAGE.TCH;
					break;
				case "koreana":
					language = LANGUAGE.KOR;
					break;
			}

			//カルチャーセット
			SetCulture( language );

			//クロスボタンの入れ替え
			SetCrossButtonType();

			// Returns the chosen value after SetCulture and SetCrossButtonType have already
			// applied it.
			return language;
		}
		//========================================================
		//  言語設定を取得
		//========================================================
		public LANGUAGE GetLanguage()
		{
			return language;
		}


        //========================================================
        //  言語セットを返す
        //========================================================
        public CultureInfo GetCulture()
        {
            // Returns the language's culture kept in ci, not the thread culture, which SetCulture
            // always sets to en-US.
            return ci;
        }

		//========================================================
		//  カルチャーセット
		//========================================================
		private CultureInfo ci = new CultureInfo("en-US");
		/// <summary>
		/// The thread's current culture and UI culture are always reset to en-US, so default
		/// parsing and formatting, such as the Int32.Parse and string.Format calls here, follow
		/// en-US rules in every language. The language culture only goes into ci for callers of
		/// GetCulture. NET, POR, RUS and any other unlisted value leave ci as it was, en-US at
		/// first.
		/// </summary>
		private void SetCulture( LANGUAGE lang )
		{
			CultureInfo.CurrentCulture = new CultureInfo("en-US");
			CultureInfo.CurrentUICulture = new CultureInfo("en-US");
			switch (lang)
			{
				case LANGUAGE.ENG_US:
					ci = new CultureInfo("en-US");
					break;
				case LANGUAGE.ENG_GB:
					ci = new CultureInfo("en-gb");
					break;
				case LANGUAGE.JPN:
					ci = new CultureInfo("ja-JP");
					break;
				case LANGUAGE.FRE:
					ci = new CultureInfo("fr-FR");
					break;
				case LANGUAGE.GER:
					ci = new CultureInfo("de-DE");
					break;
				case LANGUAGE.ITA:
					ci = new CultureInfo("it-IT");
					break;
				case LANGUAGE.SPA:
					ci = new CultureInfo("es-ES");
					break;
				case LANGUAGE.SCH:
					ci = new CultureInfo("zh-CN");
					break;
				case LANGUAGE.TCH:
					ci = new CultureInfo("zh-TW");
					break;
				case LANGUAGE.KOR:
					ci = new CultureInfo("ko-KR");
					break;
				//対応しません
				case LANGUAGE.NET:
				case LANGUAGE.POR:
				case LANGUAGE.RUS:
					break;
			}
		} 
        /// <summary>
        /// Looks up the first entry with this id in the first sheet only and returns its column for
        /// the current language; any language without a case uses the US English column.
        /// </summary>
        public string GetTransTxt(int id)
        {
            if (!transTxtData || transTxtData.sheets.Count <= 0)
            {
                // With no translation data, or no sheets, a fixed Japanese notice followed by the
                // id is returned instead of throwing.
                return "文字列定義がありません。"+ id;
            }

            var txt = transTxtData.sheets[0].list.Find( x => x.ID == id);
            if (txt != null)
            {
                switch (language)
                {
                    case LANGUAGE.JPN: return txt.JPN;
                    case LANGUAGE.ENG_US: return txt.ENG_US;
                    case LANGUAGE.FRE: return txt.FRE;
                    case LANGUAGE.GER: return txt.GER;
                    case LANGUAGE.ITA: return txt.ITA;
                    case LANGUAGE.SPA: return txt.SPA;
                    case LANGUAGE.SCH: return txt.SCH;
                    case LANGUAGE.TCH: return txt.TCH;
                    case LANGUAGE.KOR: return txt.KOR;
                    case LANGUAGE.NET: return txt.NET;
                    case LANGUAGE.POR: return txt.POR;
                    case LANGUAGE.RUS: return txt.RUS;
                    case LANGUAGE.ENG_GB: return txt.ENG_GB;
                    case LANGUAGE.FRE_CA: return txt.FRE_CA;
                    case LANGUAGE.SPA419: return txt.SPA419;
                    default: return txt.ENG_US;
                }
            }
            // An id missing from the sheet gives an empty string, which differs from the no-data
            // notice above.
            return "";
        }
        //============================================================
        //  クロスボタンの入れ替え
        //============================================================
        private bool isCrossButtonEnter = false;
		/// <summary>
		/// Returns the value SetCrossButtonType last stored.
		/// </summary>
		public bool IsCrossButtonEnter()
		{
			return isCrossButtonEnter;
		}

		private void SetCrossButtonType()
		{
			// Both branches assign false, so the result is the same for every language.
			if (language == LANGUAGE.JPN)
			{
				isCrossButtonEnter = false;
			}
			else
			{
				isCrossButtonEnter = false;
			}
		}


		//---------------------------------
		//  データ保存/読込

		//========================================================
		//  音量を初期化
		//========================================================
		public void InitSoundVol()
		{
			// Pushes the saved volumes into AudioManager; Init calls this after DataLoad, so the
			// loaded values are the ones applied.
			AudioManager.Instance.SetVolBGM(saveData.param.BGMVol);
			AudioManager.Instance.SetVolSE(saveData.param.SEVol);
			AudioManager.Instance.SetVolVOICE(saveData.param.VOICEVol);
		}
		//プレイヤーモデルのデフォルトを設定
		public void InitPlayerModel()
		{
			//プレイヤー指定のCPUをプレイヤーにする
			SetPlayerModel(PLAYER_CTRL.PL_1, PLAYER_CTRL.PL_1);
			// Each slot is mapped to its own index.
			SetPlayerModel(PLAYER_CTRL.PL_2, PLAYER_CTRL.PL_2);
            SetPlayerModel(PLAYER_CTRL.PL_3, PLAYER_CTRL.PL_3);
            SetPlayerModel(PLAYER_CTRL.PL_4, PLAYER_CTRL.PL_4);
		}
		//========================================================
		//   プレイヤーモデルのデフォルトを設定
		//========================================================
		//指定のPlAYERをCPUとしてMODELを設定（mdlにpl_1を指定するとPL1をCPU化）
		public void SetPlayerModel(PLAYER_CTRL pl, PLAYER_CTRL mdl)
		{
			// Slots from PLAYER_CTRL.NUM upward are ignored.
			if (pl >= PLAYER_CTRL.NUM) return;
			playerModel[(int)pl] = mdl;
		}
		//入力がPLならCPU化しているか調べる、入力がCPUなら自分を返す
		public PLAYER_CTRL GetPlayerModel(PLAYER_CTRL pl)
		{
            // Slots from PLAYER_CTRL.NUM upward read as PL_1.
            if (pl >= PLAYER_CTRL.NUM) return PLAYER_CTRL.PL_1;
			return playerModel[(int)pl];
		}

		//参加者選択を初期化
		public void InitPlayerEntry()
		{
			//プレイヤー指定のCPUをプレイヤーにする
			SetPlayerEntry(PLAYER_CTRL.PL_1, true);
			// Only player 1 is entered, so GetPlayerNum gives 1 afterwards.
			SetPlayerEntry(PLAYER_CTRL.PL_2, false);
			SetPlayerEntry(PLAYER_CTRL.PL_3, false);
			SetPlayerEntry(PLAYER_CTRL.PL_4, false);
		}
		//指定のPlAYERをプレイヤー参加者にする
		public void SetPlayerEntry(PLAYER_CTRL pl,bool tf)
		{
			// Slots from PLAYER_CTRL.NUM upward are ignored.
			if (pl >= PLAYER_CTRL.NUM) return;
			playerEntry[(int)pl] = tf;
		}

		//入力がPLならプレイヤー参加者リストを入力値にして返す
		public bool GetPlayerEntry(PLAYER_CTRL pl)
		{
            // Slots from PLAYER_CTRL.NUM upward count as not entered.
            if (pl >= PLAYER_CTRL.NUM) return false;
			return playerEntry[(int)pl];
		}

		//参加人数を取得
		public int GetPlayerNum()
		{
			// Counts entered slots wherever they are: entries true, false, true, false give 2 even
			// though slot 2 is empty.
			int count = 0;
			for (int i = 0; i < playerEntry.Length ; i++)
			{
				count = playerEntry[i]? count+1:count;
			}
			return count;
		}
		//参加人数をセット
		public void SetPlayerNum(int num)
		{
			for (int i = 0; i < playerEntry.Length; i++)
			{
				// Enters the first num slots and clears the rest: num 2 gives true, true, false,
				// false; 0 or less clears all four, and 5 or more enters all four.
				playerEntry[i] = num > i ? true : false;
			}
		}
        //参加人数を足す
        public void AddPlayerNum()
        {
            int num = GetPlayerNum();
            // Cycles 1→2→3→4→1; a count of 0 also goes to 1.
            num = num < 4 ? num + 1 : 1;
            SetPlayerNum(num);
        }
        //参加人数を引く
        public void SubPlayerNum()
        {
            int num = GetPlayerNum();
            // Cycles 4→3→2→1→4; a count of 0 goes to 4.
            num = num > 1 ? num - 1 : 4;
            SetPlayerNum(num);
        }




        //========================================================
        //  初期ライフを取得
        //========================================================
        public int GetDefaultLife()
        {

            // BASIC mode gives 4 lives for one entered player, or none, and 8 for two or more;
            // every other mode, challenge as well as editor, gives 10.
            if (GetGameMode() == GAME_MODE.BASIC)
            {
                if (GetPlayerNum() <= 1)
                {
                    return 4;
                }
                else
                {
                    return 8;
                }
            }
            else             //エディットモード時
            {
                return 10;
            }

        }

		//========================================================
		//  使用スキルの種類を取得
		//========================================================
		public SKILL_KIND GetSkillKind( PLAYER_CTRL pl )
		{
			// Out-of-range slots read as NONE; otherwise the saved selection.
			if ( pl >= PLAYER_CTRL.NUM ) return SKILL_KIND.NONE;
			return saveData.param.selSkillKind[(int)pl];
		}
		//========================================================
		//  使用スキルの種類を設定
		//========================================================
		public void SetSkillKind( PLAYER_CTRL pl, SKILL_KIND skill )
		{
			if ( pl >= PLAYER_CTRL.NUM ) return;
			saveData.param.selSkillKind[(int)pl] = skill;
		}
		//========================================================
		//  スキルの強化レベルを取得
		//========================================================
		public int GetSkillLevel( SKILL_KIND skill )
		{
			// Kinds from SKILL_KIND.NUM upward report level 0, the same as an unowned skill.
			if ( skill >= SKILL_KIND.NUM ) return 0;
			return saveData.param.skillLevels[(int)skill];
		}
        /// <summary>
        /// プレイヤーのスキルレベルを取得
        /// </summary>
        /// <param name="pl"></param>
        /// <returns></returns>
        public int GetSkillLevel(PLAYER_CTRL pl)
        {
            // Slot → selected kind → saved level.
            return GetSkillLevel(GetSkillKind(pl));
        }

        //========================================================
        //  スキルの強化レベルを設定
        //========================================================
        public void AddSkillLevel( SKILL_KIND skill )
		{
			if ( skill >= SKILL_KIND.NUM ) return;

			// A skill already at the LV3 cap is left unchanged; below it the level rises by one
			// step.
			if (saveData.param.skillLevels[(int)skill] >= (int)SKILL_LEVEL.LV3) return;

			saveData.param.skillLevels[(int)skill] ++;
		}
		//========================================================
		//  スキルの強化レベルを設定
		//========================================================
		public void SubSkillLevel( SKILL_KIND skill  )
		{
			if ( skill >= SKILL_KIND.NUM ) return;

			// Never lowers a level at or below LV1, so downgrading cannot remove an owned skill;
			// only GetSkill with false sets 0.
			if ( saveData.param.skillLevels[(int)skill] <= (int)SKILL_LEVEL.LV1 ) return;

			saveData.param.skillLevels[(int)skill] --;
		}

        //========================================================
        //  スキルを取得するしない
        //========================================================
        public void GetSkill(SKILL_KIND skill,bool tf)
        {
            // Granting keeps any existing upgrade, since only a level of 0 or below is raised to
            // LV1; removing always resets the level to 0, losing upgrades.
            if (skill >= SKILL_KIND.NUM) return;

            //初取得の場合レベルを1にする
            if (tf == true && saveData.param.skillLevels[(int)skill] <= 0)
            {
                saveData.param.skillLevels[(int)skill] = (int)SKILL_LEVEL.LV1;
            }

            if (tf == false)
            {
                saveData.param.skillLevels[(int)skill] = 0;
            }
        }
		//========================================================
		//  スキルを全て取得
		//========================================================
		public void GetSkillAll()
		{
			for ( int i = 0; i < (int)SKILL_KIND.NUM; i ++ )
			{
				// Every kind below SKILL_KIND.NUM goes straight to LV3, owned or not.
				saveData.param.skillLevels[i] = (int)SKILL_LEVEL.LV3;
			}
		}
		//========================================================
		//  コントロールタイプを取得
		//========================================================
		public CTRL_TYPE GetCtrlType( PLAYER_CTRL pl )
		{
			// Out-of-range slots read as TYPE_A.
			if ( pl >= PLAYER_CTRL.NUM ) return CTRL_TYPE.TYPE_A;
			return saveData.param.ctrlType[(int)pl];
		}
		//========================================================
		//  コントロールタイプを設定
		//========================================================
		public void SetCtrlType( PLAYER_CTRL pl, CTRL_TYPE type )
		{
			if ( pl >= PLAYER_CTRL.NUM ) return;
			saveData.param.ctrlType[(int)pl] = type;
		}

		//========================================================
		//  エリアNｏを取得
		//========================================================
		public int GetAreaID()
		{
            // 編集で作成したステージは -1
            if (GetEditStage()) return -1;

            // Without an edit stage this is the saved area, which stays in -1 to 13 when changed
            // through AddAreaID and SubAreaID.
            return saveData.param.areaID;
		}
		//========================================================
		//  エリアNｏを設定
		//========================================================
		public void SetAreaID( int id )
		{
			// Stored as given; no range check is made.
			saveData.param.areaID = id;
		}
        //========================================================
        //  エリアNｏを増やす
        //========================================================
        public void AddAreaID()
        {
            // Steps up and wraps from 13 to -1. Example: 12→13→-1→0.
            saveData.param.areaID = saveData.param.areaID < 13 ? saveData.param.areaID + 1 : -1;
        }

        //========================================================
        //  エリアNｏを減らす
        //========================================================
        public void SubAreaID()
        {
            // Steps down and wraps from -1 to 13. Example: 0→-1→13.
            saveData.param.areaID = saveData.param.areaID > -1 ? saveData.param.areaID - 1 : 13;
        }
        //========================================================
        //  ハードモードかどうか
        //========================================================
        public bool IsHardMode()
        {
			// In editor mode the edit stage's own hard flag takes precedence; GetGameMode only
			// returns EDITOR when an edit stage is set, so the inner check always finds one.
			if (GetGameMode() == GAME_MODE.EDITOR)
			{
				if(GetEditStage()) return GetEditStage().isHard;
			}
			return saveData.param.isHardMode;
        }
        //========================================================
        //  ハードモードを設定
        //========================================================
        public void SetHardMode(bool tf)
        {
            // Changes only the saved flag; an edit stage's own flag is unaffected.
            saveData.param.isHardMode = tf;
        }

		//ゲームモードを返す BASICとEDITモード
		public GAME_MODE GetGameMode()
		{
			// Recomputed on every call and cached in gameMode: an edit stage means EDITOR; areas
			// 11, 12 and 13, or a negative area with a stage ID above 100, mean CHALLENGE;
			// anything else is the enum's zero value. Example: area -1 with stage 150 is
			// CHALLENGE, with stage 50 it is not.
			int areaID = GetAreaID();
			// This local hides the stageID field; GetStageID returns -1 under an edit stage, but
			// that case is settled by the first branch.
			int stageID = GetStageID();

			if ( GetEditStage() )
			{
				gameMode = GAME_MODE.EDITOR;
			}
            else if (areaID == 11 || areaID == 12 || areaID == 13 || (areaID < 0 && stageID > 100))
            {
                gameMode = GAME_MODE.CHALLENGE;
            }
            else
			{
				gameMode = 0;
			}
			return gameMode;
		}

        /// <summary>
        /// エンディングかどうか
        /// </summary>
        public bool IsEnding()
        {
            // Set by SetAreaClear on a first clear of area 5 or 10 and only cleared by
            // SetIsEnding(false).
            return isEnding;
        }

        /// <summary>
        /// エンディングかどうかを設定
        /// </summary>
        public void SetIsEnding(bool tf)
        {
            isEnding = tf;
        }

        //========================================================
        //  ステージIDを取得
        //========================================================
        public int GetStageID()
		{
			// Returns -1 while an edit stage is set, whatever the field holds.
			if (GetEditStage()) return -1;
			return stageID;
		}
		//========================================================
		//  ステージIDを設定
		//========================================================
		public void SetStageID( int id )
		{
			// Stored as given; only AddStageID and SubStageID wrap the values they produce.
			stageID = id;
		}
		//========================================================
		//  ステージIDを進める
		//========================================================
		public void AddStageID( int num = 1 )
		{
			stageID += num;
			// IDs run from 0 to 300 inclusive, 301 values, and a step past the top wraps to the
			// bottom. Example: 299 + 5 = 304, minus 301 gives 3. A single wrap is applied, so it
			// keeps the ID in range for steps up to 301.
			int maxStageID = 300; //10エリアx3ワールドx10ステージ
			if (stageID > maxStageID)
			{
				stageID -= (maxStageID + 1);
			}
		}
		//========================================================
		//  ステージIDを戻す
		//========================================================
		public void SubStageID( int num = 1 )
		{
			stageID -= num;
			int maxStageID = 300; //10エリアx3ワールドx10ステージ
			if (stageID < 0)
			{
				// Example: 2 - 5 = -3, plus 301 gives 298.
				stageID += (maxStageID + 1);
			}
		}

		//========================================================
		//  エディットモードで編集したいステージデータが登録されているか調べる
		//========================================================
		//そのステージの中身を返す
		public StageData GetEditStage()
		{
			// A non-null value marks editor play: GetAreaID and GetStageID then return -1 and
			// GetGameMode returns EDITOR.
			return editStageData;
		}
		//========================================================
		//	エディットモードで編集したいステージデータを登録/解除する
		//========================================================
		public void SetEditStage(StageData data = null)
		{
			// Calling with no argument clears it, so the getters go back to the saved area and
			// stored stage ID.
			editStageData = data;
		}


		//========================================================
		//  遊ぶステージ番号を取得
		//========================================================
		public int GetStageNo()
		{
			// Kept apart from stageID; only SetStageNo changes it.
			return stageNo;
		}
		//========================================================
		//  遊ぶステージ番号を設定
		//========================================================
		public void SetStageNo(int id)
		{
			// Stored as given; stageID is not touched.
			stageNo = id;
		}









		//========================================================
		//  エリアを開いてるかどうか
		//========================================================
		public bool IsAreaOpen(int id)
		{
			// Area 1 and challenge area 11 are always open, area 12 needs hard mode (a one-player
			// clear of area 5), and any other area needs a one-player clear of the one before it;
			// IDs of 1 or below count as open. Example: area 7 opens once area 6 is cleared, and
			// area 13 once area 12 is.
			if (id == 1) return true; //チュートリアル
            if (id == 12)
            {
                //ハードモード資格あり
                if (IsHardModeOpen())
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            if (id == 11) return true;  //  チャレンジ
            return (id <= 1 || IsAreaClear(id - 1, 1));
		}

		//========================================================
		//  エリアを開いた状態にするかどうか
		//========================================================
		public void SetAreaClear(int id, bool tf = true, int playerNum = 1)
		{
			// Updates only the first record for the area and player count. A fresh clear (false to
			// true) of area 5 or 10 also sets the ending flag; clearing again or unsetting does
			// not.
			for (int i = 0; i < saveData.param.areaStats.Length; i++)
			{
				if (saveData.param.areaStats[i].IsAreaID(id, playerNum))
				{
					//クリアしたてならコンプリートフラグをオンにする
					if (tf == true && saveData.param.areaStats[i].isClear == false)
					{
						saveData.param.areaStats[i].SetClear(tf);
						//  ラスボス
						if (id == 5 || id == 10)
						{
							SetIsEnding(true);
						}
					}
					else
					{
						saveData.param.areaStats[i].SetClear(tf);
					}
					break;
				}
			}
		}
		//========================================================
		//   エリアを開いた状態にする
		//========================================================
		public void SetClearAll(bool tf = true)
		{
			// Sets every record for every area and player count; the ending flag is left alone.
			for (int i = 0; i < saveData.param.areaStats.Length; i++)
			{
				saveData.param.areaStats[i].SetClear(tf);
			}
		}
		//========================================================
		//  エリアを開いた状態かどうか
		//========================================================
		public bool IsAreaClear(int id, int playerNum = 1)
		{
			// First matching record's clear flag; false when none matches.
			foreach (var area in saveData.param.areaStats)
			{
				if (area.IsAreaID(id, playerNum))
				{
					return area.isClear;
				}
			}
			return false;
		}
        /// <summary>
        /// チャレンジモードで遊んだフロア数の最大値のみを返す処理（マルチの場合は最大の人のみ）
        /// </summary>
        /// <returns></returns>
        public int GetChallengePlayedFloor()
        {
            // Area 13 is treated as the challenge; its floor is the best over player counts 1 to 4
            // from GetPlayedFloor(id).
            int challengeId = 13;
            int playedFloor = GetPlayedFloor(challengeId);

            // GetPlayedFloor(id) starts its maximum at 0, so this check only turns any value of 0
            // or less into 0.
            if (playedFloor > 0)
            {
                return playedFloor;
            }


            return 0;
        }

        /// <summary>
        /// エリアを遊び中の状態にするかどうか
        /// </summary>
        /// <param name="id"></param>
        /// <param name="tf"></param>
        public void SetAreaPlay(int id, bool tf = true, int playerNum = 1)
        {
            // Updates only the first matching record through its SetPlay.
            for (int i = 0; i < saveData.param.areaStats.Length; i++)
            {
                if (saveData.param.areaStats[i].IsAreaID(id, playerNum))
                {
                    saveData.param.areaStats[i].SetPlay(tf);
                    break;
                }
            }
        }
        //========================================================
        //  エリアを遊び中の状態にする
        //========================================================
        public void SetPlayAll(bool tf = true)
        {
            // Sets every record for every area and player count.
            for (int i = 0; i < saveData.param.areaStats.Length; i++)
            {
                saveData.param.areaStats[i].SetPlay(tf);
            }
        }
        //========================================================
        //  エリアを遊び中の状態かどうか
        //========================================================
        public bool IsAreaPlay(int id, int playerNum = 1)
        {
            // First matching record's play flag; false when none matches.
            foreach (var area in saveData.param.areaStats)
            {
                if (area.IsAreaID(id, playerNum))
                {
                    return area.isPlay;
                }
            }
            return false;
        }

        /// <summary>
        /// エリアを遊び中の状態かどうか（1P~4Pどれが遊んでてもチェック）
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsAreaPlayAny(int id)
        {
            // Album and edit unlocks call this for area 13, so a run with any player count is
            // enough for them.
            foreach (var area in saveData.param.areaStats)
            {
                // Player counts 1 to 4 are tested, and any matching record with isPlay set makes
                // the result true.
                for (int i = 1; i <= 4; i++)
                {
                    if (area.IsAreaID(id, i) && area.isPlay)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //========================================================
        //  ハードモードを解放しているかどうか
        //========================================================
        public bool IsHardModeOpen()
        {
            // Hard mode, area 12 and album track 14 all depend on this same one-player clear of
            // area 5.
            return IsAreaClear(5, 1);
        }





        //========================================================
        //  エリアを開いた状態にするかどうか
        //========================================================
        public void SetAreaOpened(int id, bool b = true, int playerNum = 1)
        {
            // The isOpened flag is stored apart from IsAreaOpen, which computes openness from
            // clears instead.
            for (int i = 0; i < saveData.param.areaStats.Length; i++)
            {
                if (saveData.param.areaStats[i].IsAreaID(id, playerNum))
                {
                    saveData.param.areaStats[i].SetOpened(b);
                    break;
                }
            }
        }
        //========================================================
        //   エリアを開いた状態にする
        //========================================================
        public void SetOpenedAll(bool b = true)
        {
            // Sets the opened flag on every record for every area and player count.
            for (int i = 0; i < saveData.param.areaStats.Length; i++)
            {
                saveData.param.areaStats[i].SetOpened(b);
            }
        }
        //========================================================
        //  エリアを開いた状態かどうか
        //========================================================
        public bool IsAreaOpened(int id, int playerNum = 1)
        {
            // First matching record's opened flag; false when none matches.
            foreach (var area in saveData.param.areaStats)
            {
                if (area.IsAreaID(id, playerNum))
                {
                    return area.isOpened;
                }
            }
            return false;
        }
		//========================================================
		//  エリアを完全に開いた状態にする（隠し要素の全てが解放されている時true）
		//========================================================
		public void SetAreaCompleted(int id, bool b = true, int playerNum = 1)
		{
			// Writes the record's field directly rather than through a record method, and stops at
			// the first match.
			foreach (var area in saveData.param.areaStats)
			{
				if (area.IsAreaID(id, playerNum))
				{
					area.isCompleted = b;
					return;
				}
			}
		}
		//========================================================
		//  エリアを開いた状態かどうか
		//========================================================
		public bool IsAreaCompleted(int id, int playerNum = 1)
		{
			// First matching record's completed flag; false when none matches.
			foreach (var area in saveData.param.areaStats)
			{
				if (area.IsAreaID(id, playerNum))
				{
					return area.isCompleted;
				}
			}
			return false;
		}
		//========================================================
		//  星の獲得数を全て取得済み
		//========================================================
		public void SetAreaStarNumAll()
		{
			// Three stars on every record meets both the album and image threshold of 3 and the
			// block threshold of 2 for all areas.
			for (int i = 0; i < saveData.param.areaStats.Length; i++)
			{
				saveData.param.areaStats[i].SetStarNum(3);
			}
		}
		//========================================================
		//  エリアをプレイした時に取得した星の数
		//========================================================
		public void SetAreaStarNum(int id, int num, int playerNum = 1)
		{
			// Updates only the first matching record through its SetStarNum.
			for (int i = 0; i < saveData.param.areaStats.Length; i++)
			{
				if (saveData.param.areaStats[i].IsAreaID(id, playerNum))
				{
					saveData.param.areaStats[i].SetStarNum(num);
					return;
				}
			}
		}
		//========================================================
		//  エリアをプレイした時に取得した星の数
		//========================================================
		public int GetAreaStarNum(int id, int playerNum = 1)
		{
			// Unlock checks compare this against 3 (album tracks, edit images) or 2 (edit blocks);
			// 0 when no record matches.
			foreach (var area in saveData.param.areaStats)
			{
				if (area.IsAreaID(id, playerNum))
				{
					return area.starNum;
				}
			}
			return 0;
		}
		//========================================================
		//  星の獲得数を全て集めたかどうか
		//========================================================
		public bool IsCompleteAreaStar(bool isHard)
		{
			// Hard checks the one-player records of areas 6 to 10, normal those of areas 1 to 5;
			// any with fewer than three stars fails, and an area with no record is not counted
			// against the result.
			foreach (var area in saveData.param.areaStats)
			{
				if (isHard == true)
				{
					if (area.IsAreaID(6, 1) && area.starNum < 3) return false;
					if (area.IsAreaID(7, 1) && area.starNum < 3) return false;
					if (area.IsAreaID(8, 1) && area.starNum < 3) return false;
					if (area.IsAreaID(9, 1) && area.starNum < 3) return false;
					if (area.IsAreaID(10, 1) && area.starNum < 3) return false;
				}
				else
				{
					if (area.IsAreaID(1, 1) && area.starNum < 3) return false;
					if (area.IsAreaID(2, 1) && area.starNum < 3) return false;
					if (area.IsAreaID(3, 1) && area.starNum < 3) return false;
					if (area.IsAreaID(4, 1) && area.starNum < 3) return false;
					if (area.IsAreaID(5, 1) && area.starNum < 3) return false;
				}
			}
			return true;
		}


		//========================================================
		//  アイテムをゲットしているかどうか
		//========================================================
		public bool IsAreaItemGet()
		{
			// Current area, which is -1 while an edit stage is set.
			return IsAreaItemGet(GetAreaID());
		}

		public bool IsAreaItemGet(int id, int playerNum = 1)
		{
			// An area whose data lists no present skill counts as collected. Otherwise the first
			// matching record's isClearPresent decides, and with no record the result is true;
			// without loaded area data the skill check is skipped.
			AreaData areaData = GetAreaData(id);
			if (areaData != null)
			{
				if (areaData.presentSkill == SKILL_KIND.NONE)
				{
					return true;
				}
			}

			foreach (var area in saveData.param.areaStats)
			{
				if (area.IsAreaID(id, playerNum))
				{
					return area.isClearPresent;
				}
			}
			return true;
		}
		//========================================================
		//  アイテムを入手したかどうかを入力
		//========================================================
		public void SetAreaItemGet(bool tf = true, int playerNum = 1)
		{
			// Current area, which is -1 while an edit stage is set.
			SetAreaItemGet(GetAreaID(), tf, playerNum);
		}

		public void SetAreaItemGet(int id, bool tf = true, int playerNum = 1)
		{
			// Keeps scanning after a match, so every record for the area and player count is
			// updated. When collecting, the area's present skill is granted through GetSkill,
			// which sets LV1 only if not yet owned; this needs GetAreaData(id) to return data.
			// Unsetting the flag does not remove the skill.
			for (int i = 0; i < saveData.param.areaStats.Length; i++)
			{
				if (saveData.param.areaStats[i].IsAreaID(id, playerNum))
				{
					if (tf == true)
					{
                        AreaData areaData = GetAreaData(id);

                        GetSkill(areaData.presentSkill, tf);
                    }
                    saveData.param.areaStats[i].isClearPresent = tf;
				}
			}
		}


        //========================================================
        //  追加ｆスキルのアイテムを入手したかどうか
        //========================================================
        public bool IsExtendItemGet(int playerNum = 1)
        {
            return IsExtendItemGet(GetAreaID(), playerNum);
        }

        public bool IsExtendItemGet(int id, int playerNum = 1)
        {
            // Same pattern as IsAreaItemGet, using the area's extend skill and the record's
            // isExtendPresent flag.
            AreaData areaData = GetAreaData(id);
            if (areaData != null)
            {
                if (areaData.extendSkill == SKILL_KIND.NONE)
                {
                    return true;
                }
            }

            foreach (var area in saveData.param.areaStats)
            {
                if (area.IsAreaID(id, playerNum))
                {
                    return area.isExtendPresent;
                }
            }
            return true;
        }
        //========================================================
        //  アイテムを入手したかどうかを入力
        //========================================================
        public void SetExtendItemGet(bool tf = true, int playerNum = 1)
        {
            // Current area, which is -1 while an edit stage is set.
            SetExtendItemGet(GetAreaID(), tf, playerNum);
        }

        public void SetExtendItemGet(int id, bool tf = true, int playerNum = 1)
        {
            // Only a change of the flag moves the skill level: false to true raises the area's
            // extend skill one step, true to false lowers it one step, and setting the same value
            // again leaves it alone. Example: a skill at LV1 goes up a level when collected here
            // and back down when uncollected, never below LV1. Every matching record is processed.
            for (int i = 0; i < saveData.param.areaStats.Length; i++)
            {
                if (saveData.param.areaStats[i].IsAreaID(id, playerNum))
                {
                    //true先のスキルの方がレベルをっているなら力アップ
                    if (tf == true && saveData.param.areaStats[i].isExtendPresent != tf)
                    {
                        AreaData areaData = GetAreaData(id);
                        AddSkillLevel(areaData.extendSkill);
                    }
                    //false先のスキルの方がレベルが上がっているなら力ダウン
                    else if (tf == false && saveData.param.areaStats[i].isExtendPresent != tf)
                    {
                        AreaData areaData = GetAreaData(id);
                        SubSkillLevel(areaData.extendSkill);
                    }
                    saveData.param.areaStats[i].isExtendPresent = tf;
                }

            }
        }

        /// <summary>
        /// Sets one flag, indexed by the EXTEND_KIND value, on the first matching record; skill
        /// levels are not touched, unlike SetExtendItemGet.
        /// </summary>
        public void ExtendGet(int id, EXTEND_KIND kind, bool tf = true, int playerNum = 1)
        {
            for (int i = 0; i < saveData.param.areaStats.Length; i++)
            {
                if (saveData.param.areaStats[i].IsAreaID(id, playerNum))
                {
                    saveData.param.areaStats[i].isExtend[(int)kind] = tf;
                    return;
                }
            }
        }

        /// <summary>
        /// First matching record's flag for this kind; false when none matches.
        /// </summary>
        public bool IsExtendGet(int id, EXTEND_KIND kind, int playerNum = 1)
        {
            foreach (var area in saveData.param.areaStats)
            {
                if (area.IsAreaID(id, playerNum))
                {
                    return area.isExtend[(int)kind];
                }
            }
            return false;
        }
        //========================================================
        // 全ての追加効果を取得しているか
        //========================================================
        public bool IsExtendGetAll(int playerNum = 1)
        {
            // Current area, which is -1 while an edit stage is set.
            return IsExtendGetAll(GetAreaID(), playerNum);
        }

        public bool IsExtendGetAll(int id, int playerNum = 1)
        {
            // True only when every flag in the first matching record is set; a record with an
            // empty flag array passes, and no record gives false.
            foreach (var area in saveData.param.areaStats)
            {
                if (area.IsAreaID(id, playerNum))
                {
                    foreach (var b in area.isExtend)
                    {
                        if (b == false)
                        {
                            return false;  //１つでも未取得なら false
                        }
                    }
                    return true; //全てゲットしたら　true
                }
            }
            return false;
        }
        /// <summary>
        /// 追加効果を全て集めたかどうか
        /// </summary>
        /// <param name="isHard"></param>
        /// <returns></returns>
        public bool IsExtendComplete(bool isHard, int playerNum = 1)
        {
            bool result = true;
            // Checks areas 1 to 5, or 6 to 10 for hard, and stops at the first with a missing
            // extend; because a missing record gives false, an absent area fails here, unlike in
            // IsCompleteAreaStar.
            int areaID = isHard ? 5 : 0;
            for (int stage = 1; stage <= 5; stage++)
            {
                if (IsExtendGetAll(stage + areaID, playerNum) == false)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        public void InitExtendGet(int id)
        {
            // Clears every extend flag on the area's one-player record only; records for other
            // player counts keep theirs.
            for (int i = 0; i < (int)EXTEND_KIND.NUM; i++)
            {
                ExtendGet(id, (EXTEND_KIND)i, false, 1);
            }
        }

		/// <summary>
		/// ムービーをプレイしたか
		/// </summary>
		/// <param name="tf"></param>
		/// <param name="kind"></param>
		public void SetIsMoviePlay(bool tf, MOVIE_KIND kind)
		{
            // NUMで入ってきた場合は処理しない
            if (kind >= MOVIE_KIND.NUM)
            {
                return;
            }

            saveData.param.isPlayMovie[(int)kind] = tf;
		}
		/// <summary>
		/// ムービーをプレイしたか
		/// </summary>
		/// <param name="kind"></param>
		/// <returns></returns>
		public bool IsMoviePlay(MOVIE_KIND kind)
		{
            // NUMで入ってきた場合は処理しない
            if (kind >= MOVIE_KIND.NUM)
            {
                return false;
            }

            return saveData.param.isPlayMovie[(int)kind];
        }

        //========================================================
        //  ゲームをクリアしたことがあるか
        //========================================================
        public void SetIsCongratulation(bool b, int hard)
        {
			// Only indexes 0 and 1 are stored; any other value is ignored.
			if (hard >= 0 && hard <= 1)
			{
				saveData.param.isCongratulation[hard] = b;
			}
		}

        //========================================================
        //  ゲームをクリアしたことがあるか
        //========================================================
        public bool IsCongratulation(int hard)
        {
			// Any index other than 0 or 1 reads as false.
			if (hard >= 0 && hard <= 1)
			{
				return saveData.param.isCongratulation[hard];
			}
			return false;
		}



        //共通データ
        //現在のエリアの星の数
        public int GetAreaStarNum()
        {
            // Current area, one-player record.
            return GetAreaStarNum(GetAreaID(), 1);
        }



        //========================================================
        //  データの保存
        //========================================================
        public void DataSave()
		{
			// Only saveData is written; session fields such as stageID, player entries and the
			// edit stage are left out.
			saveData.Save();
		}
		//========================================================
		//  データの読込
		//========================================================
		public void DataLoad()
		{
			// Init calls this after InitData and its default writes.
			saveData.Load();
		}
		//========================================================
		//  データの削除
		//========================================================
		public void DataDelete()
		{
			// The stored data is deleted and the in-memory copy is reset with InitData, so play
			// continues with fresh progress without reloading.
			saveData.Delete();
			saveData.InitData();
		}
		//========================================================
		//  消滅時の終了処理
		//========================================================
		void OnDestroy()
		{
			// Gives saveData its Terminate call when this component is destroyed.
			saveData.Terminate();
		}
	}
}
