/*
 * Runs one play session of a stage area as a state machine. Start picks the stage number and the
 * starting lives for the game mode, registers one state object per FSM_STATE in a CStateManager,
 * enters FIRST_LOAD, and then ticks the machine every frame through UniRx's UpdateAsObservable.
 * The nested state classes move control through loading, opening, play, food clearing, results,
 * continue or retry, and the return to the world. Each one reads and writes the manager's private
 * fields (stage number, scores, timers, flags) through its `that` argument. Every transition goes
 * through SetState, which records the previous state so pause and manual screens can go back with
 * SetState(GetPrevState()). The manager also holds the stage bounds, the boss instance, the wind
 * modifiers and the clear rank that other code queries, and it reports the end of the session by
 * setting isStageEnd once the world area is torn down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;
using System;

namespace LORNEREX
{
	/// <summary>
	/// The state classes are nested inside this class so they can reach its private fields and
	/// helpers through the `that` argument that CStateManager passes to begin, update and end.
	/// </summary>
	public class StageManager : Singleton<StageManager>
	{
		/// <summary>
		/// Cleared in Start and set true only at the very end of CReturnWorld, after the world area
		/// has been terminated or when no WorldManager exists.
		/// </summary>
		private bool isStageEnd;
		public bool IsStageEnd()
		{
			return isStageEnd;
		}

		/// <summary>
		/// Set when CResult begins; CReturnWorld reads it outside challenge mode to decide whether
		/// a ranking submission is needed.
		/// </summary>
		private bool isGameClear;
		public bool IsGameClear()
		{
			return isGameClear;
		}

		/// <summary>
		/// Start clears it, and CContinue and CGameOver set it when they begin; no other method in
		/// this class clears it.
		/// </summary>
		private bool isGameover;
		public bool IsGameover()
		{
			return isGameover;
		}

		/// <summary>
		/// Computed by SetClearRank when the enemies or the boss are gone, then passed to food
		/// creation in CClearFood.
		/// </summary>
		private STAGE_CLEAR_RANK clearRank;
		public void ResetClearRank()
		{
			clearRank = STAGE_CLEAR_RANK.NONE;
		}
		/// <summary>
		/// With stage data, the rank comes from StageData.GetRank on the elapsed stage time.
		/// Without it, fixed thresholds apply: 45 seconds gives S, 75 seconds is not under 60 but
		/// is under 90 and gives A, and 90 or more gives B.
		/// </summary>
		public void SetClearRank()
		{
			if (stageData)
			{
				clearRank = stageData.GetRank(this.stageTimer);
			}
			else
			{
				if (this.stageTimer < 60.0f)
				{
					this.clearRank = STAGE_CLEAR_RANK.S;
				}
				else if (this.stageTimer < 90.0f)
				{
					this.clearRank = STAGE_CLEAR_RANK.A;
				}
				else
				{
					this.clearRank = STAGE_CLEAR_RANK.B;
				}
			}
		}
		/// <summary>
		/// Tracks the highest-scoring food kind reported during the stage; COpening resets it and
		/// CClearFood uses it to create the clear foods.
		/// </summary>
		private FOOD_KIND clearFoodKind;
		public void ResetClearFoodKind()
		{
			// BANANA is the baseline each opening starts from before any kind is reported.
			this.clearFoodKind = FOOD_KIND.BANANA;
		}
		/// <summary>
		/// Kinds are compared by the score of their SMALL size only, and a kind replaces the
		/// current one only when its score is strictly higher. If BANANA scores 100 and the
		/// reported kind scores 300, the new kind is kept; a kind with an equal score leaves the
		/// current kind in place.
		/// </summary>
		public void SetClearFoodKind(FOOD_KIND kind)
		{
			if(GlobalData.Instance.GetFoodInfo(this.clearFoodKind, FOOD_SIZE.SMALL).score < GlobalData.Instance.GetFoodInfo(kind, FOOD_SIZE.SMALL).score)
			{
				this.clearFoodKind = kind;
			}
		}

		/// <summary>
		/// Each value is cast to int and used as the slot index in CStateManager. SIZEOF is the
		/// slot count and is never registered as a state, so it must stay last.
		/// </summary>
		public enum FSM_STATE
		{
			IDLE,
			FIRST_LOAD,
			RECREATE,
			OPENING,
			GAME,
			CLEAR_FOOD,
			GAMECLEAR,
			RESULT,
			STAGE_RESULT,
			ITEM_GET,
			EXTEND_CUTIN,
			EXTEND_ITEM_GET,
			RETRY,
			CONTINUE,
			GAMEOVER,
			RETURN_WORLD,
			PAUSE,
			PLAY_MANUAL,
			EDITOR_PAUSE,
			SIZEOF,
		}

		/// <summary>
		/// Null until Start runs; until then GetState reports IDLE and SetState does nothing.
		/// </summary>
		private CStateManager<StageManager> mFSM;

		/// <summary>
		/// The state that was active before the latest real transition. Pause, editor pause and the
		/// manual screen return to it, and CGame and CClearFood skip their per-stage setup when it
		/// is one of those three.
		/// </summary>
		private FSM_STATE mPrevState;
		public FSM_STATE GetPrevState()
		{
			return mPrevState;
		}

		/// <summary>
		/// Becomes true only once a pause or manual panel has finished opening (it reports idle),
		/// whereas IsPause looks only at the current state.
		/// </summary>
		private bool isPaused;
		public bool IsPaused()
		{
			return isPaused;
		}
		public bool IsPause()
		{
			return GetState() == FSM_STATE.PAUSE || GetState() == FSM_STATE.EDITOR_PAUSE || GetState() == FSM_STATE.PLAY_MANUAL;
		}

		/// <summary>
		/// True while a screen that takes pad menu input is showing; pause counts only once its
		/// panel is up, because this checks isPaused rather than the state.
		/// </summary>
		public bool EnableControllerSupport()
		{
			return
				IsPaused()
				|| GetState() == FSM_STATE.RESULT
				|| GetState() == FSM_STATE.CONTINUE
				|| GetState() == FSM_STATE.ITEM_GET
				|| GetState() == FSM_STATE.EXTEND_ITEM_GET
				|| GetState() == FSM_STATE.RETURN_WORLD
				;
		}

		/// <summary>
		/// Set by CRetry before the stage is rebuilt, passed to WorldManager.StartStage during the
		/// opening, and cleared again when CGame begins.
		/// </summary>
		private bool isContinue;

		/// <summary>
		/// True only for the first opening of the session, so the first stage music plays its intro
		/// version; COpening clears it after choosing the music.
		/// </summary>
		private bool isIntro = true;

		public FSM_STATE GetState()
		{
			if (mFSM == null)
			{
				return FSM_STATE.IDLE;
			}
			return (FSM_STATE)mFSM.getState();
		}

		public bool IsGameState()
		{
			return GetState() == FSM_STATE.GAME || GetState() == FSM_STATE.CLEAR_FOOD;
		}

		/// <summary>
		/// A request for the current state is ignored, so the active state's begin does not run
		/// again and mPrevState is not overwritten with the same state. mPrevState is stored before
		/// the switch so that the new state's begin can already read it.
		/// </summary>
		public void SetState(FSM_STATE state)
		{
			if (mFSM == null)
			{
				return;
			}
			if (GetState() == state)
			{
				return;
			}

			mPrevState = GetState();
			mFSM.setState((int)state);
		}

		/// <summary>
		/// Has an effect only from GAME or CLEAR_FOOD. Pausable objects and effects are frozen
		/// before the state changes; the pause state's end unfreezes them.
		/// </summary>
		public void SetPause()
		{
			if (this.IsGameState())
			{
				this.pausableObj.SetPause(true);
				EffectManager.Instance.SetPause(true);
				if (this.IsStageEditor())
				{
					this.SetState(FSM_STATE.EDITOR_PAUSE);
				}
				else
				{
					this.SetState(FSM_STATE.PAUSE);
				}
			}
		}

		/// <summary>
		/// Freezes the same objects as SetPause and opens the manual; CPlayManual.end undoes the
		/// freeze.
		/// </summary>
		public void SetPlayManual()
		{
			if (this.IsGameState())
			{
				this.pausableObj.SetPause(true);
				EffectManager.Instance.SetPause(true);
				this.SetState(FSM_STATE.PLAY_MANUAL);
			}
		}

		/// <summary>
		/// Assigned in the inspector; every pause-type state unpauses it in its end.
		/// </summary>
		[SerializeField] PausableObjects pausableObj;

		/// <summary>
		/// Turns invisible mode off, clears the area score and closes the pause panel, then jumps
		/// straight to GAMECLEAR.
		/// </summary>
		private void StageSkip()
		{
			this.SetInvisibleMode(false);
			this.InitAreaScore();
			StageUIManager.Instance.Close(StageUIManager.UI_KIND.PAUSE);
			this.SetState(FSM_STATE.GAMECLEAR);
			AudioManager.Instance.PlaySysSE("SE138");
		}

		/// <summary>
		/// May be null; most states then fall back to single-stage behaviour, treating the stage as
		/// the last one and loading data by stageID.
		/// </summary>
		public AreaData areaData;
		public void SetAreaData(AreaData data)
		{
			this.areaData = data;
		}

		private int stageNo;
		public int GetStageNo()
		{
			return stageNo;
		}

		private int stageID;
		/// <summary>
		/// Taken from areaData by stageNo when possible; otherwise loaded by stageID or from the
		/// editor's data.
		/// </summary>
		public StageData stageData;

		/// <summary>
		/// One flag per EXTEND_KIND, indexed by the enum value.
		/// </summary>
		private bool[] isExtend = new bool[(int)EXTEND_KIND.NUM];
		/// <summary>
		/// Records the flag locally and in the UI. Only a true value is written to GlobalData for
		/// the current area, so passing false never clears a saved extend.
		/// </summary>
		public void ExtendGet(EXTEND_KIND kind, bool tf, bool anim = true)
		{
			this.isExtend[(int)kind] = tf;
			StageUIManager.Instance.SetExtend(kind, tf, anim);
			if (tf)
			{
				GlobalData.Instance.ExtendGet(GlobalData.Instance.GetAreaID(), kind);
			}
		}

		/// <summary>
		/// In BASIC mode the saved per-area flags are restored without animation; every other mode
		/// starts with all extends cleared. Start calls it, and CContinue calls it again in
		/// challenge mode.
		/// </summary>
		public void InitExtendGet()
		{
			for (EXTEND_KIND i = 0; i < EXTEND_KIND.NUM; i++)
			{
				if (GlobalData.Instance.GetGameMode() == GAME_MODE.BASIC)
				{
					this.ExtendGet(i, GlobalData.Instance.IsExtendGet(GlobalData.Instance.GetAreaID(), i), anim:false);
				}
				else
				{
					this.ExtendGet(i, false, anim: false);
				}
			}
		}

        [SerializeField] private Camera stageCamera;

		/// <summary>
		/// Set by CFirstLoad and CReCreate from the stage data; AdjustStagePos and the center
		/// helpers read them.
		/// </summary>
		public float stageMinX { get; private set; }
		public float stageMaxX { get; private set; }
		public float stageMinY { get; private set; }
		public float stageMaxY { get; private set; }

		private EnemyPrefabs enemyPrefabs;

        /// <summary>
        /// GetFileName pads the id to four digits, so id 7 gives "EditStageData0007.json".
        /// </summary>
        private const string dirName = "BBEditStageData";
        private const string fileName = "EditStageData";
		private string filePath;

		private string GetFileName(int id)
        {
            return fileName + id.ToString("0000") + ".json";
        }

		/// <summary>
		/// The area high score read when the area loads, before this run; CResult and
		/// SetChallengeStats compare against it.
		/// </summary>
		private int hiScore;
		/// <summary>
		/// Raised and lowered through AddAreaScore and SubAreaScore. CStageResult adds stage
		/// bonuses to it directly, and retry or skip sets it back to zero.
		/// </summary>
		private int areaScore;
		public void AddAreaScore(int score)
		{
			this.areaScore += score;
		}
		/// <summary>
		/// The score is floored at zero: 50 minus 80 leaves 0, not -30.
		/// </summary>
		public void SubAreaScore(int score)
		{
			this.areaScore -= score;
			if(this.areaScore < 0)
			{
				this.areaScore = 0;
			}
		}
		public void InitAreaScore()
		{
			this.areaScore = 0;
		}

		/// <summary>
		/// stageTimer is reset at every opening and at every fresh start of CGame. areaTimer is
		/// reset only when the area first loads, so it spans every stage of one run.
		/// </summary>
		private float stageTimer;
		private float areaTimer;

        private void StageTimerReset()
		{
            this.stageTimer = 0.0f;
			StageUIManager.Instance.SetTime(this.stageTimer);
		}

        /// <summary>
        /// Called only from CGame.update, so neither timer runs during the opening, food clearing
        /// or pause. Area 13 displays the area timer; every other area displays the stage timer.
        /// </summary>
        private void StageTimerCount()
		{
			this.stageTimer += Time.deltaTime;
			this.areaTimer += Time.deltaTime;
			if (this.areaData != null && this.areaData.areaID == 13)
			{
				StageUIManager.Instance.SetTime(this.areaTimer);
			}
			else
			{
				StageUIManager.Instance.SetTime(this.stageTimer);
			}
		}

		private void AreaTimerReset()
		{
			this.areaTimer = 0.0f;
		}

		/// <summary>
		/// The largest chain reported during the run; CResult turns it into the chain score.
		/// </summary>
		private int chainNumMax;

		private void ChainNumMaxReset()
		{
			this.chainNumMax = 0;
		}
		public void SetChainNumMax(int num)
		{
			if (this.chainNumMax < num)
			{
				this.chainNumMax = num;
			}
		}

		/// <summary>
		/// Decided in Start: true only in challenge mode when the stored stage number is zero or
		/// more.
		/// </summary>
		private bool isChallengeTraining;

		/// <summary>
		/// X is always clamped to the stage bounds. With isLoop, y wraps instead of clamping: with
		/// bounds -2..20, y = -3 becomes 20 and y = 21 becomes -2. Otherwise the floor is 2.0 for
		/// bubbles, or the bottom block height at the rounded x for anything else, and the ceiling
		/// is stageMaxY.
		/// </summary>
		public Vector3 AdjustStagePos(Vector3 pos, bool isBubble = false, bool isLoop = false)
		{
			var x = Mathf.Clamp(pos.x, this.stageMinX, this.stageMaxX);
			var y = 0.0f;
			if(isLoop)
			{
				y = pos.y < this.stageMinY ? this.stageMaxY : pos.y;
				y = y > this.stageMaxY ? this.stageMinY : y;
			}
			else
			{
				y = Mathf.Clamp(pos.y, isBubble ? 2.0f : BlockManager.Instance.GetBottomPos(Mathf.RoundToInt(x)), this.stageMaxY);
			}
			return new Vector3(x, y, pos.z);
		}

		public Vector3 GetCenterPos()
		{
			return new Vector3((this.stageMinX + this.stageMaxX) * 0.5f, (this.stageMinY + this.stageMaxY) * 0.5f);
		}

		/// <summary>
		/// Uses the next stage's width and height with the current minimums, matching the bounds
		/// CReCreate will set. A next stage 30 wide gives x = (3 + 27) / 2 = 15. With no area data
		/// or no next stage it returns the current center.
		/// </summary>
		public Vector3 GetNextCenterPos()
		{
			if (this.areaData != null)
			{
				var stageData = this.areaData.GetStageData(this.stageNo + 1);
				if (stageData)
				{
					return new Vector3((this.stageMinX + (stageData.GetXNum() - 3.0f)) * 0.5f, (this.stageMinY + stageData.GetMaxHeight()) * 0.5f);
				}
			}
			return new Vector3((this.stageMinX + this.stageMaxX) * 0.5f, (this.stageMinY + this.stageMaxY) * 0.5f);
		}

		public float GetStageTop()
        {
			return this.stageMaxY;
		}
		public float GetStageBottom()
        {
			return this.stageMinY;
		}
		public float GetStageLeft()
        {
			return this.stageMinX;
		}
		public float GetStageRight()
        {
			return this.stageMaxX;
		}

		public bool IsChallengeTraining()
		{
			return this.isChallengeTraining;
		}

		/// <summary>
		/// Recounted by SetChallengeStats only when ChallengeResultUI._stats exists; CReturnWorld
		/// reuses it as the index into the extend bonus table.
		/// </summary>
		private int extendNum;

		/// <summary>
		/// Fills the shared challenge result record. The total is the area score plus the extend
		/// bonus for the number of extends held plus the bonus for the remaining lives. For
		/// example, a base of 12000 with bonuses of 3000 and 500 totals 15500, and the result
		/// counts as a new record when hiScore is below that.
		/// </summary>
		private void SetChallengeStats()
		{
			if (ChallengeResultUI._stats != null)
			{
				// The floor shown is one more than the stage index, because stageNo counts from
				// zero.
				ChallengeResultUI._stats.floorNum = this.stageNo + 1;
				ChallengeResultUI._stats.endTime = this.areaTimer;

				extendNum = 0;
				for (int i = 0; i < (int)EXTEND_KIND.NUM; i++)
				{
					ChallengeResultUI._stats.isExtend[i] = isExtend[i];
					if (isExtend[i])
					{
						extendNum++;
					}
				}
				for (PLAYER_CTRL pl = PLAYER_CTRL.PL_1; pl < PLAYER_CTRL.NUM; pl++)
				{
					ChallengeResultUI._stats.isPlayer[(int)pl] = GlobalData.Instance.GetPlayerEntry(pl);
				}
				
				ChallengeResultUI._stats.baseScore = this.areaScore;
				ChallengeResultUI._stats.extendBonus = GameConst.CHALLENGE_EXTEND_BONUS[extendNum];
				ChallengeResultUI._stats.remainNum = PlayerManager.Instance.GetLifeNum();
				ChallengeResultUI._stats.remainBonus = GameConst.GetRemainBonus(ChallengeResultUI._stats.remainNum);
				ChallengeResultUI._stats.isClear = this.isAreaClear;
				ChallengeResultUI._stats.totalScore =
					ChallengeResultUI._stats.baseScore
					+ ChallengeResultUI._stats.extendBonus
					+ ChallengeResultUI._stats.remainBonus;

				ChallengeResultUI._stats.totalScoreNew = hiScore < ChallengeResultUI._stats.totalScore;

				ChallengeResultUI._stats.isMulti = GlobalData.Instance.GetPlayerNum() > 1;
				ChallengeResultUI._stats.hiScore = Mathf.Max(hiScore, ChallengeResultUI._stats.totalScore);
			}
		}

		/// <summary>
		/// In challenge mode a negative stored stage number means a full run from stage 0. A value
		/// of zero or more means training, where a stored 5 becomes index 4 and a stored 0 stays 0.
		/// Every other mode starts at stage 0. Training starts with zero lives rather than the
		/// default.
		/// </summary>
		void Start()
        {
			
			stageNo = GlobalData.Instance.GetStageNo();
			

			if (GlobalData.Instance.GetGameMode() == GAME_MODE.CHALLENGE)
			{
				if(stageNo < 0)
                {
					stageNo = 0;
					this.isChallengeTraining = false;
				}
				else
				{
					if (stageNo > 0)
					{
						stageNo--;
						
					}
					this.isChallengeTraining = true;
				}
			}
			else
			{
				this.isChallengeTraining = false;
				stageNo = 0;
			}

			if (areaData != null)
			{
				stageID = areaData.GetStageID(stageNo);
			}
			else
			{
				stageID = GlobalData.Instance.GetStageID();
			}

			areaScore = 0;

			isStageEnd   = false;
			isGameover   = false;
			isGameClear = false;
			if (!this.isChallengeTraining)
			{
				PlayerManager.Instance.SetLifeDefault();
			}
			else
			{
				PlayerManager.Instance.SetLifeNum(0);
			}
			this.InitExtendGet();

			// The machine is created only once, and every state is registered before the first
			// transition, which records IDLE as the previous state.
			if (mFSM == null)
			{
				mFSM = new CStateManager<StageManager>(this, (int)FSM_STATE.SIZEOF);
			}
			mFSM.add((int)FSM_STATE.IDLE			,new CIdle());
			mFSM.add((int)FSM_STATE.FIRST_LOAD		, new CFirstLoad());
			mFSM.add((int)FSM_STATE.RECREATE		, new CReCreate());
			mFSM.add((int)FSM_STATE.OPENING			, new COpening());
			mFSM.add((int)FSM_STATE.GAME			, new CGame());
			mFSM.add((int)FSM_STATE.CLEAR_FOOD		, new CClearFood());
			mFSM.add((int)FSM_STATE.GAMECLEAR		, new CGameClear());
			mFSM.add((int)FSM_STATE.RESULT			, new CResult());
			mFSM.add((int)FSM_STATE.STAGE_RESULT	, new CStageResult());
			mFSM.add((int)FSM_STATE.ITEM_GET		, new CItemGet());
			mFSM.add((int)FSM_STATE.EXTEND_CUTIN	, new CExtendCutin());
			mFSM.add((int)FSM_STATE.EXTEND_ITEM_GET	, new CExtendItemGet());
			mFSM.add((int)FSM_STATE.RETRY			, new CRetry());
			mFSM.add((int)FSM_STATE.CONTINUE		, new CContinue());
			mFSM.add((int)FSM_STATE.GAMEOVER		, new CGameOver());
			mFSM.add((int)FSM_STATE.RETURN_WORLD	, new CReturnWorld());
			mFSM.add((int)FSM_STATE.PAUSE			, new CPause());
			mFSM.add((int)FSM_STATE.PLAY_MANUAL		, new CPlayManual());
			mFSM.add((int)FSM_STATE.EDITOR_PAUSE	, new CEditorPause());
			this.SetState(FSM_STATE.FIRST_LOAD);

			// The per-frame tick is tied to this GameObject through AddTo, so it stops when the
			// object is destroyed.
			this.UpdateAsObservable()
				.Subscribe(_ => this.UpdateProc())
				.AddTo(this.gameObject);
		}

        /// <summary>
        /// A state that does nothing; it is the slot GetState reports before the machine exists,
        /// and the previous state recorded by the first transition.
        /// </summary>
        private class CIdle : IState<StageManager>
		{
			public void begin(StageManager that)
			{
			}

			public void update(StageManager that)
			{
			}

			public void end(StageManager that)
			{
			}
		}

		/// <summary>
		/// Loads the shared stage bundle and builds the stage in the load callback. The Catch turns
		/// a load error into an empty sequence, so on failure CreateStage never runs and the
		/// machine stays in FIRST_LOAD.
		/// </summary>
		private class CFirstLoad : IState<StageManager>
		{
			public void begin(StageManager that)
			{
				var source =
					ResourceManager.Instance.LoadAssetsAsync("share_stage")
					.Catch<int, Exception>(ex =>
					{
						return Observable.Empty<int>();
					})
					.Subscribe(x =>
					{
						// With a WorldManager present, the area is initialised first and the stage
						// is built in its callback; without one, the stage is built at once.
						if (WorldManager.Instance)
						{
							WorldManager.Instance.InitializeArea(that.areaData, () => this.CreateStage(that));
						}
						else
						{
							this.CreateStage(that);
						}
					})
					.AddTo(that.gameObject);
			}

            /// <summary>
            /// The stage data must be settled first, because the bounds, blocks, winds and player
            /// spawn all read it. Object pools are created after the players, and the UI is filled
            /// last before moving to OPENING.
            /// </summary>
            void CreateStage(StageManager that)
			{
				that.isAreaClear = false;
				that.enemyPrefabs = ResourceManager.Instance.FindAsset<EnemyPrefabs>("share_stage", "Enemy/EnemyPrefabs.asset", false);
				var pos = Vector3.zero;
				that.AreaTimerReset();
				that.ChainNumMaxReset();

				if (that.areaData != null)
				{
					// The high score is looked up per area and separately for single and
					// multi-player.
					that.hiScore = GlobalData.Instance.GetHIScore(that.areaData.areaID, GlobalData.Instance.GetPlayerNum() > 1);
					that.stageData = that.areaData.GetStageData(that.stageNo);
				}
				if (that.areaData == null || that.stageData == null)
                {
                    if (that.IsStageEditor())
                    {
                        that.LoadEditStageData(ref that.stageData);
                    }
                    else{
						that.LoadStageData(ref that.stageData, that.stageID);
                    }
                }
				// A stage 32 wide gives a horizontal range of 3 to 29.
				that.stageMinX = 3.0f;
				that.stageMinY = -2.0f;
				that.stageMaxX = that.stageData.GetXNum() - 3.0f;
				that.stageMaxY = that.stageData.GetMaxHeight();

					BlockManager.Instance.CreateBlocks(ref that.stageData);
				WindsManager.Instance.CreateWinds(ref that.stageData);
				// Players spawn centered horizontally, five units above the top row.
				pos = new Vector3(that.stageData.GetXNum() * 0.5f, that.stageData.GetYNum() + 5.0f);
				for (PLAYER_CTRL pl = PLAYER_CTRL.PL_1; pl < PLAYER_CTRL.NUM; pl++)
				{
					if (GlobalData.Instance.GetPlayerEntry(pl))
					{
						PlayerManager.Instance.CreatePlayer(pos, ref that.stageData, pl);
					}
				}
				PlayerShotManager.Instance.PoolCreate();
				BubbleManager.Instance.PoolCreate();
				EnemyShotManager.Instance.PoolCreate();
				FoodManager.Instance.PoolCreate();
				that.ResetContinueCnt();
				PlayerManager.Instance.ResetSkillNumAll();
				that.SetInvisibleMode(false);
				
				if (StageUIManager.Instance)
				{
					StageUIManager.Instance.SetLife(PlayerManager.Instance.GetLifeNum());
					StageUIManager.Instance.SetScore(that.areaScore);
					StageUIManager.Instance.SetStageNo(GlobalData.Instance.GetGameMode() == GAME_MODE.CHALLENGE, that.stageNo + 1);
					for (PLAYER_CTRL pl = PLAYER_CTRL.PL_1; pl < PLAYER_CTRL.NUM; pl++)
					{
						StageUIManager.Instance.SetSkillActive(pl);
					}
					StageUIManager.Instance.SetLife(PlayerManager.Instance.GetLifeNum());
				}
				that.SetState(FSM_STATE.OPENING);
			}

			public void update(StageManager that)
			{
			}

			public void end(StageManager that)
			{
			}
		}

		/// <summary>
		/// Rebuilds the terrain for the next stage or after a retry. Unlike CFirstLoad it keeps the
		/// existing players and pools, only repositioning the players and refreshing the UI.
		/// </summary>
		private class CReCreate : IState<StageManager>
		{
			public void begin(StageManager that)
			{
				// The old blocks and winds are destroyed before new ones are built from the new
				// stage data.
				BlockManager.Instance.DestroyBlocks();
				WindsManager.Instance.DestroyWinds();
				if(that.areaData != null)
				{
					that.stageData = that.areaData.GetStageData(that.stageNo);
				}
				if(that.areaData == null || that.stageData == null)
				{
					if (GlobalData.Instance.GetGameMode() == GAME_MODE.EDITOR)
					{
						that.LoadEditStageData(ref that.stageData);

                	}
					else{
						that.LoadStageData(ref that.stageData, that.stageID);
                	}
				}

				// 左右3ブロックは移動できるようにする
				that.stageMinX = 3.0f;
				// The vertical range runs from -2 up to the stage's maximum height.
				that.stageMinY = -2.0f;
				that.stageMaxX = that.stageData.GetXNum() - 3.0f;
				that.stageMaxY = that.stageData.GetMaxHeight();

				BlockManager.Instance.CreateBlocks(ref that.stageData);
				WindsManager.Instance.CreateWinds(ref that.stageData);
				PlayerManager.Instance.SetPlayerPos(Vector3.zero, ref that.stageData);
				if (StageUIManager.Instance)
				{
					StageUIManager.Instance.SetLife(PlayerManager.Instance.GetLifeNum());
					StageUIManager.Instance.SetScore(that.areaScore);
					StageUIManager.Instance.SetStageNo(GlobalData.Instance.GetGameMode() == GAME_MODE.CHALLENGE, that.stageNo + 1);
					for (PLAYER_CTRL pl = PLAYER_CTRL.PL_1; pl < PLAYER_CTRL.NUM; pl++)
					{
						StageUIManager.Instance.SetSkillActive(pl);
						StageUIManager.Instance.SetDeath(pl);
					}
					StageUIManager.Instance.SetLife(PlayerManager.Instance.GetLifeNum());
				}
				that.SetState(FSM_STATE.OPENING);
			}

			public void update(StageManager that)
			{
			}

			public void end(StageManager that)
			{
			}
		}

		/// <summary>
		/// True while GAME or CLEAR_FOOD is running past the manual check, and false during every
		/// other state; IsStageReady also requires the boss to be ready.
		/// </summary>
		private bool isStageReady;

		/// <summary>
		/// begin resets the per-stage modifiers, creates or reuses the boss, picks the music and
		/// asks WorldManager to start the stage. Its callback spawns enemies, bubble spawners and
		/// extend bubbles and sets isReady. update then waits, in order, for that callback, the
		/// area-start banner, the players and any skull alert, then for the boss, before switching
		/// to GAME.
		/// </summary>
		private class COpening : IState<StageManager>
		{
			private bool isReady;
			private bool isAreaStart;
			private bool isBossCreate;
			public void begin(StageManager that)
			{
				this.isReady = false;
				that.ResetWindStop();
				that.ResetWindPowerUpRate();
				that.ResetClearRank();
				that.StageTimerReset();
				that.ResetClearFoodKind();

				// BossCreate returns false for stages without a boss or when no prefab is found,
				// and then the stage music starts here; boss stages stop the current music and
				// start the boss music in the StartStage callback.
				this.isBossCreate  = that.BossCreate(that.stageData.GetBossKind(), GlobalData.Instance.IsHardMode());
				if(this.isBossCreate == false)
				{
					// A skull stage without a boss plays the alert first; update switches to the
					// up-tempo stage music once the alert has finished.
					if(that.stageData.IsSkullStage())
                    {
                        that.CallSkullAlert();
                    }
                    else{
                        that.CallStageBGM(this.isBossCreate, that.isIntro, false);
                    }
				}
				else if(that.stageData.GetBossKind() == BOSS_KIND.BOSS_005)
				{
					AudioManager.Instance.StopBGM(6000);
				}
				else
				{
					AudioManager.Instance.StopBGM(2000);
				}
				// Later openings in this session use the no-intro tracks.
				that.isIntro = false;

				WorldManager.Instance.StartStage(that.isContinue, that.stageNo, that.stageData, () =>
				{
					if (this.isBossCreate)
					{
						that.CallStageBGM(this.isBossCreate, that.isIntro, false);
					}
					EnemyManager.Instance.CreateStageEnemy(ref that.stageData, ref that.enemyPrefabs);
					BubbleSpownerManager.Instance.CreateSpowner(ref that.stageData);
					BubbleManager.Instance.ExtendBubbleCreate(ref that.stageData);

					StageUIManager.Instance.Open(StageUIManager.UI_KIND.STAGE_PARAM);
					PlayerManager.Instance.AllPlayerResurrection(isProduction : true);
					// The area-start banner shows only on the first stage of a run, because only
					// then was the previous state FIRST_LOAD rather than RECREATE.
					if (that.areaData != null && that.GetPrevState() == FSM_STATE.FIRST_LOAD)
					{
						StageUIManager.Instance.Open(StageUIManager.UI_KIND.AREA_START);
						this.isAreaStart = true;
					}
					EnemyManager.Instance.EnemyActStart();
					PlayerManager.Instance.SetStart();
					this.isReady = true;
				});
			}

			public void update(StageManager that)
			{
				if (!this.isReady)
				{
					return;
				}
				// Holds while the AREA_START panel reports idle; once it stops, the flag drops and
				// the banner is not checked again.
				if (this.isAreaStart)
				{
					if (StageUIManager.Instance.IsIdle(StageUIManager.UI_KIND.AREA_START))
					{
						return;
					}
					this.isAreaStart = false;
				}
				if (!PlayerManager.Instance.IsReady())
				{
					return;
				}
				// Reached on every frame past the gates until the boss reports ready, so BossStart
				// can be called more than once.
				that.BossStart();
				if (that.stageData.IsSkullStage())
				{
					// While the skull alert plays, nothing advances. After it ends, the up-tempo
					// music is requested on every frame until the boss is ready.
					if(that.IsPlaySkullAlert())
					{
						return;
					}
					else
					{
						that.CallStageBGM(this.isBossCreate, false, true);
					}
				}

				if (that.IsBossReady())
				{
					BubbleSpownerManager.Instance.SpownerActStart();
					that.SetState(FSM_STATE.GAME);
				}
			}

			public void end(StageManager that)
			{
			}
		}

		/// <summary>
		/// The main play loop. It advances the timers, refreshes the HUD, checks for stage clear,
		/// revives players while lives remain, routes game over by mode and opens the pause screen.
		/// </summary>
		private class CGame : IState<StageManager>
		{
			private bool isBoss;

			private const float bgmStopWait = 0.5f;
			private float bgmStopTimer;

			public void begin(StageManager that)
			{
				// Returning from pause or the manual skips this reset, so the stage timer and the
				// wind state carry on where they were.
				if (that.GetPrevState() != FSM_STATE.PAUSE && that.GetPrevState() != FSM_STATE.EDITOR_PAUSE && that.GetPrevState() != FSM_STATE.PLAY_MANUAL)
                {
					// Decided once when the stage begins: boss stages clear when the boss dies,
					// and other stages clear when all enemies are destroyed.
					this.isBoss = that.bossObj != null;
                	that.ResetWindStop();
					that.ResetWindPowerUpRate();
					that.ResetClearRank();
					that.StageTimerReset();

					PlayerManager.Instance.ResetSpeedDownRate();
				}


				
				for (PLAYER_CTRL plNo = PLAYER_CTRL.PL_1; plNo < (PLAYER_CTRL)(GlobalData.Instance.GetPlayerNum()); plNo++)
				{
					StageUIManager.Instance.SetSkillNum(plNo);
					StageUIManager.Instance.SetSkillEnergy(plNo);
				}
				// The manual is skipped when the first area's first stage is already cleared, or
				// in the editor. isPlayManual is never set back to false, so the manual opens at
				// most once per StageManager.
				if (GlobalData.Instance.IsAreaClear(1, 1) || that.IsStageEditor())
				{
					that.isPlayManual = true;
				}

				// About 0.5 seconds that must pass after the music stops before a boss stage moves
				// to food clearing.
				this.bgmStopTimer = bgmStopWait;
				that.isContinue = false;
				that.isStageReady = false;
			}

			public void update(StageManager that)
			{
				that.StageTimerCount();
				for (PLAYER_CTRL plNo = PLAYER_CTRL.PL_1; plNo < PLAYER_CTRL.NUM; plNo++)
				{
					StageUIManager.Instance.SetSkillNum(plNo);
					StageUIManager.Instance.SetDeath(plNo);
				}
				StageUIManager.Instance.SetLife(PlayerManager.Instance.GetLifeNum());
				StageUIManager.Instance.SetScore(that.areaScore);

				// The first frame opens the manual and returns, so no clear or game-over check
				// runs on that frame.
				if (!that.isPlayManual)
				{
					that.SetPlayManual();
					that.isPlayManual = true;
					return;
				}

				that.isStageReady = true;

				// KillAllEnemy is called again each frame until the live count reaches zero, so
				// the clear can take several frames.
				if (!this.isBoss && EnemyManager.Instance.IsDestroyedEnemys())
				{
					EnemyManager.Instance.KillAllEnemy();
					if (EnemyManager.Instance.GetLiveEnemyNum() <= 0)
					{
						that.SetClearRank();
						that.SetState(FSM_STATE.CLEAR_FOOD);
					}
				}
				else if (PlayerManager.Instance.GetLifeNum() > 0 && PlayerManager.Instance.GetPlayerLiveNum() <= 0)
				{
					PlayerManager.Instance.AllPlayerResurrection(isProduction:false);
				}
				else if (PlayerManager.Instance.IsGameover())
				{
					if (that.IsStageEditor())
					{
						that.SetPause();
					}
					else if (GlobalData.Instance.GetGameMode() == GAME_MODE.BASIC || that.IsChallengeTraining() == true)
					{
						that.SetState(FSM_STATE.CONTINUE);
					}
					else
					{
						that.SetState(FSM_STATE.GAMEOVER);
					}
				}
				else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.PAUSE, InputManager.PadID.PAD_1))
				{
					that.SetPause();
				}

				// Runs in addition to the branches above. Once the boss is dead, remaining enemies
				// are killed until none are left, then the food step waits for the music to stop.
				// The timer counts down only while the music is stopped, so at 60 frames per
				// second the move to CLEAR_FOOD comes about 30 frames after that.
				if (this.isBoss)
				{
					if (!that.IsBossLive())
                    {
						if (EnemyManager.Instance.GetLiveEnemyNum() <= 0)
						{
							EnemyManager.Instance.DestroyAllEnemy(isClear:true);
							that.SetClearRank();
							if (AudioManager.Instance.IsStopBGM())
							{
								if (this.bgmStopTimer <= 0.0f)
								{
									// The clear jingle is skipped in challenge mode.
									if(GlobalData.Instance.GetGameMode() != GAME_MODE.CHALLENGE)
									{
										AudioManager.Instance.PlayBGM(BGM_ID.JINGLE);
									}
									that.SetState(FSM_STATE.CLEAR_FOOD);
								}
								this.bgmStopTimer -= Time.deltaTime;
							}
						}
						else
                        {
							EnemyManager.Instance.KillAllEnemy();
                        }
					}
                }
			}

			public void end(StageManager that)
			{
				that.isStageReady = false;
			}
		}

		/// <summary>
		/// Foods are spawned only in BASIC mode, in the editor, or on boss stages, and never when
		/// returning from a pause-type state, so a resume does not spawn them twice. Boss stages
		/// get the boss's food for the rank, and other stages get clear foods of the tracked kind.
		/// </summary>
		private class CClearFood : IState<StageManager>
		{
			public void begin(StageManager that)
			{
				EnemyManager.Instance.DestroyAllEnemy(isClear:true);

					if (GlobalData.Instance.GetGameMode() == GAME_MODE.BASIC
					|| GlobalData.Instance.GetGameMode() == GAME_MODE.EDITOR
					|| that.bossObj != null)
				{
					if (that.GetPrevState() != FSM_STATE.PAUSE && that.GetPrevState() != FSM_STATE.EDITOR_PAUSE && that.GetPrevState() != FSM_STATE.PLAY_MANUAL)
					{
						if (that.bossObj != null)
						{
							if (GlobalData.Instance.GetGameMode() == GAME_MODE.CHALLENGE)
							{
								that.bossObj.CreateChallengeBossFood(that.clearRank);
							}
							else
							{
								that.bossObj.CreateBossFood(that.clearRank);
							}
						}
						else
						{

							FoodManager.Instance.ClearFoodsCreate(ref that.stageData, that.clearRank, that.clearFoodKind);
						}
					}
				}

				for (PLAYER_CTRL plNo = PLAYER_CTRL.PL_1; plNo < (PLAYER_CTRL)(GlobalData.Instance.GetPlayerNum()); plNo++)
				{
					StageUIManager.Instance.SetSkillNum(plNo);
					StageUIManager.Instance.SetSkillEnergy(plNo);
				}

				that.isStageReady = true;
			}

			public void update(StageManager that)
			{
				for (PLAYER_CTRL plNo = PLAYER_CTRL.PL_1; plNo < PLAYER_CTRL.NUM; plNo++)
				{
					StageUIManager.Instance.SetSkillNum(plNo);
					StageUIManager.Instance.SetDeath(plNo);
				}
				StageUIManager.Instance.SetLife(PlayerManager.Instance.GetLifeNum());
				StageUIManager.Instance.SetScore(that.areaScore);
				// The stage ends once no food remains and the clear jingle is not playing. The
				// last stage puts the players into the area-clear pose and other stages into the
				// stage-clear wait before GAMECLEAR.
				if (!FoodManager.Instance.IsFood() && !AudioManager.Instance.IsPlayingBGM(BGM_ID.JINGLE))
				{
					if(that.IsLastStage())
                    {
						PlayerManager.Instance.SetAreaClear();
					}
                    else
                    {
						PlayerManager.Instance.SetStageClearWait();
                    }

					that.SetState(FSM_STATE.GAMECLEAR);
					InputManager.Instance.SetIsButtonSettingMenu(false, false);
				}
				else
				if (PlayerManager.Instance.GetLifeNum() > 0 && PlayerManager.Instance.GetPlayerLiveNum() <= 0)
				{
					PlayerManager.Instance.AllPlayerResurrection(isProduction : false);
				}
				else if (PlayerManager.Instance.IsGameover())
				{
					if (that.IsStageEditor())
					{
						that.SetPause();
					}
					else if (GlobalData.Instance.GetGameMode() == GAME_MODE.BASIC || (that.IsChallengeTraining() == true))
					{
						that.SetState(FSM_STATE.CONTINUE);
					}
					else
					{
						that.SetState(FSM_STATE.GAMEOVER);
					}
				}
				else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.PAUSE, InputManager.PadID.PAD_1))
				{
					that.SetPause();
				}

			}

			public void end(StageManager that)
			{
				that.isStageReady = false;
			}
		}

		/// <summary>
		/// begin removes every enemy, bubble, shot, spawner and food and clears the continue count.
		/// update branches by game mode and sets isEnd once a transition has been requested, so the
		/// end of stage is not started twice.
		/// </summary>
		private class CGameClear : IState<StageManager>
		{
			private const float waitTime = 2.0f;
			private float waitTimer;

			private bool isEnd;

			public void begin(StageManager that)
			{
				EnemyManager.Instance.DestroyAllEnemy(isClear:false);
				BubbleManager.Instance.BreakAllBubble(isOneDestroy:false, isEffect:false);
				PlayerShotManager.Instance.DestroyAll();
				EnemyShotManager.Instance.DestroyAll();
				BubbleSpownerManager.Instance.DestroySpowners();
				FoodManager.Instance.DestroyAllFood();
				this.waitTimer = waitTime;
				that.ResetContinueCnt();
				that.SetInvisibleMode(false);
				isEnd = false;
				InputManager.Instance.SetIsButtonSettingMenu(false, false);
			}
			public void update(StageManager that)
			{
				if (this.isEnd)
				{
					return;
				}
				if (GlobalData.Instance.GetGameMode() == GAME_MODE.BASIC)
				{
					// BASIC mode without area data, or with a negative area id: after the clear
					// pose, any pad 1 key returns to the world.
					if(that.areaData == null || that.areaData.areaID < 0)
					{
						if (PlayerManager.Instance.SetStageClearWait())
						{
							if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ANY, InputManager.PadID.PAD_1))
							{
								that.SetState(FSM_STATE.RETURN_WORLD);
							}
						}
					}
					else
					if (that.IsLastStage())
					{
						// Last stage of an area: once the area-clear pose reports done, 2 seconds
						// pass before the area result.
						if (PlayerManager.Instance.SetAreaClear())
						{
							this.waitTimer -= Time.deltaTime;
							if (this.waitTimer <= 0.0f)
							{
								that.isAreaClear = true;
								that.SetState(FSM_STATE.RESULT);
								this.isEnd = true;
							}
						}
					}
					else if (GlobalData.Instance.GetGameMode() == GAME_MODE.BASIC && PlayerManager.Instance.SetStageClearWait())
					{
						// An intermediate BASIC stage: the world plays its end transition, and its
						// callback resets the stage timer, moves to the next stage number and
						// rebuilds through RECREATE.
						WorldManager.Instance.EndStage(() =>
						{
							that.StageTimerReset();
							System.GC.Collect();
							that.AddStageNo();
							that.SetState(FSM_STATE.RECREATE);
						});
						AudioManager.Instance.PlaySysSE("SE129");
						this.isEnd = true;
					}
				}
				else if (GlobalData.Instance.GetGameMode() == GAME_MODE.EDITOR)
				{
					// In the editor, a clear goes back to the editor pause screen.
					if (PlayerManager.Instance.SetStageClearWait())
					{
						that.SetState(FSM_STATE.EDITOR_PAUSE);
					}
				}
				else
				{
					// Challenge mode: the last stage waits 2 seconds and then shows the stage
					// result. A full run, not training, also records the challenge clear and
					// unlocks its trophy. Other stages end through WorldManager and then show the
					// stage result.
					if (that.IsLastStage())
					{
						if (PlayerManager.Instance.SetAreaClear())
						{
							this.waitTimer -= Time.deltaTime;
							if (this.waitTimer <= 0.0f)
							{
								if(that.isChallengeTraining == false)
                                {
									SceneWorld.ChallengeClear = true;
									TrophyManager.Instance.UnlockChallengeClearTrophy();
                                }
								that.SetState(FSM_STATE.STAGE_RESULT);
								this.isEnd = true;
							}
						}
					}
					else
					{
						PlayerManager.Instance.SetStageClearWait();
						if (PlayerManager.Instance.SetStageClearWait())
						{
							WorldManager.Instance.EndStage(() =>
							{
								System.GC.Collect();
								that.SetState(FSM_STATE.STAGE_RESULT);
							});
							AudioManager.Instance.PlaySysSE("SE129");
							this.isEnd = true;
						}
					}
				}
			}

			public void end(StageManager that)
			{
			}
		}

		/// <summary>
		/// Set when the last stage of the area is cleared; CReturnWorld and SetChallengeStats use
		/// it to record the clear and the cleared floor.
		/// </summary>
		private bool isAreaClear;

		/// <summary>
		/// Submits the area score plus the time and chain scores as the high score; for example
		/// 8000 + 2000 + 500 submits 10500. The star count is then derived from the high score as
		/// stored, and the area is marked cleared before the result panel starts counting.
		/// </summary>
		private class CResult : IState<StageManager>
		{
			public void begin(StageManager that)
			{
				if (that.areaData != null)
				{
					GlobalData.Instance.SetHIScore(that.areaData.areaID, that.areaScore + that.areaData.GetClearTimeScore(that.areaTimer) + that.areaData.GetChainNumScore(that.chainNumMax));
					GlobalData.Instance.SetClearTime(that.areaData.areaID, that.areaTimer);
					GlobalData.Instance.SetAreaStarNum(that.areaData.areaID, that.areaData.GetStarNum(GlobalData.Instance.GetHIScore(that.areaData.areaID)));
					GlobalData.Instance.SetAreaClear(that.areaData.areaID, true);
				}
				StageUIManager.Instance.Open(StageUIManager.UI_KIND.AREA_RESULT);
				StageUIManager.Instance.Close(StageUIManager.UI_KIND.STAGE_PARAM);
				if (that.areaData != null)
				{
					StageUIManager.Instance.areaResult.Init(that.areaData, that.hiScore);
					StageUIManager.Instance.areaResult.SetAreaScore(that.areaScore);
					StageUIManager.Instance.areaResult.SetTimeScore(that.areaTimer, that.areaData.GetClearTimeScore(that.areaTimer));
					StageUIManager.Instance.areaResult.SetChainScore(that.chainNumMax, that.areaData.GetChainNumScore(that.chainNumMax));
				}
				else
				{
					// Without area data, the panel shows fixed time and chain scores of 100 and
					// 1000.
					StageUIManager.Instance.areaResult.Init(that.areaData, that.hiScore);
					StageUIManager.Instance.areaResult.SetAreaScore(that.areaScore);
					StageUIManager.Instance.areaResult.SetTimeScore(that.areaTimer, 100);
					StageUIManager.Instance.areaResult.SetChainScore(that.chainNumMax, 1000);
				}
				StageUIManager.Instance.areaResult.CountStart();
				AudioManager.Instance.PlayBGM(BGM_ID.RESULT, false);
				that.isGameClear = true;
				TrophyManager.Instance.UnlockStageClearTrophy(that.areaData.areaID);
				that.isGameClear = true;
				TrophyManager.Instance.UnlockGuaranteeTrophy(that.areaData.areaID);
			}

			public void update(StageManager that)
			{
				PlayerManager.Instance.SetAreaClear();
				// The first ENTER while counting skips to the final values, and the next ENTER
				// closes the panel. The next state is the area item if it is not yet taken, then
				// the extend cut-in if every extend is held but the extend item is not, and
				// otherwise the world.
				if (!StageUIManager.Instance.IsIdle(StageUIManager.UI_KIND.AREA_RESULT))
				{
					return;
				}
				if (!StageUIManager.Instance.areaResult.IsCountFinish())
				{
					if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1))
					{
						StageUIManager.Instance.areaResult.SetCountFinish();
					}
				}
				else
				{
					if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1))
					{
						StageUIManager.Instance.Close(StageUIManager.UI_KIND.AREA_RESULT);
						if (!GlobalData.Instance.IsAreaItemGet())
						{
							that.SetState(FSM_STATE.ITEM_GET);
							return;
						}
						if (GlobalData.Instance.IsExtendGetAll() && !GlobalData.Instance.IsExtendItemGet())
						{
							that.SetState(FSM_STATE.EXTEND_CUTIN);
							return;
						}
						that.SetState(FSM_STATE.RETURN_WORLD);
					}
				}
			}
			public void end(StageManager that)
			{
			}
		}

		/// <summary>
		/// The floor score and the time bonus are added to areaScore once in begin. After the
		/// count, training offers a continue, the last stage marks the area cleared and returns to
		/// the world, and any other stage advances and rebuilds.
		/// </summary>
		private class CStageResult : IState<StageManager>
		{
			private bool isAct;
			public void begin(StageManager that)
			{
				var stageScore = that.areaData == null ? 0 : that.areaData.GetStageScore(that.stageNo);
				var challengeStageScoreBonus = that.areaData == null ? 0 : that.areaData.ChallengeStageScoreBonus(that.stageNo, that.stageTimer);

				StageUIManager.Instance.Open(StageUIManager.UI_KIND.STAGE_RESULT);
				StageUIManager.Instance.stageResult.Init(that.areaData);
				StageUIManager.Instance.stageResult.SetFloorNo(that.stageNo + 1);
				StageUIManager.Instance.stageResult.SetStageScore(stageScore);
				StageUIManager.Instance.stageResult.SetTimeScore(that.stageTimer, challengeStageScoreBonus);
				StageUIManager.Instance.stageResult.CountStart();

				that.areaScore += stageScore + challengeStageScoreBonus;
				this.isAct = false;

				InputManager.Instance.SetIsButtonSettingMenu(false, false);
			}

			public void update(StageManager that)
			{
				// isAct latches after the first idle check, so later frames go straight to
				// checking whether the count has finished.
				if (!isAct && !StageUIManager.Instance.IsIdle(StageUIManager.UI_KIND.STAGE_RESULT))
				{
					return;
				}
				isAct= true;
				if (StageUIManager.Instance.stageResult.IsCountFinish())
				{
					StageUIManager.Instance.Close(StageUIManager.UI_KIND.STAGE_RESULT);
					StageUIManager.Instance.SetScore(that.areaScore);
					if(that.isChallengeTraining == true)
					{
						if (PlayerManager.Instance.SetStageClearWait())
                        {
							that.SetState(FSM_STATE.CONTINUE);
						}
					}
					else
					if (that.IsLastStage())
					{
						that.isAreaClear = true;
						if (PlayerManager.Instance.SetAreaClear())
						{
							that.SetState(FSM_STATE.RETURN_WORLD);
						}
					}
					else
					{
						that.AddStageNo();
						that.SetState(FSM_STATE.RECREATE);
					}
				}
			}
			public void end(StageManager that)
			{
			}
		}

		private class CItemGet : IState<StageManager>
		{
			public void begin(StageManager that)
			{
				// The flag is saved when the screen opens, so CResult skips this screen on later
				// clears.
				GlobalData.Instance.SetAreaItemGet(true);

				StageUIManager.Instance.Open(StageUIManager.UI_KIND.ITEM_GET);
				StageUIManager.Instance.itemGet.Init();
			}
			public void update(StageManager that)
			{
				if (!StageUIManager.Instance.IsIdle(StageUIManager.UI_KIND.ITEM_GET))
				{
					return;
				}
				if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1))
				{
					StageUIManager.Instance.Close(StageUIManager.UI_KIND.ITEM_GET);
					if (GlobalData.Instance.IsExtendGetAll() && !GlobalData.Instance.IsExtendItemGet())
					{
						that.SetState(FSM_STATE.EXTEND_CUTIN);
						return;
					}
					that.SetState(FSM_STATE.RETURN_WORLD);
				}
			}
			public void end(StageManager that)
			{
			}
		}

		/// <summary>
		/// Plays the extend music and shows the cut-in only when a WorldManager with a cut-in
		/// exists; the players are removed first. Completing every extend for the current
		/// difficulty unlocks a trophy and sets save flag index 1 for hard mode or 0 otherwise.
		/// </summary>
		private class CExtendCutin : IState<StageManager>
		{
			public void begin(StageManager that)
			{
				AudioManager.Instance.PlayBGM(BGM_ID.EXTEND,false);
				if (WorldManager.Instance && WorldManager.Instance.ExtendCutin())
				{
					PlayerManager.Instance.DestroyAllPlayer();
					WorldManager.Instance.ExtendCutin().Appear(that.stageData);
				}

				bool isHard = GlobalData.Instance.IsHardMode();
				if (GlobalData.Instance.IsExtendComplete(isHard))
				{
					TrophyManager.Instance.UnlockCompleteEXTENDTrophy(isHard);
					int noArg = isHard ? 1 : 0;
					GlobalData.Instance.saveData.param.trophyFlag[noArg] = true;
				}
			}
			public void update(StageManager that)
			{
				// Waits until the cut-in reports skipped; without a cut-in it moves on at once.
				if (WorldManager.Instance && WorldManager.Instance.ExtendCutin() && !WorldManager.Instance.ExtendCutin().IsSkip())
				{
					return;
				}
				that.SetState(FSM_STATE.EXTEND_ITEM_GET);
			}
			public void end(StageManager that)
			{
			}
		}

		private class CExtendItemGet : IState<StageManager>
		{
			public void begin(StageManager that)
			{
				// Marked as taken when the screen opens, so CResult and CItemGet do not send the
				// player here again.
				GlobalData.Instance.SetExtendItemGet(true);

				StageUIManager.Instance.Open(StageUIManager.UI_KIND.EXTEND_GET);
				StageUIManager.Instance.extendGet.Init();
			}
			public void update(StageManager that)
			{
				if (!StageUIManager.Instance.IsIdle(StageUIManager.UI_KIND.EXTEND_GET))
				{
					return;
				}
				if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1))
				{
					AudioManager.Instance.PlaySE(UI_SE.DECIDE);
					StageUIManager.Instance.Close(StageUIManager.UI_KIND.EXTEND_GET);
					that.SetState(FSM_STATE.RETURN_WORLD);
				}
			}
			public void end(StageManager that)
			{
			}
		}

		/// <summary>
		/// Clears the stage and the boss, resets the score, lives and skills, then waits for the
		/// players' stage-clear wait before the world end transition rebuilds the stage through
		/// RECREATE. isContinue tells the next opening that this is a retry.
		/// </summary>
		private class CRetry : IState<StageManager>
		{
			private bool isExit;
			public void begin(StageManager that)
			{
				BubbleManager.Instance.BreakAllBubble(isOneDestroy:false, isEffect:false);
				EnemyManager.Instance.DestroyAllEnemy(isClear:false);
				PlayerShotManager.Instance.DestroyAll();
				EnemyShotManager.Instance.DestroyAll();
				BubbleSpownerManager.Instance.DestroySpowners();
				FoodManager.Instance.DestroyAllFood();
				that.BossDestroy();

				that.InitAreaScore();
				if (that.isChallengeTraining == false)
				{
					PlayerManager.Instance.SetLifeDefault();
				}
				else
				{
					PlayerManager.Instance.SetLifeNum(0);
				}
				PlayerManager.Instance.ResetSkillNumAll();
				StageUIManager.Instance.SetLife(PlayerManager.Instance.GetLifeNum());
				StageUIManager.Instance.SetScore(that.areaScore);
				this.isExit = false;
			}
			public void update(StageManager that)
			{
				if (this.isExit)
				{
					return;
				}
				if (PlayerManager.Instance.SetStageClearWait())
				{
					WorldManager.Instance.EndStage(() =>
					{
						System.GC.Collect();
						that.SetState(FSM_STATE.RECREATE);
					});
					this.isExit = true;
					that.isContinue = true;
				}
			}
			public void end(StageManager that)
			{
			}
		}

		/// <summary>
		/// Cleared on first load and on each stage clear, and incremented each time the continue
		/// screen opens.
		/// </summary>
		private uint continueCnt;
		private void ResetContinueCnt()
		{
			this.continueCnt = 0;
		}
		private void AddContinueCnt()
		{
			this.continueCnt++;
		}

		/// <summary>
		/// Training always offers invisible mode and hard mode never does. Otherwise it is offered
		/// from the third continue on: the count is incremented before this is checked, so the
		/// third continue screen sees 3.
		/// </summary>
		private bool IsEnableInvisible()
		{
			if (this.isChallengeTraining == true)
			{
				return true;
			}
			if (GlobalData.Instance.IsHardMode())
			{
				return false;
			}
			return this.continueCnt >= 3;
		}

		private void SetInvisibleMode(bool tf)
		{
			PlayerManager.Instance.SetInvisibleMode(tf);
		}

		private bool IsInvisibleMode()
		{
			return PlayerManager.Instance.IsInvicibleMode();
		}

		/// <summary>
		/// Invincible mode overrides everything. In the editor the stage's own BGM setting is
		/// mapped to its intro, no-intro or up-tempo variant. For an area, ids 1–5 and 6–10 share
		/// tracks, ids 5 and 10 use the last-boss music, and ids 11–13 pick challenge tracks by
		/// stage index: under 50, 50–79, or 80 and up. For example, index 63 without the skull
		/// alert plays CHALLENGE_AREA2_NO_INTRO.
		/// </summary>
		private void CallStageBGM(bool isBoss, bool isIntro, bool isSkull)
		{
			if (PlayerManager.Instance.IsInvicibleMode())
			{
				AudioManager.Instance.PlayBGM(BGM_ID.INVICIBLE, false);
				return;
			}
			// This default is used when neither branch applies or the area id has no case.
			BGM_ID bgmID = isBoss ? BGM_ID.BOSS : BGM_ID.AREA1;
			if (this.IsStageEditor())
			{
				if (this.stageData)
				{
					bgmID = this.stageData.bgmID;
					switch (bgmID)
					{
						case BGM_ID.AREA1:
							bgmID = isIntro ? BGM_ID.AREA1 : BGM_ID.AREA1_NO_INTRO;
							break;
						case BGM_ID.AREA2:
							bgmID = isIntro ? BGM_ID.AREA1 : BGM_ID.AREA2_NO_INTRO;
							break;
						case BGM_ID.AREA3:
							bgmID = isIntro ? BGM_ID.AREA3 : BGM_ID.AREA3_NO_INTRO;
							break;
						case BGM_ID.AREA4:
							bgmID = isIntro ? BGM_ID.AREA4 : BGM_ID.AREA4_NO_INTRO;
							break;
						case BGM_ID.AREA5:
							bgmID = isIntro ? BGM_ID.AREA5 : BGM_ID.AREA5_NO_INTRO;
							break;
						case BGM_ID.CHALLENGE_AREA1:
							if (isSkull)
							{
								bgmID = BGM_ID.CHALLENGE_AREA1_UP_TEMPO;
							}
							else
							{
								bgmID = isIntro ? BGM_ID.CHALLENGE_AREA1 : BGM_ID.CHALLENGE_AREA1_NO_INTRO;
							}
							break;
						case BGM_ID.CHALLENGE_AREA1_NO_INTRO:
							bgmID = isSkull ? BGM_ID.CHALLENGE_AREA1_UP_TEMPO : BGM_ID.CHALLENGE_AREA1_NO_INTRO;
							break;
						case BGM_ID.CHALLENGE_AREA2_NO_INTRO:
							bgmID = isSkull ? BGM_ID.CHALLENGE_AREA2_UP_TEMPO : BGM_ID.CHALLENGE_AREA2_NO_INTRO;
							break;
						case BGM_ID.CHALLENGE_AREA3_NO_INTRO:
							bgmID = isSkull ? BGM_ID.CHALLENGE_AREA3_UP_TEMPO : BGM_ID.CHALLENGE_AREA3_NO_INTRO;
							break;
						default:
							break;
					}
				}
			}
			else if (this.areaData != null)
			{
				switch (this.areaData.areaID)
				{
					case 1:
					case 6:
						bgmID = isBoss ? BGM_ID.BOSS : (isIntro ? BGM_ID.AREA1 : BGM_ID.AREA1_NO_INTRO);
						break;
					case 2:
					case 7:
						bgmID = isBoss ? BGM_ID.BOSS : (isIntro ? BGM_ID.AREA2 : BGM_ID.AREA2_NO_INTRO);
						break;
					case 3:
					case 8:
						bgmID = isBoss ? BGM_ID.BOSS : (isIntro ? BGM_ID.AREA3 : BGM_ID.AREA3_NO_INTRO);
						break;
					case 4:
					case 9:
						bgmID = isBoss ? BGM_ID.BOSS : (isIntro ? BGM_ID.AREA4 : BGM_ID.AREA4_NO_INTRO);
						break;
					case 5:
					case 10:
						bgmID = isBoss ? BGM_ID.LAST_BOSS : (isIntro ? BGM_ID.AREA5 : BGM_ID.AREA5_NO_INTRO);
						break;
					case 11:
					case 12:
					case 13:
						if (isBoss)
						{
							bgmID = BGM_ID.CHALLENGE_BOSS;
						}
						else if (this.stageNo < 50)
						{
							if (isSkull)
							{
								bgmID = BGM_ID.CHALLENGE_AREA1_UP_TEMPO;
							}
							else
							{
								bgmID = isIntro ? BGM_ID.CHALLENGE_AREA1 : BGM_ID.CHALLENGE_AREA1_NO_INTRO;
							}
						}
						else if (this.stageNo < 80)
						{
							bgmID = isSkull ? BGM_ID.CHALLENGE_AREA2_UP_TEMPO : BGM_ID.CHALLENGE_AREA2_NO_INTRO;
						}
						else
						{
							bgmID = isSkull ? BGM_ID.CHALLENGE_AREA3_UP_TEMPO : BGM_ID.CHALLENGE_AREA3_NO_INTRO;
						}
						break;
					default:
						break;
				}
			}
			AudioManager.Instance.PlayBGM(bgmID, false);
		}

		private void CallSkullAlert()
		{
			AudioManager.Instance.PlayBGM(BGM_ID.CHALLENGE_SKULL, false);
		}

		private bool IsPlaySkullAlert()
		{
			return AudioManager.Instance.IsPlayingBGM(BGM_ID.CHALLENGE_SKULL);
		}

		/// <summary>
		/// Clears the field, saves, and captures the screen for the menu background, opens the
		/// continue menu and counts the continue. Both continue choices go through RETRY, and in
		/// challenge mode they also reset the extends; giving up sets lives to zero and returns to
		/// the world. end restores the stage HUD.
		/// </summary>
		private class CContinue : IState<StageManager>
		{
			private RenderTexture renderTex;
			private bool isSetRenderTex;
			public void begin(StageManager that)
			{
				BubbleManager.Instance.BreakAllBubble(isOneDestroy:false, isEffect:false);
				EnemyManager.Instance.DestroyAllEnemy(isClear:true);
				PlayerShotManager.Instance.DestroyAll();
				EnemyShotManager.Instance.DestroyAll();
				BubbleSpownerManager.Instance.DestroySpowners();
				FoodManager.Instance.DestroyAllFood();
				that.BossDestroy();

				GlobalData.Instance.DataSave();

				CaptureCamera.Instance.Capture();
				this.isSetRenderTex = false;
				this.renderTex = null;

				StageUIManager.Instance.DispExtend(true);
				StageUIManager.Instance.Open(StageUIManager.UI_KIND.CONTINUE);

				that.AddContinueCnt();
				StageUIManager.Instance.SetEnableInvisibleContinue(that.IsEnableInvisible());

				AudioManager.Instance.StopBGM();
				AudioManager.Instance.PlaySysSE(GlobalData.Instance.GetGameMode() == GAME_MODE.CHALLENGE ? "n_se_17" : "SE131");
				InputManager.Instance.SetIsButtonSettingMenu(false, true);
				that.isGameover = true;
			}
			public void update(StageManager that)
			{
				// The capture may not be ready at once, so the texture is polled each frame and
				// applied to the menu only once.
				if (this.renderTex != null)
				{
                    if (!this.isSetRenderTex)
                    {
						StageUIManager.Instance.SetContinueBackImage(this.renderTex);
						this.isSetRenderTex = true;
					}
				}
				else
                {
					this.renderTex = CaptureCamera.Instance.GetRenderTexture();
					this.isSetRenderTex = false;
				}
                switch (StageUIManager.Instance.GetDecideButtonContinue())
				{
					case ContinueUI.BUTTON_KIND.INVISIBLE:
						that.SetInvisibleMode(true);
						StageUIManager.Instance.Close(StageUIManager.UI_KIND.CONTINUE);
						if (GlobalData.Instance.GetGameMode() == GAME_MODE.CHALLENGE)
						{
							that.InitExtendGet();
						}
						that.SetState(FSM_STATE.RETRY);
						break;
					case ContinueUI.BUTTON_KIND.CONTINUE:
						that.SetInvisibleMode(false);
						StageUIManager.Instance.Close(StageUIManager.UI_KIND.CONTINUE);
						if (GlobalData.Instance.GetGameMode() == GAME_MODE.CHALLENGE)
						{
							that.InitExtendGet();
						}
						that.SetState(FSM_STATE.RETRY);
						break;
					case ContinueUI.BUTTON_KIND.GIVEUP:
						StageUIManager.Instance.Close(StageUIManager.UI_KIND.CONTINUE);
						PlayerManager.Instance.SetLifeNum(0);
						that.SetState(FSM_STATE.RETURN_WORLD);
						break;
					default:
						break;
				}
				// Availability of invisible mode is checked again each frame while the menu is
				// open.
				StageUIManager.Instance.SetEnableInvisibleContinue(that.IsEnableInvisible());
			}
			public void end(StageManager that)
			{
				StageUIManager.Instance.DispExtend(false);
				StageUIManager.Instance.Open(StageUIManager.UI_KIND.STAGE_PARAM);
			}
		}

		/// <summary>
		/// Clears the field, saves, shows the game-over panel and returns to the world once that
		/// panel reports idle.
		/// </summary>
		private class CGameOver : IState<StageManager>
		{
			public void begin(StageManager that)
			{
				EnemyManager.Instance.DestroyAllEnemy(isClear:true);
				BubbleManager.Instance.BreakAllBubble(isOneDestroy:false, isEffect:false);
				PlayerShotManager.Instance.DestroyAll();
				EnemyShotManager.Instance.DestroyAll();
				BubbleSpownerManager.Instance.DestroySpowners();
				FoodManager.Instance.DestroyAllFood();
				that.BossDestroy();

				GlobalData.Instance.DataSave();

				StageUIManager.Instance.CloseAllUI();
				StageUIManager.Instance.DispExtend(false);
				StageUIManager.Instance.Open(StageUIManager.UI_KIND.GAMEOVER);

				AudioManager.Instance.StopBGM();
				AudioManager.Instance.PlaySysSE(GlobalData.Instance.GetGameMode() == GAME_MODE.CHALLENGE ? "n_se_17" : "SE131");
				that.isGameover = true;
			}
			public void update(StageManager that)
			{
				if (!StageUIManager.Instance.IsIdle(StageUIManager.UI_KIND.GAMEOVER))
				{
					return;
				}
				StageUIManager.Instance.Close(StageUIManager.UI_KIND.GAMEOVER);
				that.SetState(FSM_STATE.RETURN_WORLD);
			}
			public void end(StageManager that)
			{
				StageUIManager.Instance.DispExtend(false);
			}
		}

		/// <summary>
		/// begin tears everything down, writes challenge records, decides whether a ranking should
		/// be submitted and starts the world end transition. update runs a small sub-machine: when
		/// rankings are enabled it waits about 300 frames after the network standby, submits, and
		/// waits for RankingManager. Then it waits for the end transition, saves, terminates the
		/// area and sets isStageEnd.
		/// </summary>
		private class CReturnWorld : IState<StageManager>
		{
			private bool isEndStage;
			private bool isRankingSet;

			enum eRETURN_WORLD_STATE
			{
				BEGIN,
				NETWORK_STANDBY,
				RANKING_WAIT,
				RANKING,
				END,
			}
			eRETURN_WORLD_STATE worldState;
			
			public void begin(StageManager that)
			{
				this.isRankingSet = false;
				this.isEndStage = false;
				StageUIManager.Instance.CloseAllUI();
				BubbleManager.Instance.BreakAllBubble(isOneDestroy:false, isEffect:false);
				EnemyManager.Instance.DestroyAllEnemy(isClear:true);
				PlayerShotManager.Instance.DestroyAll();
				EnemyShotManager.Instance.DestroyAll();
				BubbleSpownerManager.Instance.DestroySpowners();
				FoodManager.Instance.DestroyAllFood();
				PlayerManager.Instance.DestroyAllPlayer();
				that.BossDestroy();
				if (GlobalData.Instance.GetGameMode() == GAME_MODE.CHALLENGE)
				{
					that.SetChallengeStats();
					if(that.areaData != null && that.IsChallengeTraining() == false)
                    {
						// Challenge records are stored under area id 13. The cleared floor is the
						// stage index plus one only when the area was cleared: failing on index 7
						// stores 7, and clearing index 99 stores 100. It is written only when
						// SetHIScore returns true.
						GlobalData.Instance.SetPlayedFloor(13, that.stageNo + 1, GlobalData.Instance.GetPlayerNum());
						var newScore = (that.areaScore + GameConst.CHALLENGE_EXTEND_BONUS[that.extendNum] + GameConst.GetRemainBonus(PlayerManager.Instance.GetLifeNum()));
						if (GlobalData.Instance.SetHIScore(13, newScore, GlobalData.Instance.GetPlayerNum()))
						{
							GlobalData.Instance.SetClearFloor(13, that.stageNo + (that.isAreaClear ? 1 : 0), GlobalData.Instance.GetPlayerNum());
						}
						GlobalData.Instance.SetClearTime(that.areaData.areaID, that.areaTimer, GlobalData.Instance.GetPlayerNum());
						if (that.isAreaClear)
						{
							GlobalData.Instance.SetAreaClear(that.areaData.areaID, true, GlobalData.Instance.GetPlayerNum());
						}
						this.isRankingSet = true;
						
					}
				}
				else if(that.isGameClear && that.areaData != null)
                {
					this.isRankingSet = true;
                }

				if (GlobalData.Instance.saveData.param.rankingOnOff)
				{
					this.worldState = eRETURN_WORLD_STATE.BEGIN;
				}
				else
				{
					this.worldState = eRETURN_WORLD_STATE.END;
				}

				if (WorldManager.Instance && WorldManager.Instance.ExtendCutin())
				{
					WorldManager.Instance.ExtendCutin().Disappear();
				}

				WorldManager.Instance.EndStage(() =>
				{
					this.isEndStage = true;
				});
			}
			/// <summary>
			/// The starting 100 is replaced by 300 before NETWORK_STANDBY first reads it.
			/// </summary>
			private int waitCount = 100;

			public void update(StageManager that)
			{
				switch (this.worldState)
				{
					case eRETURN_WORLD_STATE.BEGIN:
						if (this.isRankingSet)
						{
							GlobalData.Instance.SetNetworkStandby();
							this.worldState = eRETURN_WORLD_STATE.NETWORK_STANDBY;
							this.waitCount = 300;
						}
						else
						{
							this.worldState = eRETURN_WORLD_STATE.END;
						}
						break;
					case eRETURN_WORLD_STATE.NETWORK_STANDBY:
						// The post-decrement lets the values 300 down to 1 pass, so the state
						// holds for 300 frames and moves on when the count reaches 0.
						if (waitCount-- > 0)
						{
							break;
						}
						this.worldState = eRETURN_WORLD_STATE.RANKING_WAIT;
						break;
					case eRETURN_WORLD_STATE.RANKING_WAIT:
						// Whatever SetRankingScore returns, the next state waits for
						// RankingManager to finish.
						this.isRankingSet = GlobalData.Instance.SetRankingScore();
						this.worldState = eRETURN_WORLD_STATE.RANKING;
						break;
					case eRETURN_WORLD_STATE.RANKING:
						if (RankingManager.Instance.IsFinished())
						{
							this.isRankingSet = false;
							this.worldState = eRETURN_WORLD_STATE.END;
						}
						break;
					case eRETURN_WORLD_STATE.END:
						if (this.isEndStage)
						{
							GlobalData.Instance.DataSave();
							System.GC.Collect();
							if (WorldManager.Instance)
							{
								WorldManager.Instance.TerminateArea(() =>
								{
									that.isStageEnd = true;
								});
							}
							else
							{
								that.isStageEnd = true;
							}
							// Cleared so the save and the area termination run only once.
							this.isEndStage = false;
						}
						break;
				}
			}
			public void end(StageManager that)
			{
			}
		}

		
        /// <summary>
        /// Pauses the flow, captures the screen for the menu background and opens the pause menu.
        /// Holding R2 or L2 on pad 1 shrinks the menu to zero to show the field. RETURN resumes the
        /// previous state, and because SetState skips equal states that is the play state that was
        /// paused. GIVEUP zeroes lives and returns to the world.
        /// </summary>
        private class CPause : IState<StageManager>
		{
			private RenderTexture renderTex;
			private bool isSetRenderTex;
			public void begin(StageManager that)
			{
				if (FlowManager.Instance)
				{
					FlowManager.Instance.Pause(true);
				}
				CaptureCamera.Instance.Capture();
				this.isSetRenderTex = false;
				this.renderTex = null;
				StageUIManager.Instance.Open(StageUIManager.UI_KIND.PAUSE);
				StageUIManager.Instance.DispExtend(true);
			}
			public void update(StageManager that)
			{
				if (StageUIManager.Instance.IsHideExtend())
				{
					StageUIManager.Instance.DispExtend(true);
				}
				if (this.renderTex != null)
				{
					if (!this.isSetRenderTex)
                    {
						StageUIManager.Instance.SetPauseBackImage(this.renderTex);
						this.isSetRenderTex = true;
					}
				}
				else
				{
					this.renderTex = CaptureCamera.Instance.GetRenderTexture();
					this.isSetRenderTex = false;
				}

                if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.R2, InputManager.PadID.PAD_1)
				||  InputManager.Instance.IsNpadPressKey(InputManager.KeyID.L2, InputManager.PadID.PAD_1))
                {
					StageUIManager.Instance.SetPauseUIScale(0.0f);
                }
				else
				{
					StageUIManager.Instance.SetPauseUIScale(1.0f);
				}

				if (StageUIManager.Instance.IsIdle(StageUIManager.UI_KIND.PAUSE))
				{
					that.isPaused = true;
				}


				switch (StageUIManager.Instance.GetDecideButtonPause())
                {
					case PauseUI.BUTTON_KIND.RETURN:
						that.SetState(that.GetPrevState());
						break;
					case PauseUI.BUTTON_KIND.GIVEUP:
						that.SetInvisibleMode(false);
						PlayerManager.Instance.SetLifeNum(0);
						that.SetState(FSM_STATE.RETURN_WORLD);
						break;
					case PauseUI.BUTTON_KIND.BASIC_SETTING:
						break;
                    default:
                        break;
                }
			}
			public void end(StageManager that)
			{
				StageUIManager.Instance.Close(StageUIManager.UI_KIND.PAUSE);
				StageUIManager.Instance.DispExtend(false);
				StageUIManager.Instance.Open(StageUIManager.UI_KIND.STAGE_PARAM);
				that.pausableObj.SetPause(false);
				EffectManager.Instance.SetPause(false);
				if (FlowManager.Instance)
				{
					FlowManager.Instance.Pause(false);
				}
				that.isPaused = false;
			}
		}

		/// <summary>
		/// Like CPause but without the background capture and with the extend display hidden.
		/// RETURN is enabled only when the stage was not cleared and the players are not in game
		/// over; RETRY rebuilds the stage through CRetry.
		/// </summary>
		private class CEditorPause : IState<StageManager>
		{
			public void begin(StageManager that)
			{
				if (FlowManager.Instance)
				{
					FlowManager.Instance.Pause(true);
				}
				StageUIManager.Instance.Open(StageUIManager.UI_KIND.EDITOR_PAUSE);
				StageUIManager.Instance.DispExtend(false);
			}
			public void update(StageManager that)
			{
				if (!StageUIManager.Instance.IsHideExtend())
				{
					StageUIManager.Instance.DispExtend(false);
				}
				if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.R2, InputManager.PadID.PAD_1)
				|| InputManager.Instance.IsNpadPressKey(InputManager.KeyID.L2, InputManager.PadID.PAD_1))
				{
					StageUIManager.Instance.SetEditorPauseUIScale(0.0f);
				}
				else
				{
					StageUIManager.Instance.SetEditorPauseUIScale(1.0f);
				}

				if (StageUIManager.Instance.IsIdle(StageUIManager.UI_KIND.EDITOR_PAUSE))
				{
					that.isPaused = true;
					// Resuming play makes sense only from a stage still in progress.
					var flag = that.GetPrevState() != FSM_STATE.GAMECLEAR && PlayerManager.Instance.IsGameover() == false;
					StageUIManager.Instance.SetEnableeButtonEditorPause(StageEditorPauseUI.BUTTON_KIND.RETURN, flag);
				}
				switch (StageUIManager.Instance.GetDecideButtonEditorPause())
				{
					case StageEditorPauseUI.BUTTON_KIND.RETURN:
						that.SetState(that.GetPrevState());
						break;
					case StageEditorPauseUI.BUTTON_KIND.RETRY:
						that.SetInvisibleMode(false);
						StageUIManager.Instance.Close(StageUIManager.UI_KIND.EDITOR_PAUSE);
						that.SetState(FSM_STATE.RETRY);
						break;
					case StageEditorPauseUI.BUTTON_KIND.GIVEUP:
						that.SetInvisibleMode(false);
						PlayerManager.Instance.SetLifeNum(0);
						that.SetState(FSM_STATE.RETURN_WORLD);
						break;
					case StageEditorPauseUI.BUTTON_KIND.BASIC_SETTING:
						break;
					default:
						break;
				}
			}
			public void end(StageManager that)
			{
				StageUIManager.Instance.Close(StageUIManager.UI_KIND.EDITOR_PAUSE);
				StageUIManager.Instance.DispExtend(false);
				StageUIManager.Instance.Open(StageUIManager.UI_KIND.STAGE_PARAM);
				that.pausableObj.SetPause(false);
				EffectManager.Instance.SetPause(false);
				if (FlowManager.Instance)
				{
					FlowManager.Instance.Pause(false);
				}
				that.isPaused = false;
			}
		}

		private bool isPlayManual;

		/// <summary>
		/// Opens the manual and returns to the previous state once the manual reports hidden.
		/// isOpen and isPaused become true only after the manual has finished opening, so a hidden
		/// manual is not mistaken for a closed one before it has appeared.
		/// </summary>
		private class CPlayManual : IState<StageManager>
		{
			private bool isOpen;
			public void begin(StageManager that)
			{
				if (FlowManager.Instance)
				{
					FlowManager.Instance.Pause(true);
				}
				SystemUIManager.Instance.OpenPlayManualUI(GlobalData.Instance.GetGameMode() == GAME_MODE.CHALLENGE);
				this.isOpen = false;
				that.isPaused = false;
			}
			public void update(StageManager that)
			{
				if (this.isOpen)
				{
					if (SystemUIManager.Instance.IsHidePlayManualUI())
					{
						that.SetState(that.GetPrevState());
					}
				}
				else
				{
					if (SystemUIManager.Instance.IsIdlePlayManualUI())
					{
						this.isOpen = true;
						that.isPaused = true;
					}
				}
				
			}
			public void end(StageManager that)
			{
				StageUIManager.Instance.DispExtend(false);
				StageUIManager.Instance.Open(StageUIManager.UI_KIND.STAGE_PARAM);
				that.pausableObj.SetPause(false);
				EffectManager.Instance.SetPause(false);
				if (FlowManager.Instance)
				{
					FlowManager.Instance.Pause(false);
				}
				that.isPaused = false;
			}
		}

		private CIdle testIdle = new CIdle();

        /// <summary>
        /// `this == null` uses Unity's overloaded equality, which is true once this component has
        /// been destroyed.
        /// </summary>
        private void UpdateProc()
		{
            if (this == null)
            {
                return;
            }
			if (mFSM == null)
            {
				return;
            }
			mFSM.update();
		}

        void OnDestroy()
        {
        }

        private bool IsStageEditor()
		{
			return GlobalData.Instance.GetGameMode() == GAME_MODE.EDITOR;
		}

		/// <summary>
		/// IsLastStage treats a missing area as the last stage, so the increment path runs only
		/// with area data. It returns whether the stage number moved on.
		/// </summary>
		public bool AddStageNo()
        {
			if(!IsLastStage())
            {
				this.stageNo += 1;
				this.stageID = this.areaData.GetStageID(this.stageNo);
				return true;
			}
            else
            {
				return false;
            }
        }

		/// <summary>
		/// With 10 stages in the area, indices 0 to 8 return false and index 9 returns true.
		/// </summary>
		private bool IsLastStage()
		{
			if (this.areaData != null)
			{
				if (this.stageNo < this.areaData.GetStageDataNum() - 1)
				{
					return false;
				}
				return true;
			}
			return true;
		}

		/// <summary>
		/// Normal and hard boss prefab paths inside the share_stage bundle. NONE is never looked
		/// up, because BossCreate returns before the lookup.
		/// </summary>
		private Dictionary<BOSS_KIND, string> bossAssetDic = new Dictionary<BOSS_KIND, string>(){
			{BOSS_KIND.NONE,""},
			{BOSS_KIND.BOSS_001,"Boss/boss001.prefab"},
			{BOSS_KIND.BOSS_002,"Boss/boss002.prefab"},
			{BOSS_KIND.BOSS_003,"Boss/boss003.prefab"},
			{BOSS_KIND.BOSS_004,"Boss/boss004.prefab"},
			{BOSS_KIND.BOSS_005,"Boss/boss005.prefab"},
			{BOSS_KIND.BOSS_006,"Boss/boss006.prefab"}
		};

		private Dictionary<BOSS_KIND, string> bossHardAssetDic = new Dictionary<BOSS_KIND, string>(){
			{BOSS_KIND.NONE,""},
			{BOSS_KIND.BOSS_001,"Boss/boss001Hard.prefab"},
			{BOSS_KIND.BOSS_002,"Boss/boss002Hard.prefab"},
			{BOSS_KIND.BOSS_003,"Boss/boss003Hard.prefab"},
			{BOSS_KIND.BOSS_004,"Boss/boss004Hard.prefab"},
			{BOSS_KIND.BOSS_005,"Boss/boss005Hard.prefab"},
			{BOSS_KIND.BOSS_006,"Boss/boss006.prefab"}
		};

		private BossObject bossObj;
		/// <summary>
		/// An existing boss of the same kind and difficulty is kept as it is; any other boss is
		/// destroyed before the new prefab is loaded. A missing prefab returns false, and the
		/// caller then treats the stage as having no boss.
		/// </summary>
		private bool BossCreate(BOSS_KIND kind, bool isHard)
		{
			if (kind == BOSS_KIND.NONE)
			{
				this.BossDestroy();
				return false;
			}
			if (this.bossObj != null && this.bossObj.GetBossKind() == kind && this.bossObj.IsBossHard() == isHard)
			{
				return true;
			}
			this.BossDestroy();
			GameObject prefab = null;
			if (isHard)
			{
				if (bossHardAssetDic.ContainsKey(kind))
				{
                    prefab = ResourceManager.Instance.FindAsset<GameObject>("share_stage", bossHardAssetDic[kind], isError: false);
				}
            }
			else
			{
				if (bossAssetDic.ContainsKey(kind))
				{
					prefab = ResourceManager.Instance.FindAsset<GameObject>("share_stage", bossAssetDic[kind], isError: false);
				}
			}
			if (prefab == null)
			{
				return false;
			}
			// The boss is placed under the EnemyManager object, and if the prefab has no
			// BossObject the instance is destroyed right away.
			var obj = Instantiate(prefab, EnemyManager.Instance.gameObject.transform);
			this.bossObj = obj.GetComponent<BossObject>();
			if (this.bossObj == null)
			{
				Destroy(obj);
			}
			else
			{
				this.bossObj.CreateModel();
			}
			return true;

		}

		private void BossStart()
		{
			if (this.bossObj)
			{
				this.bossObj.SetActStart();
			}
		}

		/// <summary>
		/// True when there is no boss, so stages without one never wait here.
		/// </summary>
		public bool IsBossReady()
		{
			return !this.bossObj || this.bossObj.IsBossReady();
		}

		public BOSS_KIND GetBossKind()
		{
			if (this.stageData == null)
			{
				return BOSS_KIND.NONE;
			}
			return this.stageData.GetBossKind();
		}

		private bool IsBossLive()
		{
			if (this.bossObj == null)
			{
				return false;
			}
			return !this.bossObj.IsDead();
		}

		/// <summary>
		/// Returns the model before destroying the object and clearing the reference, so BossCreate
		/// and the checks on bossObj see no boss afterward.
		/// </summary>
		private void BossDestroy()
		{
			if (this.bossObj)
			{
				this.bossObj.ReturnModel();
				Destroy(this.bossObj.gameObject);
				this.bossObj = null;
			}
		}

		public bool IsStageReady()
		{
			return this.isStageReady && this.IsBossReady();
		}

		/// <summary>
		/// One flag per player, set while that player's wind-stop effect is active.
		/// </summary>
		private bool[] windStopFlag = new bool[(int)PLAYER_CTRL.NUM];
		public void ResetWindStop()
		{
			for (int i = 0; i < windStopFlag.Length; i++)
			{
				this.windStopFlag[i] = false;
			}
		}
		public void SetWindStop(PLAYER_CTRL pl, bool tf)
		{
			if (pl >= PLAYER_CTRL.NUM)
			{
				return;
			}
			this.windStopFlag[(int)pl] = tf;
		}
		/// <summary>
		/// Returns the longest remaining skill time among players whose wind stop is active. If
		/// player 1 has 1.5 and player 2 has 3.0, the result is 3.0; with no flag set it is 0.
		/// </summary>
		public float RestWindStopTime()
        {
			float max = 0.0f;
			float rest = 0.0f;
			for (PLAYER_CTRL pl = PLAYER_CTRL.PL_1; pl < PLAYER_CTRL.NUM; pl++)
            {
				rest = this.RestWindStopTime(pl);
				if(max < rest)
                {
					max = rest;
                }
			}
			return max;
        }
		public float RestWindStopTime(PLAYER_CTRL pl)
		{
			if (pl >= PLAYER_CTRL.NUM)
			{
				return 0.0f;
			}
			if (this.windStopFlag[(int)pl])
			{
				return PlayerManager.Instance.GetSkillTimer(pl);
            }
            else
            {
				return 0.0f;
            }
		}
		private float windPowerUpRate;
		/// <summary>
		/// Any active wind stop makes the rate 0, which stops all wind; otherwise the stored rate
		/// applies, which is 1.0 after a reset.
		/// </summary>
		public float WindPowerUpRate()
		{
			foreach (var i in this.windStopFlag)
            {
				if (i)
				{
					return 0.0f;
				}
			}
			return this.windPowerUpRate;
		}
		public void ResetWindPowerUpRate()
		{
			this.windPowerUpRate = 1.0f;
		}
		public void SetWindPowerUpRate(float pow)
		{
			this.windPowerUpRate = pow;
		}
		/// <summary>
		/// The player argument is not used; every player shares a single rate.
		/// </summary>
		public void AddWindPowerUpRate(PLAYER_CTRL pl, float pow)
		{
			this.windPowerUpRate += pow;
		}
		public void SubWindPowerUpRate(PLAYER_CTRL pl, float pow)
		{
			this.windPowerUpRate -= pow;
		}

		private BlockData blockData = new BlockData(false);
		/// <summary>
		/// A negative rate ignores the blocks and returns a purely vertical vector, so a rate of
		/// -0.5 gives (0, -0.5). Otherwise the wind of the block at the floored position is scaled
		/// by the rate, and where there is no block data the wind points straight up. The blockData
		/// buffer is shared and overwritten on each call.
		/// </summary>
		public Vector2 GetWindPower(Vector3 pos)
		{
			if (WindPowerUpRate() < 0.0f)
			{
				return Vector2.up * WindPowerUpRate();
			}
			if (this.stageData && this.stageData.GetBlockData(ref this.blockData, Mathf.FloorToInt(pos.x), Mathf.FloorToInt(pos.y)))
			{
				return this.blockData.GetWindVector() * this.blockData.GetWindPower() * WindPowerUpRate();
			}
			return Vector2.up * WindPowerUpRate();
		}

		/// <summary>
		/// A position counts as blocked only when the block at its floored cell makes contact and
		/// is not one-way.
		/// </summary>
		public bool IsBlock(Vector3 pos)
        {
            if (this.stageData && this.stageData.GetBlockData(ref this.blockData, Mathf.FloorToInt(pos.x), Mathf.FloorToInt(pos.y))
            && this.blockData.IsContact() && !this.blockData.IsOneway())
			{
				return true;
			}
			return false;
        }

		/// <summary>
		/// The display size is raised to at least 8 by 7, and the zoom takes the larger of width/50
		/// and height/28. A display of 60 by 20 gives 1.2 against about 0.71, so the zoom is 1.2
		/// and the camera sits at (30, 33.6, -192).
		/// </summary>
		private void InitCamera(ref Camera cam)
		{
			if (this.stageData == null)
			{
				return;
			}
			var dispX = this.stageData.DispNumX;
			var dispY = this.stageData.DispNumY;
			if (dispX < 8)
			{
				dispX = 8;
			}
			if (dispY < 7)
			{
				dispY = 7;
			}
			var camZoom_x = (float)dispX / 50.0f;
			var camZoom_y = (float)dispY / 28.0f;
			var camZoom = camZoom_x > camZoom_y ? camZoom_x : camZoom_y;
			var camPos = new Vector3(dispX * 0.5f, 28.0f * camZoom, -160.0f * camZoom);
			cam.transform.position = camPos;
			cam.orthographic = false;
			cam.farClipPlane = 2000.0f;
		}

		/// <summary>
		/// PublishLast with Connect starts the camera move at once and replays the final value to
		/// any later subscriber.
		/// </summary>
		public IObservable<bool> InitCameraAsync()
		{
			var response =
				Observable.FromCoroutine<bool>(observer => InitCameraObservable(observer))
				.PublishLast();
			response.Connect();
			return response;
		}

        /// <summary>
        /// Uses the same framing as InitCamera, but waits one frame and then moves the stage camera
        /// from its current position with a Slerp over 2 seconds before emitting true and
        /// completing.
        /// </summary>
        public IEnumerator InitCameraObservable(System.IObserver<bool> observer)
        {
			if (this.stageData == null)
			{
				yield break;
			}
			var dispX = this.stageData.DispNumX;
			var dispY = this.stageData.DispNumY;
			if (dispX < 8)
			{
				dispX = 8;
			}
			if (dispY < 7)
			{
				dispY = 7;
			}
			var camZoom_x = (float)dispX / 50.0f;
			var camZoom_y = (float)dispY / 28.0f;
			var camZoom = camZoom_x > camZoom_y ? camZoom_x : camZoom_y;

			var camPos = new Vector3(dispX * 0.5f, 28.0f * camZoom, -160.0f * camZoom);
			this.stageCamera.orthographic = false;
			this.stageCamera.farClipPlane = 2000.0f;

			yield return null;
			var startPos = this.stageCamera.transform.position;
			var time = 2.0f;
			var timer = 0.0f;
			while (timer < time)
			{
				timer += Time.deltaTime;
				this.stageCamera.transform.position = Vector3.Slerp(startPos, camPos, timer / time);
				yield return null;
			}
			this.stageCamera.transform.position = camPos;
			observer.OnNext(true);
			observer.OnCompleted();
		}

		/// <summary>
		/// Builds the asset path from the id padded to four digits, so id 5 gives
		/// "StageData/EditStageData0005.asset". The asset is loaded only when SD card stage data is
		/// off or random input is on.
		/// </summary>
		public void LoadStageData(ref StageData data,int id)
		{
			if (!data)
			{
				data = ScriptableObject.CreateInstance<StageData>();
			}
			if (!GlobalData.Instance.useSDCardStageData || InputManager.Instance.isRandomInput == true)
			{
				string path = "StageData/EditStageData" + id.ToString("0000") + ".asset";
				data = ResourceManager.Instance.FindAsset<StageData>("share_data",path);
			}
		}

		/// <summary>
		/// Editor stages come from GlobalData, replacing whatever the reference held.
		/// </summary>
		public void LoadEditStageData(ref StageData data)
		{
			data = GlobalData.Instance.GetEditStage();
		}
	}
}
