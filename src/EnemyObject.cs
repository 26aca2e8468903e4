using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace LORNEREX
{
    /// <summary>
    /// 敵の基底クラス
    /// EnemyManager creates each enemy with Create and starts it with SetStart. The state machine
    /// runs in UpdateProc: WAIT (start wait and appearance), ACT (Act, which the kinds override),
    /// the FALL_START/FALL_WAIT/FALL/UP loop for an enemy that has left the stage vertically, and
    /// DEAD_ACT/DEAD (death flight, food drop and EnemyManager.DestroyEnemy). Being held in a bubble
    /// is a flag, not a state: while isCapturedBubble is set the bubble carries the enemy and
    /// nothing runs.
    /// </summary>
    public class EnemyObject : MonoBehaviour, IHitAttackPlayer, IReleasedBubble, IPausableObject
    {
        [SerializeField]
        protected Rigidbody2D rb = null;

        [SerializeField]
        private ENEMY_KIND enemyKind = ENEMY_KIND.STAND;
        /// <summary>
        /// The kind is the prefab's own setting, so EnemyPrefabs can look prefabs up before Create.
        /// </summary>
        public ENEMY_KIND GetKind() { return enemyKind; }

        [SerializeField]
        protected ContactFilter2D filter2d = default;       // 衝突判定のフィルター

        [SerializeField]
        protected GameObject coll2dObj = null;

        [SerializeField]
        protected GameObject hitCollObj = null;

        [SerializeField]
        protected CharaParam param = default;

        [SerializeField]
        protected float bubbleScale = 1f;  // 捕まえた時のバブルサイズ

        [SerializeField]
        protected Transform modelParent = null;
        protected ModelController modelCtrl = null;

        // 生成情報
        protected EnemyInfo enemyInfo;
        private bool isFood = true;
        private int appearNo = 0;

        public enum STATE
        {
            WAIT,          // 出現待ち（SetStart 前、開始待ち時間、出現モーション）
            ACT,           // 行動
            FALL_START,    // ステージの上下から出た
            FALL_WAIT,     // 反対側へ回るまでの待ち
            FALL,          // 上端から戻って落下中
            UP,            // 下端から戻って上昇中
            DEAD,          // 死亡（食べ物を出して消える）
            DEAD_ACT,      // 死亡行動
        }
        private STATE state = STATE.WAIT;
        protected void SetState(STATE _state) { state = _state; }
        public STATE GetState() { return state; }

        // 開始
        private bool isStart = false;
        private bool isAppear = false;
        private float startTimer = 0f;
        private bool isSummon = false;

        // 移動
        protected float speedX;
        protected float speedY;

        // 地面に立っているかどうか
        protected bool isGround;
        // 天井にいるかどうか
        protected bool isCeil;
        // ジャンプ中かどうか
        protected bool isLJump;
        protected bool isRJump;
        // バブル捕獲状態かどうか
        protected bool isCapturedBubble;
        protected BubbleBase CapturedBubble = null;

        protected bool isLeft;
        private bool isHalfFace = false;

        [SerializeField]
        private float turnWait = 0.5f;
        private float turnTimer = 0f;
        private const float equalTargetDiff = 0.5f;

        // 弾撃つ間隔
        [SerializeField]
        private float shotWait = 2f;
        // 攻撃の構えの時間
        [SerializeField]
        private float shotPreWait = 0.5f;
        // 攻撃後の隙
        [SerializeField]
        private float shotEndWait = 0.5f;
        protected float shotTimer;
        protected float shotPreTimer;
        protected float shotEndTimer;
        protected bool isShotPreWait;

        // 怒り状態（バブルから逃げるたびに上がり、速さが上がる）
        private const uint AngryLvMax = 2;
        private const float angrySpeedUpRate = 0.25f;
        private uint angryLv = 0;

        // ステージの上下から出た時の回り込み
        private const float outStageMargin = 1f;
        private const float loopWait = 0.5f;
        private float loopTimer = 0f;

        // 死亡行動
        [SerializeField]
        private float deadActSpeed = 20f;
        [SerializeField]
        private float deadActTime = 1f;
        private float deadActTimer = 0f;
        protected Vector2 deadDir = Vector2.zero;
        // 食べ物の連鎖数（-1 はプレイヤーが倒していないので食べ物なし）
        private int dropChain = -1;

        // 前方の床を見る距離
        [SerializeField]
        private float groundFrontDist = 0.6f;

        private Transform enemyParent = null;

        protected bool isPause = false;

        private RaycastHit2D[] hitCeilResults = new RaycastHit2D[1];
        private RaycastHit2D[] hitWallResults = new RaycastHit2D[1];


        void Start()
        {
            this.UpdateAsObservable()
                .Subscribe(_ =>
                {
                    UpdateProc();
                })
                .AddTo(gameObject);
        }

        private void OnDestroy()
        {
            ReturnPoolModel();
        }

        #region 生成

        /// <summary>
        /// Sets a new or reused enemy up from the stage's EnemyInfo. The enemy waits in WAIT until
        /// SetStart. isFood decides whether it drops food when a player defeats it. isSummon is
        /// left as it is: EnemyManager and the summoners set it after this call.
        /// </summary>
        public void Create(Transform parent, EnemyInfo info, int enemyCount, bool isFood)
        {
            enemyInfo = info;
            this.isFood = isFood;
            appearNo = enemyCount;
            enemyParent = parent;
            gameObject.name = enemyKind.ToString() + "_" + appearNo;

            transform.parent = parent;
            transform.position = new Vector3(info.startPos.x, info.startPos.y, 0f);
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
            if (rb)
            {
                rb.simulated = true;
                rb.velocity = Vector2.zero;
                rb.position = transform.position;
            }

            SetState(STATE.WAIT);
            isStart = false;
            isAppear = false;
            startTimer = 0f;
            isPause = false;

            speedX = 0f;
            speedY = 0f;
            isGround = false;
            isCeil = false;
            isLJump = false;
            isRJump = false;
            isCapturedBubble = false;
            CapturedBubble = null;

            turnTimer = 0f;
            shotTimer = 0f;
            shotPreTimer = 0f;
            shotEndTimer = 0f;
            isShotPreWait = false;

            loopTimer = 0f;
            deadActTimer = 0f;
            deadDir = Vector2.zero;
            dropChain = -1;

            param.ResetSpeedRate();
            SetCollision(false);

            CreateModel();
            if (modelCtrl)
            {
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);
            }
            SetAngryLv(info.angryLv);
            isLeft = info.isLeft;
            isHalfFace = false;
            SetFace(true);
            SetModelVisible();

            Init();
        }

        /// <summary>
        /// Kind-specific reset, called at the end of Create. The base has nothing to reset: Create
        /// has already reset everything the base class owns.
        /// </summary>
        protected virtual void Init()
        {
        }

        private void CreateModel()
        {
            if (ModelManager.Instance && !modelCtrl)
            {
                modelCtrl = ModelManager.Instance.RentEnemy(enemyKind);
                if (modelCtrl)
                {
                    modelCtrl.transform.SetParent(modelParent ? modelParent : transform);
                    modelCtrl.transform.localEulerAngles = Vector3.zero;
                    modelCtrl.transform.localPosition = Vector3.zero;
                    modelCtrl.transform.localScale = Vector3.one;
                    modelCtrl.AddActionListener(ModelCtrlListener);
                }
            }
        }

        /// <summary>
        /// Gives the model back to ModelManager's pool. EnemyManager.DestroyEnemy calls this before
        /// it hides the enemy, and Create rents a new one.
        /// </summary>
        public void ReturnPoolModel()
        {
            if (modelCtrl)
            {
                modelCtrl.RemoveActionListener(ModelCtrlListener);
                modelCtrl.Return();
                modelCtrl = null;
            }
        }

        /// <summary>
        /// Animation events of the model. The base has nothing to do: only kinds that attack on an
        /// animation event override this.
        /// </summary>
        protected virtual void ModelCtrlListener(AnimationEvent.ActionInfo info)
        {
        }

        /// <summary>
        /// A summoned enemy stays hidden until it appears, because the summoner's effect shows
        /// where it will come out.
        /// </summary>
        public void SetIsSummon(bool tf)
        {
            isSummon = tf;
            SetModelVisible();
        }

        private void SetModelVisible()
        {
            if (modelCtrl)
            {
                modelCtrl.transform.localScale = (isSummon && !isAppear) ? Vector3.zero : Vector3.one;
            }
        }

        /// <summary>
        /// Starts the appearance after wait seconds; a negative wait uses the stage data's start
        /// wait. Returns true only for an enemy that was still waiting to start, so EnemyManager
        /// plays the appearance sound once for all of them.
        /// </summary>
        public bool SetStart(float wait = -1f)
        {
            if (state != STATE.WAIT || isStart)
            {
                return false;
            }
            isStart = true;
            startTimer = (wait < 0f) ? enemyInfo.startWait : wait;
            return true;
        }

        #endregion


        #region 状態

        public bool IsCaptured() { return isCapturedBubble; }

        /// <summary>
        /// Counts every enemy that is not dying, captured ones included.
        /// </summary>
        public bool IsAct() { return gameObject.activeSelf && state != STATE.DEAD_ACT && state != STATE.DEAD; }

        /// <summary>
        /// True until EnemyManager.DestroyEnemy hides the enemy, so a dying enemy still counts
        /// until its food has dropped.
        /// </summary>
        public bool IsLive() { return gameObject.activeSelf; }

        private bool IsSkull()
        {
            return enemyKind == ENEMY_KIND.SKULL_V || enemyKind == ENEMY_KIND.SKULL_H
                || enemyKind == ENEMY_KIND.SKULL_O_V || enemyKind == ENEMY_KIND.SKULL_O_H;
        }

        // 画面に出ていて、攻撃が当たる状態か
        private bool IsAppeared()
        {
            switch (state)
            {
                case STATE.WAIT: return isAppear;
                case STATE.ACT:
                case STATE.FALL:
                case STATE.UP: return true;
            }
            return false;
        }

        // 捕獲・撃破できるか（スカルは倒せない）
        private bool IsDefeatable()
        {
            return !isCapturedBubble && !IsSkull() && IsAppeared();
        }

        protected bool IsEnableShot()
        {
            return !isCapturedBubble && state == STATE.ACT;
        }

        private void SetCollision(bool tf)
        {
            if (coll2dObj) { coll2dObj.SetActive(tf); }
            if (hitCollObj) { hitCollObj.SetActive(tf); }
        }

        private void SetAngryLv(uint lv)
        {
            angryLv = (lv > AngryLvMax) ? AngryLvMax : lv;
            // Level 0 runs at 1x, level 1 at 1.25x and level 2 at 1.5x; the shot timers use the
            // same rate.
            param.speedUpRate = 1f + angrySpeedUpRate * angryLv;
            if (modelCtrl)
            {
                modelCtrl.SetMotionState_Angry(angryLv);
            }
        }

        private bool IsOutStage()
        {
            if (!StageManager.Instance) return false;
            return transform.position.y < StageManager.Instance.stageMinY - outStageMargin
                || transform.position.y > StageManager.Instance.stageMaxY + outStageMargin;
        }

        #endregion


        #region 更新

        private void UpdateProc()
        {
            // Unity's overloaded == reports a destroyed object as null; the update stream can
            // still fire once after destruction.
            if (this == null) return;
            if (isPause) return;

            // 捕獲中はバブルに運ばれる
            if (isCapturedBubble)
            {
                isGround = false;
                isCeil = false;
                return;
            }

            switch (GetState())
            {
                case STATE.WAIT:
                    {
                        if (!isStart) break;
                        if (startTimer > 0f)
                        {
                            startTimer -= Time.deltaTime;
                            break;
                        }
                        if (!isAppear)
                        {
                            isAppear = true;
                            SetModelVisible();
                            SetCollision(true);
                            if (modelCtrl) { modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.APPEAR); }
                            // The first shot waits one interval, so no enemy fires as it appears.
                            SetShotWait();
                            break;
                        }
                        if (IsMotionWait()) break;
                        SetFace(false);
                        SetState(STATE.ACT);
                        break;
                    }

                case STATE.ACT:
                    {
                        // Enemies only move while the stage is being played.
                        if (StageManager.Instance && !StageManager.Instance.IsGameState())
                        {
                            if (rb) { rb.velocity = Vector2.zero; }
                            break;
                        }
                        param.speedDownRate = PlayerManager.Instance.GetSpeedDownRate();
                        UpdateTurnTimer();

                        // 接地判定
                        isGround = IsGround();
                        // 着地したらジャンプ終了
                        if (isGround)
                        {
                            isLJump = false;
                            isRJump = false;
                        }
                        // 天井判定
                        isCeil = IsCeil();

                        if (IsOutStage())
                        {
                            SetState(STATE.FALL_START);
                            break;
                        }
                        Act();
                        break;
                    }

                case STATE.FALL_START:
                    {
                        CancelShot();
                        SetCollision(false);
                        speedX = 0f;
                        speedY = 0f;
                        if (rb) { rb.velocity = Vector2.zero; }
                        loopTimer = loopWait;
                        SetState(STATE.FALL_WAIT);
                        break;
                    }

                case STATE.FALL_WAIT:
                    {
                        loopTimer -= Time.deltaTime;
                        if (loopTimer > 0f) break;

                        // Out through the bottom comes back at the top and falls in; out through
                        // the top comes back at the bottom and rises in.
                        bool isOutBottom = transform.position.y < StageManager.Instance.stageMinY;
                        Vector3 pos = StageManager.Instance.AdjustStagePos(transform.position, false, true);
                        transform.position = pos;
                        if (rb) { rb.position = pos; }
                        SetCollision(true);
                        loopTimer = loopWait;
                        SetState(isOutBottom ? STATE.FALL : STATE.UP);
                        break;
                    }

                case STATE.FALL:
                    {
                        loopTimer -= Time.deltaTime;
                        speedX = 0f;
                        speedY -= param.GetJumpGravity() * Time.deltaTime;
                        if (speedY < -param.GetJumpSpeedY())
                        {
                            speedY = -param.GetJumpSpeedY();
                        }
                        if (rb) { rb.velocity = new Vector2(speedX, speedY); }
                        isGround = IsGround();
                        SetMotionParam();
                        if (isGround || loopTimer <= 0f)
                        {
                            SetState(STATE.ACT);
                        }
                        break;
                    }

                case STATE.UP:
                    {
                        loopTimer -= Time.deltaTime;
                        speedX = 0f;
                        speedY = param.GetWalkSpeed();
                        if (rb) { rb.velocity = new Vector2(speedX, speedY); }
                        isGround = false;
                        SetMotionParam();
                        if (loopTimer <= 0f)
                        {
                            speedY = 0f;
                            SetState(STATE.ACT);
                        }
                        break;
                    }

                case STATE.DEAD_ACT:
                    {
                        // DeadAct returns true once the death motion or flight is over.
                        if (!DeadAct()) break;
                        SetState(STATE.DEAD);
                        break;
                    }

                case STATE.DEAD:
                    Dead();
                    break;
            }
        }

        /// <summary>
        /// One frame of ACT. Kinds that shoot override this to choose the order of Shot and Move.
        /// </summary>
        protected virtual void Act()
        {
            Move();
            Shot();
        }

        /// <summary>
        /// The movement of one frame. The base has nothing to do: every kind moves by its own rule
        /// and overrides this.
        /// </summary>
        protected virtual void Move()
        {
        }

        /// <summary>
        /// The attack of one frame. The base has nothing to do: only the kinds that attack override
        /// this.
        /// </summary>
        protected virtual void Shot()
        {
        }

        /// <summary>
        /// Extra clean-up when an attack is broken off by capture, death or leaving the stage. The
        /// base has nothing more to do: CancelShot has already cleared the shared shot timers.
        /// </summary>
        protected virtual void ShotCansel()
        {
        }

        private void CancelShot()
        {
            isShotPreWait = false;
            shotPreTimer = 0f;
            shotEndTimer = 0f;
            ShotCansel();
        }

        /// <summary>
        /// Called once the enemy is inside a bubble. The base has nothing to do: kinds with their
        /// own movement state reset it here.
        /// </summary>
        protected virtual void CapturedBubbleCallProc()
        {
        }

        protected bool IsMotionWait()
        {
            // Only a blocking wait counts; a wait on NULL or IDLE must not freeze the enemy.
            return modelCtrl && modelCtrl.isActiveAndEnabled && modelCtrl.IsMotionWait() &&
                modelCtrl.GetMotionWaitTrigger() != ModelController.MOTION_TRIGGER.NULL &&
                modelCtrl.GetMotionWaitTrigger() != ModelController.MOTION_TRIGGER.IDLE;
        }

        protected virtual void SetMotionParam()
        {
            if (!modelCtrl) return;
            Vector2 velocity = rb ? rb.velocity : Vector2.zero;
            modelCtrl.SetMotionState_VelocityX(velocity.x);
            modelCtrl.SetMotionState_VelocityY(velocity.y);
            modelCtrl.SetMotionState_Ground(isGround);
            modelCtrl.SetMotionState_Flying(!isGround);
        }

        #endregion


        #region 弾

        public float GetShotWait() { return shotWait; }
        // 弾発射後のクールタイム開始
        protected void SetShotWait() { shotTimer = GetShotWait(); }
        // 弾発射クールタイム中
        protected bool IsShotWait() { return (shotTimer > 0f); }

        // 攻撃の構え開始
        protected void SetShotPreWait()
        {
            shotPreTimer = shotPreWait;
            isShotPreWait = true;
        }
        protected bool IsShotPreWait() { return isShotPreWait; }

        // 攻撃後の隙開始
        protected void SetShotEndWait() { shotEndTimer = shotEndWait; }
        protected bool IsShotEndWait() { return (shotEndTimer > 0f); }

        #endregion


        #region 向き

        protected void SetTurnWait() { turnTimer = turnWait; }
        protected bool IsTurnWait() { return (turnTimer > 0f || IsMotionWait()); }
        private void UpdateTurnTimer()
        {
            turnTimer -= Time.deltaTime;
            // While a blocking motion plays the timer is held at one frame, so a turn can only
            // start one frame after the motion ends.
            if (turnTimer < 0f)
            {
                turnTimer = IsMotionWait() ? Time.deltaTime : 0f;
            }
        }

        /// <summary>
        /// Faces _isLeft. isHalf turns the model only half way (the flying kinds, which play their
        /// own turn motions); otherwise a change of side plays TURN_L/TURN_R. isWait starts the turn
        /// wait, and a turn asked for during a turn wait changes the side without a motion.
        /// </summary>
        protected void SetTurn(bool _isLeft, bool isHalf, bool isWait)
        {
            if (_isLeft != isLeft)
            {
                if (isWait && !IsTurnWait())
                {
                    SetTurnWait();
                    if (!isHalf && modelCtrl)
                    {
                        modelCtrl.SetMotionTrigger(_isLeft ? ModelController.MOTION_TRIGGER.TURN_L : ModelController.MOTION_TRIGGER.TURN_R);
                    }
                }
                isLeft = _isLeft;
            }
            isHalfFace = isHalf;
            SetFace();
        }

        // 向きをモデルに反映
        protected void SetFace()
        {
            SetFace(false);
        }

        private void SetFace(bool immediate)
        {
            if (!modelCtrl) return;
            if (isHalfFace)
            {
                modelCtrl.SetMotionState_Face(isLeft ? ModelController.FACE.HLEFT : ModelController.FACE.HRIGHT, immediate);
            }
            else
            {
                modelCtrl.SetMotionState_Face(isLeft ? ModelController.FACE.LEFT : ModelController.FACE.RIGHT, immediate);
            }
        }

        // 一番近いプレイヤーの側。プレイヤーがいないか真上・真下にいる時は false
        private bool GetNearPlayerSide(out bool left)
        {
            left = isLeft;
            PlayerObject player = PlayerManager.Instance.GetNearPlayer(transform.position);
            if (!player) return false;
            float diff = player.transform.position.x - transform.position.x;
            // Within 0.5 units the facing is kept, so the enemy does not flip back and forth
            // under or over a player.
            if (Mathf.Abs(diff) <= equalTargetDiff) return false;
            left = (diff < 0f);
            return true;
        }

        /// <summary>
        /// Turns toward the nearest player with SetTurn (isWait as there).
        /// </summary>
        protected void TurnNearPlayer(bool isWait)
        {
            bool left;
            if (GetNearPlayerSide(out left))
            {
                SetTurn(left, false, isWait);
            }
        }

        /// <summary>
        /// Faces the nearest player at once, with no turn motion or turn wait.
        /// </summary>
        protected void SetLeftNearPlayer()
        {
            bool left;
            if (GetNearPlayerSide(out left))
            {
                isLeft = left;
            }
            isHalfFace = false;
            SetFace();
        }

        #endregion


        #region 地形判定

        // 地面に立っているかどうか
        protected bool IsGround()
        {
            if (rb)
            {
                // Layer 30 is ground, 29 hole and 31 ceiling. The shared filter is rewritten on
                // each call.
                filter2d.layerMask = (1 << 30);
                filter2d.useLayerMask = true;
                filter2d.useTriggers = false;
                filter2d.useNormalAngle = true;
                filter2d.minNormalAngle = 60f;
                filter2d.maxNormalAngle = 120f;

                // Rising while jumping counts as airborne, so the take-off frame is not a landing.
                return (!(rb.velocity.y > 0.1f && IsJump()) && rb.IsTouching(filter2d));
            }
            return false;
        }

        // 進行方向の前に床があるかどうか
        protected bool IsGroundFront()
        {
            if (rb)
            {
                Vector3 pos = transform.position + (isLeft ? Vector3.left : Vector3.right) * groundFrontDist + Vector3.up * 0.05f;
                RaycastHit2D ground = Physics2D.Raycast(pos, Vector2.down, 0.2f, 1 << 30);
                RaycastHit2D hole = Physics2D.Raycast(pos, Vector2.down, 0.2f, 1 << 29);
                return (ground && !hole);
            }
            return false;
        }

        // 天井にいるかどうか
        protected bool IsCeil()
        {
            if (rb)
            {
                filter2d.layerMask = (1 << 31);
                filter2d.useLayerMask = true;
                filter2d.useTriggers = false;
                filter2d.useNormalAngle = true;
                filter2d.SetNormalAngle(240f, 300f);
                return (rb.Cast(Vector2.up, filter2d, hitCeilResults, 0.1f) > 0);
            }
            return false;
        }

        /// <summary>
        /// Whether a wall is within dist in the facing direction.
        /// </summary>
        protected bool IsWall(float dist = 0.1f)
        {
            if (rb)
            {
                filter2d.layerMask = (1 << 30);
                filter2d.useLayerMask = true;
                filter2d.useTriggers = false;
                filter2d.useNormalAngle = false;
                return (rb.Cast(isLeft ? Vector2.left : Vector2.right, filter2d, hitWallResults, dist) > 0);
            }
            return false;
        }

        // ジャンプ中かどうか
        protected bool IsJump()
        {
            return (isLJump || isRJump);
        }

        protected bool IsFall()
        {
            return (!IsJump() && !isGround);
        }

        /// <summary>
        /// Walks along the floor without leaving it: turns at a wall and at the edge of the floor.
        /// </summary>
        protected void WalkFloor()
        {
            if (IsWall() || !IsGroundFront())
            {
                SetTurn(!isLeft, false, true);
            }
            speedX = (IsTurnWait() ? 0f : (param.GetWalkSpeed() * (isLeft ? -1 : 1)));
        }

        #endregion


        #region 当たり

        private void OnTriggerEnter2D(Collider2D col)
        {
            HitEnemy(col);
        }

        private void OnTriggerStay2D(Collider2D col)
        {
            HitEnemy(col);
        }

        // 接触した相手に敵の攻撃を当てる
        private void HitEnemy(Collider2D col)
        {
            if (isCapturedBubble || !IsAppeared()) return;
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
            if (isCapturedBubble || !bubble) return;
            ICapturedBubble captured = bubble.GetComponent<ICapturedBubble>();
            // A skull, a dying enemy or one that has not appeared yet bursts the bubble.
            if (!IsDefeatable() || captured == null)
            {
                bubble.BreakBubble(Vector2.zero);
                return;
            }

            DIR dir = ((point.x < transform.position.x) ? DIR.LEFT : DIR.RIGHT);
            if (rb)
            {
                // Physics is switched off before parenting to the bubble.
                rb.velocity = Vector2.zero;
                rb.simulated = false;
            }
            speedX = 0f;
            speedY = 0f;
            isLJump = false;
            isRJump = false;
            CapturedBubble = bubble;
            CapturedBubble.transform.position = transform.position;
            CapturedBubble.SetBaseScale(bubbleScale);
            isCapturedBubble = true;
            SetCollision(false);

            transform.parent = CapturedBubble.GetCapturedTransform();
            transform.localPosition = Vector3.zero;

            captured.Captured(gameObject, dir, false, false);
            CancelShot();
            if (modelCtrl) { modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.WRAPPED); }
            CapturedBubbleCallProc();
        }

        // バブルから外れる
        private void LeaveBubble()
        {
            // The bubble is being hidden, so the enemy must leave it first or it is hidden too. The
            // hierarchy can not change while the enemy itself is being deactivated.
            Transform parent = enemyParent ? enemyParent : (EnemyManager.Instance ? EnemyManager.Instance.transform : null);
            if (transform.parent != parent && gameObject.activeInHierarchy) transform.parent = parent;
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0f);
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
            if (rb)
            {
                rb.simulated = true;
                rb.velocity = Vector2.zero;
            }
            isCapturedBubble = false;
            CapturedBubble = null;
        }

        /// <summary>
        /// バブルが時間切れで消えた: the enemy escapes angrier and faster. The bubble ends itself, so
        /// it is not broken here (that would burst its neighbours and the enemies in them).
        /// </summary>
        public void Released()
        {
            if (!isCapturedBubble) return;
            LeaveBubble();
            SetCollision(true);
            speedX = 0f;
            speedY = 0f;
            SetAngryLv(angryLv + 1);
            if (modelCtrl) { modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ANGRY); }
            SetShotWait();
            SetState(STATE.ACT);
        }

        /// <summary>
        /// バブルが割れた: the enemy is defeated. cnt is the number of enemies in the chain and picks
        /// the food. isWall (the bubble ran out inside a block) defeats it the same way.
        /// </summary>
        public void Breaked(Vector2 dir, int cnt, bool isWall = false)
        {
            if (!isCapturedBubble) return;
            LeaveBubble();
            dropChain = cnt;
            SetDead(-dir);
        }

        // バブル以外の攻撃に当たった時処理
        public void HitPlayerAttack(Vector2 dir, Vector3 point, DEATH_KIND deathKind)
        {
            HitAttack(dir, point, deathKind);
        }

        public void HitBubbleAttack(BubbleAttackObj attackObj, Vector2 dir, Vector3 point)
        {
            HitAttack(dir, point, attackObj.GetDeathKind());
        }

        private void HitAttack(Vector2 dir, Vector3 point, DEATH_KIND deathKind)
        {
            // An enemy in a bubble is defeated through its bubble, which the attack also hits.
            if (!IsDefeatable()) return;
            if (deathKind == DEATH_KIND.THUNDER)
            {
                EffectManager.Instance.Play(EffectManager.EFFECT_ID._004_THUNDER_DAMAGE, EffectManager.PLAY_ID.PLAY_ID_1, point + Vector3.up * 2f, Vector3.zero, Vector3.one, false);
            }
            // One enemy defeated on its own counts as a chain of one.
            dropChain = 1;
            SetDead(dir, deathKind);
        }

        #endregion


        #region 死亡

        /// <summary>
        /// Starts the death flight away along dir (at least 45 degrees upward; with no dir, up and
        /// away from the facing side). Returns false for an enemy already dying. Called with no
        /// arguments by EnemyManager.KillAllEnemy, which drops no food.
        /// </summary>
        public virtual bool SetDead(Vector2 dir = default, DEATH_KIND deathKind = DEATH_KIND.NORMAL)
        {
            if (GetState() == STATE.DEAD_ACT || GetState() == STATE.DEAD) return false;
            if (isCapturedBubble) LeaveBubble();

            CancelShot();
            SetCollision(false);
            if (dir.sqrMagnitude <= Mathf.Epsilon)
            {
                dir = isLeft ? new Vector2(1f, 1f) : new Vector2(-1f, 1f);
            }
            deadDir = new Vector2(dir.x, Mathf.Max(Mathf.Abs(dir.y), Mathf.Abs(dir.x))).normalized;
            deadActTimer = deadActTime;
            speedX = 0f;
            speedY = 0f;
            if (rb)
            {
                rb.simulated = true;
                rb.velocity = deadDir * deadActSpeed;
            }
            if (modelCtrl)
            {
                modelCtrl.SetMotionTrigger(deathKind == DEATH_KIND.THUNDER ? ModelController.MOTION_TRIGGER.SHOCK : ModelController.MOTION_TRIGGER.BLOW_START);
            }
            SetState(STATE.DEAD_ACT);
            return true;
        }

        /// <summary>
        /// One frame of the death flight: flies along deadDir and bounces off the stage's edges.
        /// Returns true when deadActTime has passed.
        /// </summary>
        public virtual bool DeadAct()
        {
            SetCollision(false);

            bool isBound = false;
            Vector3 pos = transform.position;
            StageManager stage = StageManager.Instance;
            if (stage)
            {
                if (deadDir.x < 0f && pos.x < stage.stageMinX)
                {
                    deadDir.x = -deadDir.x;
                    pos.x = stage.stageMinX;
                    isBound = true;
                }
                else if (deadDir.x > 0f && pos.x > stage.stageMaxX)
                {
                    deadDir.x = -deadDir.x;
                    pos.x = stage.stageMaxX;
                    isBound = true;
                }
                if (deadDir.y < 0f && pos.y < stage.stageMinY + 1f)
                {
                    deadDir.y = -deadDir.y;
                    pos.y = stage.stageMinY + 1f;
                    isBound = true;
                }
                else if (deadDir.y > 0f && pos.y > stage.stageMaxY - 1f)
                {
                    deadDir.y = -deadDir.y;
                    pos.y = stage.stageMaxY - 1f;
                    isBound = true;
                }
            }
            if (isBound)
            {
                transform.position = pos;
                if (modelCtrl) { modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND); }
                EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, pos, Vector3.zero, Vector3.one, false);
                AudioManager.Instance.PlaySE("SE231", pos.x);
            }

            deadActTimer -= Time.deltaTime;
            if (deadActTimer <= 0f)
            {
                if (rb) { rb.velocity = Vector2.zero; }
                return true;
            }
            if (rb) { rb.velocity = deadDir * deadActSpeed; }
            return false;
        }

        // 完全に死亡：食べ物を出して消える
        private void Dead()
        {
            if (rb) { rb.velocity = Vector2.zero; }
            // Only an enemy a player defeated drops food; the chain picks the kind.
            if (isFood && dropChain >= 0 && FoodManager.Instance)
            {
                FoodManager.Instance.FoodCreate(FoodManager.GetCreateFoodKind(dropChain), FOOD_SIZE.SMALL, transform.position, false);
            }
            dropChain = -1;
            // The stage is cleared once EnemyManager has no enemies left, so this call is what
            // lets it end.
            EnemyManager.Instance.DestroyEnemy(this);
        }

        #endregion


        /// <summary>
        /// Pause only stops UpdateProc.
        /// </summary>
        void IPausableObject.Pause()
        {
            isPause = true;
        }
        void IPausableObject.Resume()
        {
            isPause = false;
        }
    }
}
