/*
 * Drives a boss character on a 2D physics stage as a small state machine, ticked every frame
 * through a UniRx update subscription. SetActStart moves it from IDLE into ACT_WAIT. Once its
 * appear motion and a short timer finish and the players are ready, it enters ACT, where
 * subclasses use the movement, turning, shot-cooldown and contact helpers. Hits lower hp behind a
 * brief invincibility window; at 0 hp a bubble shot captures the boss, Released returns it to the
 * fight with full hp and more anger, and Breaked starts a blow-out that bounces it off the stage
 * edges before it is marked dead. A rented ModelController, set up by CreateModel and handed back
 * by ReturnModel, receives the motion triggers and states, so it has to exist before the boss
 * acts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace LORNEREX
{
    /// <summary>
    /// Subclasses can override Init, SetMotionParam, SetTurn, DeadAct and ModelCtrlListener, and
    /// they drive behaviour through the protected helpers. The state field is private, so they
    /// change it only through SetState.
    /// </summary>
    public class BossObject : MonoBehaviour, IHitAttack, IHitAttackPlayer, IReleasedBubble, IPausableObject
    {
        [SerializeField]
        protected Rigidbody2D rb = null;

        [SerializeField]
        private BOSS_KIND bossKind = BOSS_KIND.BOSS_001;
        public BOSS_KIND GetBossKind() { return bossKind; }

        [SerializeField]
        private bool isHard = false;
        public bool IsBossHard() { return isHard; }

        [SerializeField]
        protected float bubbleScale = 7f;  // 捕まえた時のバブルサイズ

        [SerializeField]
        private int MAX_HP_BASE = 30;          // MAX_HP基準
        private int maxHp;
        protected int GetMaxHP() { return maxHp; }
        protected void InitMaxHP() { maxHp = MAX_HP_BASE; }
        protected void SetMaxHP(int max) { maxHp = max; }
        private int hp;
        /// <summary>
        /// Set by each accepted hit in SubHP, so further hits within 0.2 s deal no damage and play
        /// no hit effect.
        /// </summary>
        private const float invincibleTime = 0.2f;	// 無敵時間
        private float invincibleTimer = 0f;
        /// <summary>
        /// Last HP rate sent to the model. SetMotionParam resends only when the rate differs, and
        /// ResetHP sets it to 0 so that a full-HP boss resends on its next ACT frame.
        /// </summary>
        protected float motionHpRate = 0f;

        // 怒り状態
        private uint angryLv = 0;

        /// <summary>
        /// angryLv stays within 0..2. AddAngryLv stops at this cap, and SubAngryLv never goes below
        /// 1.
        /// </summary>
        private const uint AngryLvMax = 2;

        // オーラ状態
        private int auraLv = 0;


        [SerializeField]
        protected ContactFilter2D filter2d = default;       // 衝突判定のフィルター

        /// <summary>
        /// These collider objects are off from Init until ACT_WAIT. They are switched off on
        /// capture and during the blow-out, and back on after release.
        /// </summary>
        [SerializeField]
        protected GameObject coll2dObj = null;

        [SerializeField]
        protected GameObject hitCollObj = null;

        [SerializeField]
        protected CharaParam param = default;

        /// <summary>
        /// Counted down in ACT_WAIT; Init sets it to 0.5 s.
        /// </summary>
        protected float waitTimer = 0f;


        // バブル捕獲状態
        protected BubbleBase CapturedBubble = null;

        // ダメージアニメーションを再生するかどうか
        protected bool isHitMot = true;

        // 疲れている状態
        protected bool isTired = false;

        // フラフラ状態
        protected bool isDizzy = false;

        // 弾撃つ間隔
        private float shotInterval = 1.0f;
        /// <summary>
        /// shotInterval is private and only set at its declaration, so SetShotWait blocks shots for
        /// one second.
        /// </summary>
        public float GetShotWait() { return shotInterval; }
        private float shotTimer = 0f;
        // ショットモーション中
        protected bool isShotMot = false;

        // 召喚モーション中
        protected bool isSummon = false;

        // 召喚情報
        public class SummonInfo
        {
            /// <summary>
            /// Data holder for an enemy to spawn: its kind, spawn position and starting facing.
            /// </summary>
            public ENEMY_KIND kind;
            public Vector3 pos;
            public bool isLeft;

            public SummonInfo(ENEMY_KIND _kind, Vector3 _pos, bool _isLeft)
            {
                kind = _kind;
                pos = _pos;
                isLeft = _isLeft;
            }
        }

        [SerializeField]
        private float turnWait = 0.5f;
        /// <summary>
        /// Counts down from turnWait after each turn. While it is above zero, SetTurn starts no new
        /// turn motion and SetHitMot plays no damage motion.
        /// </summary>
        private float turnTimer = 0f;

        // 地面に立っているかどうか
        protected bool isGround;
        // 天井にいるかどうか
        protected bool isCeil;
        // ジャンプ中かどうか
        protected bool isVJump;
        protected bool isLJump;
        protected bool isRJump;
        // バブル捕獲状態かどうか
        protected bool isCapturedBubble;

        /// <summary>
        /// Facing flag. SetLeft also rotates the transform, while SetTurn only changes this flag
        /// and the model's face state.
        /// </summary>
        protected bool isLeft;

        // 死亡時方向
        protected Vector2 deadDir = Vector2.zero;


        // 死亡時に出現する果物の種類(仮)
        private FOOD_KIND foodKind = FOOD_KIND.BANANA;
        /// <summary>
        /// One drop in the challenge reward layout: kind, size and the world position passed
        /// straight to FoodManager.
        /// </summary>
        private struct foodStatus
        {
            public FOOD_KIND kind;
            public FOOD_SIZE size;
            public Vector2 pos;

            public foodStatus(FOOD_KIND _kind, FOOD_SIZE _size, Vector2 _pos)
            {
                kind = _kind;
                size = _size;
                pos = _pos;
            }
        }

        /// <summary>
        /// 27 diamonds: one BOSS size at (25, 8), eight LARGE in rows y 20 and 15, and eighteen
        /// SMALL in rows y 12, 9 and 6. Each x pairs with its mirror about x 25, such as 5 with 45
        /// and 8 with 42.
        /// </summary>
        private readonly List<foodStatus> challengeBossFoodList = new List<foodStatus>
        {
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.BOSS,		new Vector2( 25,  8)),
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.LARGE,	new Vector2(  5, 20)),
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.LARGE,	new Vector2( 45, 20)),
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.LARGE,	new Vector2( 11, 20)),
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.LARGE,	new Vector2( 39, 20)),
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.LARGE,	new Vector2(  5, 15)),
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.LARGE,	new Vector2( 45, 15)),
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.LARGE,	new Vector2( 11, 15)),
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.LARGE,	new Vector2( 39, 15)),
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.SMALL,	new Vector2(  5, 12)),
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.SMALL,	new Vector2( 45, 12)),
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.SMALL,	new Vector2(  8, 12)),
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.SMALL,	new Vector2( 42, 12)),
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.SMALL,	new Vector2( 11, 12)),
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.SMALL,	new Vector2( 39, 12)),
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.SMALL,	new Vector2(  5,  9)),
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.SMALL,	new Vector2( 45,  9)),
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.SMALL,	new Vector2(  8,  9)),
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.SMALL,	new Vector2( 42,  9)),
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.SMALL,	new Vector2( 11,  9)),
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.SMALL,	new Vector2( 39,  9)),
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.SMALL,	new Vector2(  5,  6)),
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.SMALL,	new Vector2( 45,  6)),
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.SMALL,	new Vector2(  8,  6)),
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.SMALL,	new Vector2( 42,  6)),
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.SMALL,	new Vector2( 11,  6)),
            new foodStatus(FOOD_KIND.DIAMOND,	FOOD_SIZE.SMALL,	new Vector2( 39,  6)),
        };

        /// <summary>
        /// Base kind for the normal boss drop, which GetBossFoodKind shifts up or down according to
        /// clear rank.
        /// </summary>
        [SerializeField]
        private FOOD_KIND bossFoodKind = FOOD_KIND.PINEAPPLE;  // ボスを倒して出現する果物


        [SerializeField]
        protected Transform modelParent = null;
        /// <summary>
        /// Null until CreateModel rents it. The motion calls below expect it, so CreateModel needs
        /// to run before Init, SetActStart, SetTurn or any hit.
        /// </summary>
        protected ModelController modelCtrl = null;


        /// <summary>
        /// Limits used by MoveDir through IsPosOutOfMove. They start at 0 here, so code using
        /// MoveDir needs to set them first.
        /// </summary>
        protected float moveRangeLeft = 0f;
        protected float moveRangeRight = 0f;
        protected float moveRangeBottom = 0f;
        protected float moveRangeTop = 0f;

        /// <summary>
        /// Handle of the loop sound played while MovePosZ moves. Keeping it lets the sound start
        /// once instead of every frame, and lets MovePosZ stop it when the move ends.
        /// </summary>
        protected CriAtomExPlayback moveZSE = new CriAtomExPlayback();


        /// <summary>
        /// UpdateProc handles ACT_WAIT, ACT, CAPTURE, RELEASE, RELEASE_WAIT, DEAD_ACT and DEAD.
        /// IDLE waits for SetActStart, and the remaining states have no case there.
        /// </summary>
        public enum STATE
        {
            IDLE = 0,
            ACT_WAIT,      // 行動前の待ち時間
            ACT,           // 行動
            CAPTURE,       // 捕まった状態
            CAPTURE_WAIT,
            RELEASE,       // 解放された状態
            RELEASE_WAIT,
            DEAD_ACT,      // 死亡行動
            DEAD,          // 死亡
            REVIVAL,       // 復活
            REVIVAL_WAIT,  // 復活転換モーション
            NUM
        }
        private STATE state = STATE.IDLE;
        /// <summary>
        /// Set once the motion wait in ACT_WAIT has ended, even before ACT begins; Init clears it.
        /// </summary>
        private bool isReady = false;

        /// <summary>
        /// Enumerators that OnDisable stops and OnEnable restarts. Handing the same IEnumerator
        /// back to StartCoroutine continues it from its last yield rather than from the beginning.
        /// </summary>
        protected List<IEnumerator> actCoroutineList = new List<IEnumerator>();

        private bool isDead = false;

        protected bool isPause = false;

        protected Vector3 deadPos = Vector3.zero;
        /// <summary>
        /// Speed of the blow-out in DEAD_ACT. DeadAct may lower it when the final bounce is
        /// reached.
        /// </summary>
        public float deadActSpeed = 90f;
        public int deadBoundsCnt = 0;
        /// <summary>
        /// Number of bounces that must already be counted before a floor bounce ends the blow-out.
        /// </summary>
        public const int deadBoundsNum = 5;

        /// <summary>
        /// Horizontal dead zone for TargetIsLeft. Within 0.5 units of the target the current facing
        /// is kept, so the boss does not flip back and forth when almost level with it.
        /// </summary>
        private const float equalTargetDiff = 0.5f;

        /// <summary>
        /// Single-slot buffers: callers only need to know whether the cast hit anything.
        /// </summary>
        private RaycastHit2D[] hitCeilResults = new RaycastHit2D[1];
        private RaycastHit2D[] hitWallResults = new RaycastHit2D[1];

        /// <summary>
        /// Used by GetTargetScale: the model scale is 1 - z/8, clamped to 0..4.
        /// </summary>
        protected const float maxZ = 8f;
        protected const float scaleMaxZ = 4f;



        #region 体力別成長

        // HP更新
        private void SubInvicibleTimer()
        {
            // Counts the invincibility window down each frame, then clamps it so SubHP sees
            // exactly 0.
            if (invincibleTimer > 0f) invincibleTimer -= Time.deltaTime;
            else invincibleTimer = 0f;
        }
        /// <summary>
        /// Returns false during invincibility. BOM and THUNDER take 3 and other kinds take 1, but
        /// the floor differs: hp 2 hit by BOM gives -1, which is raised to 1. So those kinds cannot
        /// bring hp to 0, and only a 1-damage hit can, as in hp 1 → 0. A true result starts a new
        /// 0.2 s window.
        /// </summary>
        private bool SubHP(DEATH_KIND kind)
        {
            if (invincibleTimer > 0f) return false;

            hp -= (kind == DEATH_KIND.BOM || kind == DEATH_KIND.THUNDER) ? 3 : 1;
            if (hp <= 0) hp = (kind == DEATH_KIND.BOM || kind == DEATH_KIND.THUNDER) ? 1 : 0;
            invincibleTimer = invincibleTime;
            return true;
        }

        /// <summary>
        /// Called by Init and on every Released; it also clears motionHpRate so the model gets the
        /// new rate.
        /// </summary>
        protected void ResetHP() { hp = GetMaxHP(); motionHpRate = 0f; }

        /// <summary>
        /// Fraction of max HP left; for example, 12 of 30 gives 0.4. Returns 0 when max HP is 0 or
        /// below, which also avoids dividing by zero.
        /// </summary>
        protected float GetHPRate()
        {
            if (GetMaxHP() <= 0 || hp <= 0) return 0f;
            return (float)hp / GetMaxHP();
        }

        // 怒りレベル
        protected uint GetAngryLv() { return angryLv; }
        /// <summary>
        /// Only level 2 speeds up, by 20 percent; levels 0 and 1 give 1.
        /// </summary>
        protected float GetAngrySpeedRate() { return angryLv > 1 ? 1.2f : 1f; }
        /// <summary>
        /// Hard mode starts at level 1, so one release reaches the cap, while normal mode needs
        /// two.
        /// </summary>
        protected void ResetAngryLv() { angryLv = GlobalData.Instance.IsHardMode() ? 1u : 0u; }
        protected void AddAngryLv() { if (angryLv < AngryLvMax) { ++angryLv; } }
        /// <summary>
        /// Level 0 stays at 0, and any higher level stops at 1.
        /// </summary>
        protected void SubAngryLv() { if (angryLv > 1) { --angryLv; } }

        // オーラ
        protected void UpdateAuraEffect()
        {
            // Sends a new aura to the model only when the computed level changes, so the per-frame
            // call costs one comparison.
            if (auraLv != GetAuraLv()) SetAuraEffect(GetAuraLv());
        }
        /// <summary>
        /// Any level outside 1..3, including the 0 from Init and the capture and death states,
        /// disables the aura.
        /// </summary>
        private void SetAuraEffect(int lv)
        {
            auraLv = lv;

            switch (auraLv)
            {
                case 1: modelCtrl.SetMotionState_Aura(ModelController.AURA.LV_1); break;
                case 2: modelCtrl.SetMotionState_Aura(ModelController.AURA.LV_2); break;
                case 3: modelCtrl.SetMotionState_Aura(ModelController.AURA.LV_3); break;
                default: modelCtrl.SetMotionState_Aura(ModelController.AURA.DISABLE); break;
            }
        }
        /// <summary>
        /// The thirds use integer division. With max HP 30, hp 21–30 gives 3, hp 11–20 gives 2, and
        /// 10 or less gives 1. Outside the listed states the result is never 0.
        /// </summary>
        private int GetAuraLv()
        {
            // 捕獲中や死亡行動時はオーラ無し
            if (state == STATE.CAPTURE || state == STATE.CAPTURE_WAIT ||
                state == STATE.DEAD_ACT || state == STATE.DEAD) return 0;

            if (hp > (GetMaxHP() / 3) * 2) return 3;
            if (hp > (GetMaxHP() / 3))     return 2;
                                           return 1;
        }

        #endregion


        protected bool IsEnableShot()
        {
            // Shots need the ACT state, a live boss and no capture. The shot cooldown is checked
            // separately with IsShotWait.
            return !isCapturedBubble && IsAct();
        }

        private void UpdateShotTimer()
        {
            shotTimer -= Time.deltaTime;
            if (shotTimer < 0f) shotTimer = 0f;
        }

        public void SetTurnWait() { turnTimer = turnWait; }
        /// <summary>
        /// A running turn timer and a blocking model motion both count as turning.
        /// </summary>
        public bool IsTurnWait() { return (turnTimer > 0f || IsMotionWait()); }
        /// <summary>
        /// While a blocking motion runs, an expired timer is held at one frame's delta instead of
        /// 0. It therefore stays positive until the next subtraction after the motion ends.
        /// </summary>
        protected void UpdateTurnTimer()
        {
            turnTimer -= Time.deltaTime;
            if (turnTimer < 0f)
            {
                if (IsMotionWait())
                {
                    turnTimer = Time.deltaTime;
                }
                else
                {
                    turnTimer = 0f;
                }
            }
        }

        /// <summary>
        /// Writes into the serialized param. Called every ACT frame with the player manager's rate,
        /// and with 1 during DEAD_ACT.
        /// </summary>
        public void SetSpeedDownRate(float rate) { param.speedDownRate = rate; }
        protected void SetSpeedDownRate()
        {
            SetSpeedDownRate(PlayerManager.Instance.GetSpeedDownRate());
        }


        protected bool IsAct() { return ((state == STATE.ACT) && !IsDead()); }
        /// <summary>
        /// Works only from IDLE, so repeated calls do nothing. It plays the appear motion, whose
        /// blocking wait then holds ACT_WAIT.
        /// </summary>
        public void SetActStart()
        {
            if (state == STATE.IDLE)
            {
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.APPEAR);
                SetState(STATE.ACT_WAIT);
            }
        }
        public bool IsBossReady() { return isReady; }
        protected void SetBossReady() { isReady = true; }

        /// <summary>
        /// Per-frame housekeeping for subclasses: aura, speed rate, invincibility, shot cooldown
        /// and turn timer.
        /// </summary>
        protected void ActUpdateBase()
        {
            UpdateAuraEffect();
            SetSpeedDownRate();
            SubInvicibleTimer(); 
            UpdateShotTimer(); 
            UpdateTurnTimer();
        }


        void OnDisable()
        {
            PauseActCoroutine();
        }

        void OnEnable()
        {
            ResumeActCoroutine();
        }

        /// <summary>
        /// Iterates over a copy, so the list can change while coroutines are being stopped.
        /// </summary>
        void PauseActCoroutine()
        {
            foreach (var iter in actCoroutineList.ToArray())
            {
                StopCoroutine(iter);
            }
        }

        void ResumeActCoroutine()
        {
            foreach (var iter in actCoroutineList.ToArray())
            {
                StartCoroutine(iter);
            }
        }



        protected void SetState(STATE _state) { state = _state; }
        public STATE GetState() { return state; }

        public bool IsDead() { return isDead; }
        public bool IsDeadAct() { return state == STATE.DEAD_ACT; }


        /// <summary>
        /// Init runs first, then UpdateProc is subscribed to every frame. AddTo ties the
        /// subscription to this GameObject, so it is disposed when the object is destroyed.
        /// </summary>
        void Start()
        {
            isPause = false;
            Init();
            this.UpdateAsObservable()
                .Subscribe(_ =>
                {
                    UpdateProc();
                })
                .AddTo(gameObject);
        }

        /// <summary>
        /// Resets to IDLE with full HP, no aura and colliders off. SetAuraEffect(0) calls into
        /// modelCtrl, so the model is expected to exist by then. Init leaves angryLv alone;
        /// CreateModel sets it.
        /// </summary>
        protected virtual void Init()
        {
            SetState(STATE.IDLE);
            SetLeft(false);

            waitTimer = 0.5f;
            shotTimer = 0f;
            CapturedBubble = null;
            isHitMot = true;
            isShotMot = false;

            gameObject.SetActive(true);
            InitMaxHP();
            ResetHP();
            SetAuraEffect(0);
            isReady = false;
            isDead = false;

            if (coll2dObj) { coll2dObj.SetActive(false); }
            if (hitCollObj) { hitCollObj.SetActive(false); }
        }

        /// <summary>
        /// Rents a model only when none is held, so a second call keeps the first model. The model
        /// is parented under modelParent with a zeroed local transform, hooked to
        /// ModelCtrlListener, and given the starting anger level (1 in hard mode, otherwise 0).
        /// </summary>
        public void CreateModel()
        {
            if (ModelManager.Instance && !modelCtrl)
            {
                modelCtrl = ModelManager.Instance.RentBoss(bossKind, GlobalData.Instance && GlobalData.Instance.IsHardMode());
                if (modelCtrl)
                {
                    modelCtrl.transform.SetParent(modelParent);
                    modelCtrl.transform.localEulerAngles = Vector3.zero;
                    modelCtrl.transform.localPosition = Vector3.zero;
                    modelCtrl.transform.localScale = Vector3.one;
                    modelCtrl.AddActionListener(ModelCtrlListener);

                    ResetAngryLv();
                    modelCtrl.SetMotionState_Angry(angryLv);
                }
            }
        }

        /// <summary>
        /// Removes the listener before handing the model back, then clears the field so CreateModel
        /// can rent again. OnDestroy calls this too.
        /// </summary>
        public void ReturnModel()
        {
            if (modelCtrl)
            {
                modelCtrl.RemoveActionListener(ModelCtrlListener);
                modelCtrl.Return();
                modelCtrl = null;
            }
        }

        private void OnDestroy()
        {
            ReturnModel();
        }

        /// <summary>
        /// Receives animation events from the model. Empty here, so subclasses can override it.
        /// </summary>
        protected virtual void ModelCtrlListener(AnimationEvent.ActionInfo info)
        {
        }

        /// <summary>
        /// The this == null test uses Unity's destroyed-object comparison, so a destroyed boss
        /// stops here. A paused boss does nothing in any state.
        /// </summary>
        private void UpdateProc()
        {
            if (this == null) return;
            if (isPause) return;
            switch (GetState())
            {
                // Nothing happens while the appear motion blocks. After that, the colliders go on
                // and isReady is set every frame while the 0.5 s wait counts down. ACT starts only
                // when the timer is spent and PlayerManager reports ready, so the boss can sit
                // here with its colliders active.
                case STATE.ACT_WAIT:
                    {
                        if (IsMotionWait()) break;
                        UpdateAuraEffect();
                        if (waitTimer > 0f)
                        {
                            waitTimer -= Time.deltaTime;
                        }
                        else if (PlayerManager.Instance.IsReady())
                        {
                            isHitMot = true; // 開始直後はダメージのモーションを許可する
                            SetState(STATE.ACT);
                        }

                        if (coll2dObj) { coll2dObj.SetActive(true); }
                        if (hitCollObj) { hitCollObj.SetActive(true); }

                        isReady = true;
                        break;
                    }
                // Runs the same timer steps as ActUpdateBase inline, then refreshes contact flags
                // and motion parameters. While captured, the flags are cleared and the model is
                // left untouched.
                case STATE.ACT:
                    {
                        UpdateAuraEffect();
                        SetSpeedDownRate();
                        if (invincibleTimer > 0f) invincibleTimer -= Time.deltaTime;
                        else invincibleTimer = 0f;
                        shotTimer -= Time.deltaTime;
                        if (shotTimer < 0f) shotTimer = 0f;
                        turnTimer -= Time.deltaTime;
                        if (turnTimer < 0f)
                        {
                            if (IsMotionWait())
                            {
                                turnTimer = Time.deltaTime;
                            }
                            else
                            {
                                turnTimer = 0f;
                            }
                        }

                        if (!isCapturedBubble)
                        {
                            // 接地判定
                            isGround = IsGround();

                            // 天井判定
                            isCeil = IsCeil();

                            // モーションパラメータ設定
                            SetMotionParam();
                        }
                        else
                        {
                            isGround = false;
                            isCeil = false;
                        }
                        break;
                    }
                // Moves on to CAPTURE_WAIT after the wrapped motion ends. CAPTURE_WAIT has no
                // case, so the boss stays put until Released or Breaked is called.
                case STATE.CAPTURE:
                    UpdateAuraEffect();
                    if (IsMotionWait()) break;
                    SetState(STATE.CAPTURE_WAIT);
                    break;

                // Waits for the escape motion, then sends the raised anger level and the angry
                // motion. RELEASE_WAIT returns to ACT once that motion ends.
                case STATE.RELEASE:
                    if (IsMotionWait()) break;
                    modelCtrl.SetMotionState_Angry(angryLv);
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ANGRY);
                    SetState(STATE.RELEASE_WAIT);
                    break;

                case STATE.RELEASE_WAIT:
                    if (IsMotionWait()) break;
                    SetState(STATE.ACT);
                    break;

                // Enemies and enemy shots are cleared every frame, so anything spawned during the
                // blow-out vanishes. When DeadAct reports the end, BGM stops, the death motion
                // plays and DEAD follows.
                case STATE.DEAD_ACT:
                    {
                        // ステージ上の敵を全滅
                        EnemyManager.Instance.KillAllEnemy();

                        // ステージ上の敵玉を消す
                        EnemyShotManager.Instance.DestroyAll();

                        UpdateAuraEffect();
                        SetSpeedDownRate(1f);

                        if (!DeadAct()) break;

                        AudioManager.Instance.StopBGM();
                        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.DEATH);
                        SetState(STATE.DEAD);
                    }
                    break;

                // Dead sets isDead every frame; DEAD is the final state in this class.
                case STATE.DEAD:
                    Dead();
                    break;
            }
        }

        protected bool IsMotionWait()
        {
            // Only a blocking wait counts. A wait on NULL or IDLE must not freeze the boss, or it
            // would stall in ACT_WAIT and RELEASE.
            return modelCtrl && modelCtrl.isActiveAndEnabled && modelCtrl.IsMotionWait() &&
                modelCtrl.GetMotionWaitTrigger() != ModelController.MOTION_TRIGGER.NULL &&
                modelCtrl.GetMotionWaitTrigger() != ModelController.MOTION_TRIGGER.IDLE;
        }

        /// <summary>
        /// This base version reports flying and not grounded whatever isGround holds. It is virtual
        /// so subclasses can report other states.
        /// </summary>
        protected virtual void SetMotionParam()
        {
            modelCtrl.SetMotionState_VelocityX(rb.velocity.x);

            modelCtrl.SetMotionState_VelocityY(rb.velocity.y);

            modelCtrl.SetMotionState_Ground(false);

            modelCtrl.SetMotionState_Flying(true);

            // Sends HP only when it changes. For example, after ResetHP a 30/30 boss gives 1.0
            // against the stored 0, so the rate is sent once.
            float hp = GetHPRate();
            if (motionHpRate != hp)
            {
                motionHpRate = hp;

                modelCtrl.SetMotionState_HP(motionHpRate);
            }
        }


        // ボス撃破時にアイテム生成
        public void CreateBossFood(STAGE_CLEAR_RANK rank)
        {
            // The drop appears 8 units below the stage centre, and its kind depends on rank
            // through GetBossFoodKind.
            Vector3 pos = StageManager.Instance.GetCenterPos() + Vector3.down * 8;
            FoodManager.Instance.BossFoodCreate(GetBossFoodKind(rank), FOOD_SIZE.BOSS, pos);
        }

        public void CreateChallengeBossFood(STAGE_CLEAR_RANK rank)
        {
            // The BOSS-size entry goes through BossFoodCreate and the rest through FoodCreate.
            // Positions are used as given, not offset from the stage centre.
            foreach (var iter in challengeBossFoodList)
            {
                //ダイヤモンドの中身をボスかそれ以下でわける.
                if (iter.size == FOOD_SIZE.BOSS)
                {
                    //ボスサイズの果物
                    FoodManager.Instance.BossFoodCreate(iter.kind, iter.size, iter.pos);
                }
                else
                {
                    //ボスサイズでない通常サイズの果物
                    FoodManager.Instance.FoodCreate(iter.kind, iter.size, iter.pos, true);
                }
            }
        }

        //フード変更
        protected FOOD_KIND GetBossFoodKind(STAGE_CLEAR_RANK rank)
        {
            switch (rank)
            {
                case STAGE_CLEAR_RANK.S:
                    // Rank S gives the next food kind up, rank B the next one down, and other
                    // ranks the set kind. Both are clamped between BANANA and DIAMOND, so this
                    // depends on the enum order of FOOD_KIND.
                    if (bossFoodKind >= FOOD_KIND.DIAMOND) return bossFoodKind;
                    return (bossFoodKind + 1);

                case STAGE_CLEAR_RANK.B:
                    if (bossFoodKind <= FOOD_KIND.BANANA) return bossFoodKind;
                    return (bossFoodKind - 1);

                default:
                    return bossFoodKind;
            }
        }

        // 死亡行動開始
        protected void SetDead(Vector2 dir)
        {
            // The dir argument is replaced by a diagonal set by facing: a boss facing left is sent
            // up and right, one facing right up and left.
            if (isLeft)
            {
                dir = new Vector2(1.0f, 1.0f);
            }
            else
            {
                dir = new Vector2(-1.0f, 1.0f);
            }

            // Once the blow-out has begun, further calls return here and change nothing.
            if (GetState() == STATE.DEAD_ACT || GetState() == STATE.DEAD) return;

            // バブル全消し
            BubbleManager.Instance.BreakAllBubble(true, true);

            // 敵全滅
            EnemyManager.Instance.KillAllEnemy();

            // ステージ上の敵玉を消す
            EnemyShotManager.Instance.DestroyAll();

            // The bounce count restarts, and deadPos records the start point that the final bounce
            // steers back toward.
            deadBoundsCnt = 0;
            SetState(STATE.DEAD_ACT);
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_START);
            AudioManager.Instance.PlaySE("SE39", transform.position.x);

            this.deadDir = dir;
            this.deadPos = transform.position;
        }

        // 死亡行動開始
        protected void SetDead()
        {
            // Passes the same diagonal that SetDead(Vector2) picks from isLeft.
            if (isLeft)
            {
                SetDead(new Vector2(1.0f, 1.00f));
            }
            else
            {
                SetDead(new Vector2(-1.0f, 1.0f));
            }
        }

        // 死亡行動中
        protected virtual bool DeadAct()
        {
            // Called every frame in DEAD_ACT; returning true ends the blow-out. Passing a stage
            // side or the top flips that axis of deadDir, clamps the position, and plays a bound
            // motion, an effect and a sound. An x and a y bounce in the same frame count as one.
            if (coll2dObj) { coll2dObj.SetActive(false); }
            if (hitCollObj) { hitCollObj.SetActive(false); }

            bool isBounds = false;
            bool isFrontBounds = false;
            if (deadDir.x < 0 && transform.position.x < StageManager.Instance.stageMinX)
            {
                isBounds = true;
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);
                transform.position = new Vector3(StageManager.Instance.stageMinX, transform.position.y, transform.position.z);
                deadDir.x = 1;
                Vector3 pos = transform.position + Vector3.left * 2.5f;
                EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, pos, Vector3.zero, Vector3.one, false);
                AudioManager.Instance.PlaySE("SE231", transform.position.x);
            }
            else if (deadDir.x > 0 && transform.position.x > StageManager.Instance.stageMaxX)
            {
                isBounds = true;
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);
                transform.position = new Vector3(StageManager.Instance.stageMaxX, transform.position.y, transform.position.z);
                deadDir.x = -1;
                Vector3 pos = transform.position + Vector3.right * 2.5f;
                EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, pos, Vector3.zero, Vector3.one, false);
                AudioManager.Instance.PlaySE("SE231", transform.position.x);
            }

            // Below stageMinY + 1 the body is lifted to stageMinY + 3 and sent upward. Once
            // deadBoundsNum bounces were counted before this one, deadDir is aimed back at deadPos
            // and deadActSpeed is capped at distance / deltaTime, so one frame's move would not
            // pass it. For example, a distance of 1 at deltaTime 0.02 caps 90 to 50. The body then
            // stops and true is returned.
            if (deadDir.y < 0 && transform.position.y < StageManager.Instance.stageMinY + 1f)
            {
                isFrontBounds = true;
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);
                transform.position = new Vector3(transform.position.x, StageManager.Instance.stageMinY + 3, transform.position.z);
                deadDir.y = 1;
                Vector3 pos = transform.position;
                EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, pos, Vector3.zero, Vector3.one, false);
                AudioManager.Instance.PlaySE("SE231", transform.position.x);

                if (deadBoundsCnt >= deadBoundsNum)
                {
                    deadDir = deadPos - transform.position;
                    float sqrMag = Vector3.Distance(deadPos, transform.position);
                    deadActSpeed = (deadActSpeed > sqrMag / Time.deltaTime) ? sqrMag / Time.deltaTime : deadActSpeed;

                    rb.velocity = Vector2.zero;
                    transform.position = new Vector3(transform.position.x, StageManager.Instance.stageMinY + 3, transform.position.z);
                    return true;
                }
            }
            else if (deadDir.y > 0 && transform.position.y > StageManager.Instance.stageMaxY - 1f)
            {
                isFrontBounds = true;
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);
                transform.position = new Vector3(transform.position.x, StageManager.Instance.stageMaxY - 1, transform.position.z);
                deadDir.y = -1;
                Vector3 pos = transform.position + Vector3.up * 5f;
                EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, pos, Vector3.zero, Vector3.one, false);
                AudioManager.Instance.PlaySE("SE231", transform.position.x);
            }
            if (isBounds || isFrontBounds)
            {
                deadBoundsCnt++;
            }

            // Velocity is rebuilt each frame from the current direction, so a flipped axis takes
            // effect at once. Normalizing keeps the speed at deadActSpeed on diagonals.
            if (rb) rb.velocity = deadDir.normalized * deadActSpeed;
            return false;
        }

        // 完全に死亡
        protected void Dead()
        {
            isDead = true;
        }


        // 弾発射後のクールタイム開始
        protected void SetShotWait() { shotTimer = GetShotWait(); }
        // 弾発射クールタイム中
        protected bool IsShotWait() { return (shotTimer > 0f); }

        /// <summary>
        /// True when the boss is right of the target, so the target lies to its left. For example,
        /// with the boss at x 10, a target at 3 gives true, and a target at 9.7 keeps the current
        /// facing.
        /// </summary>
        protected bool TargetIsLeft(Vector3 target) // targetから見て出現したい側が左かどうか
        {
            if (Mathf.Abs(transform.position.x - target.x) <= equalTargetDiff) { return isLeft; }
            return (transform.position.x > target.x); // x座標が低い（小さい）方が左
        }

        // targetから見て左方向判定
        protected bool SetTurn(Vector3 target, bool isHalf = false)
        {
            // Returns whether the facing actually flipped.
            bool temp = isLeft;

            SetTurn(TargetIsLeft(target), isHalf);
            return (temp != isLeft);
        }

        // 左方向設定
        protected virtual void SetTurn(bool _isLeft, bool isHalf = false)
        {
            // isLeft changes whenever the side differs, but the turn motion and turn timer start
            // only when no turn is in progress. The face state is sent on every call, as
            // half-facing HLEFT or HRIGHT when isHalf is set.
            if (_isLeft != isLeft)
            {
                if (false == IsTurnWait()) // ターン中は反対向きかせない
                {
                    SetTurnWait();
                    if (_isLeft)
                    {
                        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.TURN_L);
                    }
                    else
                    {
                        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.TURN_R);
                    }
                }
                isLeft = _isLeft;
            }

            // 向き更新
            if (isHalf)
            {
                if (_isLeft)
                {
                    modelCtrl.SetMotionState_Face(ModelController.FACE.HLEFT);
                }
                else
                {
                    modelCtrl.SetMotionState_Face(ModelController.FACE.HRIGHT);
                }
            }
            else
            {
                if (_isLeft)
                {
                    modelCtrl.SetMotionState_Face(ModelController.FACE.LEFT);
                }
                else
                {
                    modelCtrl.SetMotionState_Face(ModelController.FACE.RIGHT);
                }
            }
        }

        // 地面に立っているかどうか
        protected bool IsGround()
        {
            // Needs a touching contact on layer 30 whose normal lies between 60 and 120 degrees,
            // roughly straight up. Rising faster than 0.1 while jumping does not count, so a jump
            // is not read as a landing in its first frames.
            if (rb)
            {
                filter2d.layerMask = (1 << 30);
                filter2d.useLayerMask = true;
                filter2d.useNormalAngle = true;
                filter2d.minNormalAngle = 60f;
                filter2d.maxNormalAngle = 120f;

                return (!(rb.velocity.y > 0.1f && IsJump()) && rb.IsTouching(filter2d));
            }
            return false;
        }

        protected bool IsGroundFront()
        {
            if (rb)
            {
                filter2d.layerMask = (1 << 30);
                filter2d.useLayerMask = true;
                filter2d.useNormalAngle = true;
                filter2d.minNormalAngle = 60f;
                filter2d.maxNormalAngle = 120f;

                // 進行方向の前を見る
                Vector3 pos = transform.position + (isLeft ? Vector3.left * 1.5f : Vector3.right * 1.5f);
                // Probes 0.1 down from a point 1.5 units ahead in the facing direction. It needs a
                // layer 30 hit and no layer 29 hit at that spot.
                RaycastHit2D ground = Physics2D.Raycast(pos, Vector2.down, 0.1f, 1 << 30);
                RaycastHit2D hole = Physics2D.Raycast(pos, Vector2.down, 0.1f, 1 << 29);

                return (!(rb.velocity.y > 0.1f && IsJump()) && ground && !hole);
            }
            return false;
        }

        // 天井にいるかどうか
        protected bool IsCeil()
        {
            if (rb)
            {
                // Casts the body 0.1 up against layer 31, keeping only normals between 240 and 300
                // degrees, that is, surfaces that face down.
                filter2d.layerMask = (1 << 31);
                filter2d.useLayerMask = true;
                filter2d.useNormalAngle = true;
                filter2d.SetNormalAngle(240f, 300f);
                return (rb.Cast(Vector2.up, filter2d, hitCeilResults, 0.1f) > 0);
            }
            return false;
        }

        // 壁にぶつかっているかどうか
        protected bool IsWall()
        {
            // Checks only the side the boss is facing.
            return (isLeft && IsWallLeft()) || (!isLeft && IsWallRight());
        }

        // 壁にぶつかっているかどうか(右)
        private bool IsWallRight()
        {
            if (rb)
            {
                // Normal-angle filtering is off, so any layer 30 hit within 0.1 to that side
                // counts.
                filter2d.layerMask = (1 << 30);
                filter2d.useLayerMask = true;
                filter2d.useNormalAngle = false;
                int result = rb.Cast(Vector2.right, filter2d, hitWallResults, 0.1f);
                if (result > 0)
                {
                    return true;
                }
                return (result > 0);
            }
            return false;
        }

        // 壁にぶつかっているかどうか(左)
        private bool IsWallLeft()
        {
            if (rb)
            {
                filter2d.layerMask = (1 << 30);
                filter2d.useLayerMask = true;
                filter2d.useNormalAngle = false;
                int result = rb.Cast(Vector2.left, filter2d, hitWallResults, 0.1f);
                if (result > 0)
                {
                    return true;
                }
                return (result > 0);
            }
            return false;
        }

        // ジャンプ中かどうか
        protected bool IsJump()
        {
            return (isVJump || isLJump || isRJump);
        }

        /// <summary>
        /// Falling means neither jumping nor grounded; isGround is refreshed only in ACT while not
        /// captured.
        /// </summary>
        protected bool IsFall()
        {
            return (!IsJump() && !isGround);
        }


        // 画像の左右反転
        protected void SetLeft(bool tf)
        {
            // Rotates the whole transform 180 degrees around y when facing left, unlike SetTurn,
            // which leaves the transform alone.
            isLeft = tf;
            transform.localRotation = Quaternion.Euler(0, (tf) ? 180 : 0, 0);
        }

        //プレイヤーと同じ方向へ
        protected void TurnNearPlayer()
        {
            // Faces toward the nearest player by x. With no player nothing changes, and an equal x
            // faces right.
            var player = PlayerManager.Instance.GetNearPlayer(transform.position);
            if (player)
            {
                SetLeft((player.transform.position.x < transform.position.x));
            }
        }

        // 指定した軸周りのオイラー角の回転量を取得
        // 引数のquaternionはワールド空間を基準
        public float GetTwistAroundAxis(Quaternion ra, Quaternion rb, Vector3 axis)
        {
            // Removes the swing that carries the axis from ra's orientation to rb's, which leaves
            // only the twist about that axis. A zero axis falls back to forward. The sign depends
            // on whether the twist axis points along rb's axis, and the result lands in [0, 360),
            // so a twist of -30 degrees returns 330.
            if (axis == Vector3.zero) axis = Vector3.forward;
            axis.Normalize();

            // ra.rb.angleのねじれまで取ってきちゃうので
            // 外軸で回転方向見つけて勝手にねじって取る
            Vector3 ya = ra * axis;
            Vector3 yb = rb * axis;

            Quaternion dr = rb * Quaternion.Inverse(ra);
            Quaternion toRot = Quaternion.FromToRotation(ya, yb);
            Quaternion twist = dr * Quaternion.Inverse(toRot);
            twist.ToAngleAxis(out float angle, out Vector3 rel);
            float ret = Mathf.Sign(Vector3.Dot(yb, rel)) * angle % 360;
            if (ret < 0) ret += 360;
            return ret;
        }

        // targetPosへ移動
        protected bool MoveTarget(Vector3 targetPos, float speed)
        {
            // If the target lies within one frame's travel (speed × deltaTime), the body snaps
            // there, stops and returns true; otherwise its velocity points at the target. With
            // speed 10 and deltaTime 0.02 the snap radius is 0.2. Squared lengths avoid a square
            // root.
            Vector3 distance = targetPos - transform.position;
            if (distance.sqrMagnitude <= speed * Time.deltaTime * speed * Time.deltaTime)
            {
                // めっちゃ近いときは速度とかめんどくさいので目的地にテレポする
                if (rb) { rb.velocity = Vector2.zero; }
                transform.position = targetPos;
                return true;
            }
            if (rb) { rb.velocity = distance.normalized * speed; }
            return false;
        }

        /// <summary>
        /// Same snap rule, but it moves a caller-held position directly instead of the body, with
        /// no physics involved.
        /// </summary>
        protected bool MoveTarget(ref Vector3 pos, Vector3 targetPos, float speed)
        {
            Vector3 distance = targetPos - pos;
            if (distance.sqrMagnitude <= speed * Time.deltaTime * speed * Time.deltaTime)
            {
                // めっちゃ近いときは速度とかめんどくさいので目的地にテレポする
                pos = targetPos;
                return true;
            }
            
            pos += distance.normalized * speed * Time.deltaTime;
            return false;
        }

        // dir方向へ移動
        protected bool MoveDir(Vector3 dir, float speed)
        {
            // dir × speed is used only for its sign on each axis. If that heads past a moveRange
            // edge, the body stops and true is returned. Otherwise the velocity is the normalized
            // dir times speed, so the length of dir does not change the speed.
            if (IsPosOutOfMove(dir * speed))
            {
                if (rb) { rb.velocity = Vector2.zero; }
                return true;
            }
            if (rb) { rb.velocity = dir.normalized * speed; }
            return false;
        }

        // Z座標を指定に移動（大きい画像はスケール大きくする）
        protected bool MovePosZ(float startZ, float targetZ, float sec = 2f, float scaleRate = 1.0f)
        {
            // Moves modelParent's local z toward targetZ at |targetZ − startZ| / sec units per
            // second and scales it by GetTargetScale × scaleRate. For example, start 0, target 4
            // and sec 2 give 2 units per second. The current z comes from modelParent, so startZ
            // only sets the speed and direction.
            float amt = Mathf.Abs(targetZ - startZ) / sec * Time.deltaTime;
            // Snaps and stops the move sound when within one frame's step, or at once when startZ
            // equals targetZ.
            if (amt <= Mathf.Epsilon || Mathf.Abs(targetZ - modelParent.localPosition.z) <= amt)
            {
                AudioManager.Instance.StopSE(moveZSE);
                modelParent.localPosition = new Vector3(modelParent.localPosition.x, modelParent.localPosition.y, targetZ);
                modelParent.localScale = Vector3.one * GetTargetScale(targetZ) * scaleRate;
                return true;
            }

            if (moveZSE.status != CriAtomExPlayback.Status.Playing)
            {
                moveZSE = AudioManager.Instance.PlaySE("SE240", transform.position.x);
            }

            float posZ = modelParent.localPosition.z;
            if (targetZ >= startZ)
            {
                posZ += amt;
                if (posZ > targetZ) posZ = targetZ;
            }
            else
            {
                posZ -= amt;
                if (posZ < targetZ) posZ = targetZ;
            }
            modelParent.localPosition = new Vector3(modelParent.localPosition.x, modelParent.localPosition.y, posZ);
            modelParent.localScale = Vector3.one * GetTargetScale(posZ) * scaleRate;
            return false;
        }

        /// <summary>
        /// z 0 gives 1, z 4 gives 0.5 and z -8 gives 2. z 8 or more gives 0, and z -24 or less is
        /// held at 4.
        /// </summary>
        protected float GetTargetScale(float posZ)
        {
            float rate = 1f - posZ / maxZ;
            if (rate < 0f) rate = 0f;
            if (rate > scaleMaxZ) rate = scaleMaxZ;
            return rate;
        }

        /// <summary>
        /// True if motion on any axis would push past its limit. A zero component never counts, and
        /// motion back toward the inside of the range is allowed.
        /// </summary>
        protected bool IsPosOutOfMove(Vector3 speed)
        {
            if (IsPosOutOfMoveLeft(speed) || IsPosOutOfMoveRight(speed) || IsPosOutOfMoveTop(speed) || IsPosOutOfMoveBottom(speed))
            {
                return true;
            }
            return false;
        }

        protected bool IsPosOutOfMoveLeft(Vector3 speed)
        {
            return (speed.x < 0f && transform.position.x <= moveRangeLeft);
        }

        protected bool IsPosOutOfMoveRight(Vector3 speed)
        {
            return (speed.x > 0f && transform.position.x >= moveRangeRight);
        }

        protected bool IsPosOutOfMoveTop(Vector3 speed)
        {
            return (speed.y > 0f && transform.position.y >= moveRangeTop);
        }

        protected bool IsPosOutOfMoveBottom(Vector3 speed)
        {
            return (speed.y < 0f && transform.position.y <= moveRangeBottom);
        }


        /// <summary>
        /// Bodies carrying IHitAttackEnemy take a NORMAL hit, along with the direction from the
        /// boss to them. Colliders without an attached Rigidbody2D are ignored.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D col)
        {
            if (col.attachedRigidbody == null) return;
            IHitAttackEnemy hit = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
            if (hit != null)
            {
                hit.HitEnemyAttack(col.attachedRigidbody.transform.position - transform.position, DEATH_KIND.NORMAL);
            }
        }

        /// <summary>
        /// Repeats the hit on every physics step of the overlap, so contact keeps hurting, not only
        /// on entry.
        /// </summary>
        private void OnTriggerStay2D(Collider2D col)
        {
            if (col.attachedRigidbody == null) return;
            IHitAttackEnemy hit = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
            if (hit != null)
            {
                hit.HitEnemyAttack(col.attachedRigidbody.transform.position - transform.position, DEATH_KIND.NORMAL);
            }
        }

        // バブルショットに当たった時処理
        public void HitBubbleShot(BubbleBase bubble, Vector3 point)
        {
            // Ignored while captured or during and after the blow-out.
            if (isCapturedBubble || IsDead() || IsDeadAct()) return;
            if (SubHP(DEATH_KIND.NORMAL))
            {
                EffectManager.Instance.Play(EffectManager.EFFECT_ID._010_HIT, EffectManager.PLAY_ID.PLAY_ID_1, point + Vector3.back * 5, Vector3.zero, Vector3.one, false);
                AudioManager.Instance.PlaySE("SE31", transform.position.x);
                SetHitMot(DEATH_KIND.NORMAL);
            }
            // With hp left the bubble just bursts. At 0 hp the bubble captures the boss instead,
            // even if invincibility refused this hit. Because BOM and THUNDER stop at 1 hp,
            // capture needs a bubble shot to take the last point.
            if (hp > 0)
            {
                bubble.BreakBubble(Vector3.zero);
            }
            else
            {
                ICapturedBubble captured = bubble.GetComponent<ICapturedBubble>();
                if (bubble && (captured != null))
                {
                    if (rb)
                    {
                        // Physics is switched off and the boss is parented at the origin of the
                        // bubble's captured transform, so it travels with the bubble.
                        rb.simulated = false;
                        rb.velocity = Vector2.zero;
                    }
                    CapturedBubble = bubble;
                    CapturedBubble.transform.position = transform.position + Vector3.up * 3f;
                    CapturedBubble.SetBaseScale(bubbleScale);
                    isCapturedBubble = true;
                    coll2dObj.SetActive(false);
                    hitCollObj.SetActive(false);

                    transform.parent = CapturedBubble.GetCapturedTransform();
                    transform.localPosition = Vector3.zero;
                    rb.velocity = Vector2.zero;

                    // The capture direction comes from which side of the boss the shot landed on.
                    DIR dir = ((point.x < transform.position.x) ? DIR.LEFT : DIR.RIGHT);
                    captured.Captured(gameObject, dir, false, true);
                    SetState(STATE.CAPTURE);
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.WRAPPED);
                    modelCtrl.SetMotionState_HP(0.0f);
                }
            }
        }

        /// <summary>
        /// Damage floors have no effect on the boss.
        /// </summary>
        public void HitDamageFloor() { }

        // バブルが破裂したorスイカが爆発した時処理
        public void Released()
        {
            // HP is refilled on every call, captured or not; the rest runs only while captured.
            ResetHP();

            if (isCapturedBubble)
            {
                // 親子付けを外さないとバブル破裂時に子の物もDestroyされる
                if (transform.parent != EnemyManager.Instance.transform && gameObject.activeInHierarchy) transform.parent = EnemyManager.Instance.transform;
                if (rb)
                {
                    rb.simulated = true;
                }
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0f);
                transform.localScale = Vector3.one;
                isCapturedBubble = false;

                coll2dObj.SetActive(true);
                hitCollObj.SetActive(true);
                CapturedBubble.BreakBubble(Vector2.zero);
                CapturedBubble.transform.localScale = Vector3.one;
                CapturedBubble = null;
                rb.velocity = Vector2.zero;
                // Each release raises anger by one up to the cap and plays ESCAPE. RELEASE waits
                // for that motion before the angry one.
                AddAngryLv();
                SetState(STATE.RELEASE);
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ESCAPE);
            }
        }

        public void Breaked(Vector2 dir, int cnt, bool isWall)
        {
            // The break count picks the food kind by enum order. Counts at NUM or above become
            // DIAMOND. foodKind is not read anywhere in this file.
            foodKind = (FOOD_KIND)cnt;
            if (foodKind >= FOOD_KIND.NUM) foodKind = FOOD_KIND.DIAMOND;

            // 捕獲中の死亡処理
            if (isCapturedBubble)
            {
                // 親子付けを外さないとバブル破裂時に子の物もDestroyされる
                if (transform.parent != EnemyManager.Instance.transform && gameObject.activeInHierarchy) transform.parent = EnemyManager.Instance.transform;
                if (rb)
                {
                    rb.simulated = true;
                }
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0f);
                transform.localScale = Vector3.one;
                isCapturedBubble = false;
                rb.velocity = Vector2.zero;

                // The bubble bursts toward dir and SetDead starts the blow-out. For an uncaptured
                // boss, this method changes only foodKind.
                CapturedBubble.BreakBubble(dir, true);
                CapturedBubble.transform.localScale = Vector3.one;
                CapturedBubble = null;
                SetDead(-dir);
            }
        }

        // バブル以外の攻撃に当たった時処理
        public void HitPlayerAttack(Vector2 dir, Vector3 point, DEATH_KIND deathKind)
        {
            // Only capture blocks these hits, and they never capture. Reaching 0 hp here leaves
            // the boss waiting for a bubble shot.
            if (isCapturedBubble) return;

            if (SubHP(deathKind))
            {
                switch (deathKind)
                {
                    case DEATH_KIND.THUNDER:
                        EffectManager.Instance.Play(EffectManager.EFFECT_ID._004_THUNDER_DAMAGE, EffectManager.PLAY_ID.PLAY_ID_1, point + Vector3.up * 2f, Vector3.zero, Vector3.one, false);
                        SetHitMot(deathKind);
                        break;

                    default:
                        SetHitMot(deathKind);
                        break;
                }
            }
        }
        /// <summary>
        /// Same as HitPlayerAttack, with the damage kind taken from the attack object.
        /// </summary>
        public void HitBubbleAttack(BubbleAttackObj attackObj, Vector2 dir, Vector3 point)
        {
            if (isCapturedBubble) return;

            if (SubHP(attackObj.GetDeathKind()))
            {
                switch (attackObj.GetDeathKind())
                {
                    case DEATH_KIND.THUNDER:
                        EffectManager.Instance.Play(EffectManager.EFFECT_ID._004_THUNDER_DAMAGE, EffectManager.PLAY_ID.PLAY_ID_1, point + Vector3.up * 2, Vector3.zero, Vector3.one, false);
                        SetHitMot(attackObj.GetDeathKind());
                        break;

                    default:
                        SetHitMot(attackObj.GetDeathKind());
                        break;
                }
            }
        }

        /// <summary>
        /// The order of priority is dizzy, then tired, then thunder shock, then plain damage. No
        /// motion plays while isHitMot is off or a turn is in progress, but the hit has already
        /// dealt its damage.
        /// </summary>
        protected void SetHitMot(DEATH_KIND deathKind)
        {
            if (isHitMot && !IsTurnWait())
            {
                if (isDizzy)
                {
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.DAMAGE_DIZZY);
                }
                else if (isTired)
                {
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.DAMAGE_TIRED);
                }
                else if (DEATH_KIND.THUNDER == deathKind)
                {
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.SHOCK);
                }
                else
                {
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.DAMAGE);
                }
            }
        }


        /// <summary>
        /// Only UpdateProc checks isPause. Triggers, hit methods and running coroutines do not.
        /// </summary>
        void IPausableObject.Pause()
        {
            if (isPause) return;
            isPause = true;
        }
        /// <summary>
        /// Clears the flag so UpdateProc runs again from the current state; calling it when not
        /// paused does nothing.
        /// </summary>
        void IPausableObject.Resume()
        {
            if (!isPause) return;
            isPause = false;
        }
    }
}
