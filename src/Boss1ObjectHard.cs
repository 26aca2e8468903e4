/*
 * Drives a hard-mode flying boss as a per-frame state machine, with at most one action coroutine
 * running at a time. Start lays out a 3x3 grid of move targets from the stage bounds, then
 * subscribes UpdateProc to Update. UpdateProc advances the boss states (waiting, acting, captured,
 * released, dying), and from ACT_WAIT or RELEASE_WAIT it starts the action cycle. SetAct clears
 * the previous action through StopAct before starting the coroutine for the next one, so actions
 * run IDLE, SHOT, BOUND_ATTACK and back to IDLE. The shot and rush coroutines poll isShotMot and
 * isRush, which ModelCtrlListener sets from animation events, so those events pace the attacks.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;

namespace LORNEREX
{
    /// <summary>
    /// ボス１
    /// </summary>
    public class Boss1ObjectHard : BossObject, IPausableObject
    {
        /// <summary>
        /// 行動状態
        /// </summary>
        private enum ACT_STATE
        {
            /// <summary>
            /// NONE is what StopAct leaves behind between actions; GetNextAct maps it, like any
            /// unlisted value, back to IDLE.
            /// </summary>
            NONE = 0, // なし
            IDLE,     // 待機
            SHOT,     // 射撃
            BOUND_ATTACK,

            /// <summary>
            /// NUM is only a count; SetAct starts no coroutine for it or for NONE.
            /// </summary>
            NUM,
        }

        /// <summary>
        /// 移動ターゲット
        /// </summary>
        private enum MOVE_TARGET
        {
            /// <summary>
            /// The nine targets form a 3x3 grid indexed column * 3 + row, with columns left, center
            /// and right and rows down, middle and up; InitMoveTarget fills moveTargetPos in this
            /// order.
            /// </summary>
            LEFT_DOWN = 0,
            LEFT_MIDDLE,
            LEFT_UP,

            CENTER_DOWN,
            CENTER_MIDDLE,
            CENTER_UP,

            RIGHT_DOWN,
            RIGHT_MIDDLE,
            RIGHT_UP,

            /// <summary>
            /// NUM sizes moveTargetPos; the names after it are aliases that share existing grid
            /// slots rather than adding new ones.
            /// </summary>
            NUM,

            /// <summary>
            /// The two idle spots are the lower corners; IdleActCoroutine walks to whichever is
            /// nearer.
            /// </summary>
            IDLE_R = RIGHT_DOWN,
            IDLE_L = LEFT_DOWN,

            /// <summary>
            /// InitMoveTarget places the boss here at startup, and DeadAct steers back here once
            /// the body has bounced enough.
            /// </summary>
            START = CENTER_MIDDLE,

            SHOT_LEFT = LEFT_DOWN,
            SHOT_RIGHT = RIGHT_DOWN,
        }

        /// <summary>
        /// Current action. SetAct sets it, StopAct resets it to NONE, and GetNextAct reads it to
        /// choose the following action.
        /// </summary>
        private ACT_STATE actState = ACT_STATE.IDLE;

        /// <summary>
        /// World positions for each MOVE_TARGET slot, filled once by InitMoveTarget; every move and
        /// turn target in this class is read from here.
        /// </summary>
        private Vector3[] moveTargetPos = new Vector3[(int)MOVE_TARGET.NUM];

        private List<Vector3> moveTargetList = new List<Vector3>();

        /// <summary>
        /// Seconds each shot holds after its ATTACK2 motion finishes, before POST_ATTACK2 is
        /// triggered.
        /// </summary>
        private const float shotWait = 1.0f;
        /// <summary>
        /// Number of shots fired in one SHOT action.
        /// </summary>
        private const int shotCnt = 6;
        /// <summary>
        /// Multiplier applied to each spawned tooth's moveSpeed; a tooth starting at 10 moves at
        /// 14.
        /// </summary>
        private const float shotSpeedRate = 1.4f;

        /// <summary>
        /// Seconds between the PRE_ATTACK1 pose and the wait for the rush motion; dizzyWait is how
        /// long the boss stays dizzy after the last rush.
        /// </summary>
        private const float boundWait = 2.0f;
        private const float dizzyWait = 4.0f;

        /// <summary>
        /// Collider that is switched on only while rushing; Start and StopAct switch it off.
        /// </summary>
        [SerializeField]
        protected GameObject boundHitCollObj = null;

        /// <summary>
        /// Base rush speed, scaled by GetAngrySpeedRate when the rush begins.
        /// </summary>
        private const float rushSpeed = 60.0f;

        /// <summary>
        /// Number of MoveDir passes that must complete in one bound attack.
        /// </summary>
        private const int rushNum = 3;

        /// <summary>
        /// Set by the ATTACK1 animation event. BoundAttackActCoroutine clears it and waits for it
        /// to become true before rushing.
        /// </summary>
        private bool isRush = false;

        /// <summary>
        /// Margins in world units that InitMoveTarget subtracts from the stage bounds to keep the
        /// boss body inside the stage.
        /// </summary>
        const float size_x = 3f;
        const float size_y = 6f;

        /// <summary>
        /// Stops the action coroutines but keeps them in actCoroutineList, so OnEnable can start
        /// the same enumerators again. Unity resumes a passed IEnumerator from where it stopped,
        /// not from its first line.
        /// </summary>
        private void OnDisable()
        {
            PauseActCoroutine();
        }

        private void OnEnable()
        {
            ResumeActCoroutine();
        }

        private void PauseActCoroutine()
        {
            // Unlike StopAct, this does not clear the list, so ResumeActCoroutine still finds
            // every enumerator.
            foreach (var attackCoroutine in actCoroutineList.ToArray())
            {
                StopCoroutine(attackCoroutine);
            }
        }

        private void ResumeActCoroutine()
        {
            foreach (var attackCoroutine in actCoroutineList.ToArray())
            {
                StartCoroutine(attackCoroutine);
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Start()
        {
            // The bound-attack collider starts off and is switched on only during a rush.
            if (boundHitCollObj)
            {
                boundHitCollObj.SetActive(false);
            }

            // The targets are laid out and the boss is moved to START before the base Init runs.
            InitMoveTarget();

            Init();

            // Offsets the model 2 units along local z from the boss root.
            modelCtrl.transform.localPosition = new Vector3(0, 0, 2);

            // UpdateProc runs every frame through UniRx; AddTo ends the subscription when this
            // GameObject is destroyed.
            this.UpdateAsObservable()
                .Subscribe(_ =>
                {
                    UpdateProc();
                })
                .AddTo(this.gameObject);
        }

        /// <summary>
        /// 解放
        /// </summary>
        private void OnDestroy()
        {
            // StopAct runs after ReturnModel; it stops any running action coroutines and the
            // movement SE.
            ReturnModel();

            StopAct();
        }

        /// <summary>
        /// モーションからのイベント通知受信
        /// </summary>
        /// <param name="info"></param>
        protected override void ModelCtrlListener(AnimationEvent.ActionInfo info)
        {
            // ATTACK1 marks the rush start that BoundAttackActCoroutine waits on. ATTACK2 spawns
            // one tooth shot and clears isShotMot, which TurnShotActCoroutine waits on. Both
            // events are ignored while IsEnableShot is false.
            switch (info._actionType)
            {
                case AnimationEvent.ACTION_TYPE.ATTACK1:
                    if (IsEnableShot())
                    {
                        isRush = true;
                    }
                    break;
                case AnimationEvent.ACTION_TYPE.ATTACK2:
                    if (IsEnableShot())
                    {
                        // Shots fly the way the boss currently faces.
                        Vector3 direction = isLeft ? Vector3.left : Vector3.right;

                        EnemyShotTooth toothCtrl = Singleton<EnemyShotManager>.Instance.ShotCreateTooth();
                        if (toothCtrl)
                        {
                            Vector3 shotPos = Vector3.zero;

                            // The shot takes its x and z from the event's transform but the boss's
                            // own y. Without a transform, it starts one unit above the boss.
                            if (info != null && info._transform != null)
                            {
                                shotPos = new Vector3(info._transform.position.x, transform.position.y, info._transform.position.z);
                            }
                            else
                            {
                                shotPos = new Vector3(transform.position.x, transform.position.y + 1, transform.position.z);
                            }

                            toothCtrl.Init(hitCollObj, shotPos, direction, BULLET_KIND.ENEMY_BOSS1, null, 1f, 1.5f);
                            toothCtrl.SetModelLocalPos(Vector3.up);
                            toothCtrl.SetPierceS(true);

                            toothCtrl.moveSpeed *= shotSpeedRate;
                        }
                        // Clearing isShotMot releases TurnShotActCoroutine's wait loop for this
                        // shot.
                        isShotMot = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// 移動目標初期化
        /// </summary>
        private void InitMoveTarget()
        {
            // The stage bounds are shrunk by the body size. With stageMinX -20, stageMaxX 20 and
            // stageMaxY 20, this gives left -17, right 17, bottom 1 and top 20 - 6 - 3 = 11.
            moveRangeLeft = Singleton<StageManager>.Instance.stageMinX + size_x;
            moveRangeRight = Singleton<StageManager>.Instance.stageMaxX - size_x;
            moveRangeBottom = 1.0f;
            moveRangeTop = Singleton<StageManager>.Instance.stageMaxY - size_y - size_x;

            // Grid center, which is (0, 6) in that example.
            var move_v = new Vector2((moveRangeLeft + moveRangeRight) * 0.5f,
                                     (moveRangeBottom + moveRangeTop) * 0.5f);

            // Side columns sit 2 units inside the range, and the upper side targets sit 5 below
            // top. The example gives LEFT_DOWN (-15, 1), LEFT_UP (-15, 6) and RIGHT_DOWN (15, 1);
            // the two-argument Vector3 leaves z at 0.
            moveTargetPos[(int)MOVE_TARGET.LEFT_DOWN] = new Vector3(moveRangeLeft + 2, moveRangeBottom);
            moveTargetPos[(int)MOVE_TARGET.LEFT_MIDDLE] = new Vector3(moveRangeLeft + 2, move_v.y);
            moveTargetPos[(int)MOVE_TARGET.LEFT_UP] = new Vector3(moveRangeLeft + 2, moveRangeTop - (size_y -1));

            moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN] = new Vector3(move_v.x, moveRangeBottom);
            moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE] = new Vector3(move_v.x, move_v.y);
            // CENTER_UP sits only 2 below top, which is (0, 9) in the example.
            moveTargetPos[(int)MOVE_TARGET.CENTER_UP] = new Vector3(move_v.x, moveRangeTop - 2);

            moveTargetPos[(int)MOVE_TARGET.RIGHT_DOWN] = new Vector3(moveRangeRight - 2, moveRangeBottom);
            moveTargetPos[(int)MOVE_TARGET.RIGHT_MIDDLE] = new Vector3(moveRangeRight - 2, move_v.y);
            moveTargetPos[(int)MOVE_TARGET.RIGHT_UP] = new Vector3(moveRangeRight - 2, moveRangeTop - (size_y - 1));

            // This sets localPosition, so START is relative to the parent transform.
            transform.localPosition = moveTargetPos[(int)MOVE_TARGET.START];

            // 行動範囲調整
            moveRangeLeft = moveTargetPos[(int)MOVE_TARGET.LEFT_DOWN].x;
            // The move range is then narrowed to the outer targets: left -15, right 15, bottom 1
            // and top 9 in the example.
            moveRangeRight = moveTargetPos[(int)MOVE_TARGET.RIGHT_DOWN].x;
            moveRangeBottom = moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN].y;
            moveRangeTop = moveTargetPos[(int)MOVE_TARGET.CENTER_UP].y;
        }

        /// <summary>
        /// 更新
        /// </summary>
        private void UpdateProc()
        {
            // Guards against a callback arriving after Unity has destroyed the component, where
            // Unity's overloaded == reports null.
            if (this == null)
            {
                return;
            }

            // While paused, nothing below runs, including state changes and the dying sequence.
            if (isPause)
            {
                return;
            }

            // Outside the GAME state, a movement SE whose playback is not yet Removed is stopped
            // through the AudioManager.
            if (Singleton<StageManager>.Instance.GetState() != StageManager.FSM_STATE.GAME)
            {
                if (moveZSE.status != CriAtomExPlayback.Status.Removed)
                {
                    AudioManager.Instance.StopSE(moveZSE);
                }
            }

            switch (GetState())
            {
                case STATE.ACT_WAIT:
                    // In ACT_WAIT, the countdown runs only once the current motion finishes, and
                    // the switch to ACT also waits for PlayerManager.IsReady. The boss can
                    // therefore stay here after waitTimer reaches zero.
                    if (IsMotionWait())
                    {
                        // モーション終了待ち
                        break;
                    }
                    else
                    {
                        // 炎エフェクト更新
                        UpdateAuraEffect();

                        if (waitTimer > 0.0f)
                        {
                            waitTimer -= Time.deltaTime;
                        }
                        else
                        {
                            if (Singleton<PlayerManager>.Instance.IsReady())
                            {
                                SetAct(ACT_STATE.IDLE);

                                isHitMot = true;

                                SetState(STATE.ACT);
                            }
                        }
                    }

                    // Both colliders are switched on and SetBossReady is called on every ACT_WAIT
                    // frame, including frames still waiting on the motion.
                    if (coll2dObj)
                    {
                        coll2dObj.SetActive(true);
                    }

                    if (hitCollObj)
                    {
                        hitCollObj.SetActive(true);
                    }

                    SetBossReady();

                    break;
                case STATE.ACT:
                    // ボス移動
                    ActUpdateBase();

                    // While captured in a bubble, the boss is pinned to its parent's origin with
                    // unit scale and no rotation. The ground flags are forced false and the motion
                    // parameters are not sent.
                    if (!isCapturedBubble)
                    {
                        // 接地
                        isGround = IsGround();
                        isCeil = IsCeil();

                        // モーションステータス設定
                        SetMotionParam();
                    }
                    else
                    {
                        transform.localPosition = Vector3.zero;
                        transform.localScale = Vector3.one;
                        transform.localRotation = Quaternion.identity;
                        isGround = false;
                        isCeil = false;
                    }


                    break;
                case STATE.CAPTURE:
                    // StopAct runs on every CAPTURE frame, so no action coroutine can run while
                    // the capture motion plays.
                    StopAct();

                    if (IsMotionWait())
                    {
                        // モーション終了待ち
                    }
                    else
                    {
                        SetState(STATE.CAPTURE_WAIT);
                    }
                    break;

                case STATE.RELEASE:
                    StopAct();

                    if (IsMotionWait())
                    {
                        // モーション終了待ち
                    }
                    else
                    {
                        // Once the release motion ends, the angry motion plays at the current
                        // angry level. RELEASE_WAIT then waits for it before restarting the cycle
                        // from IDLE.
                        modelCtrl.SetMotionState_Angry(GetAngryLv());
                        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ANGRY);

                        SetState(STATE.RELEASE_WAIT);
                    }

                    break;
                case STATE.RELEASE_WAIT:
                    if (IsMotionWait())
                    {
                        // モーション終了待ち
                    }
                    else
                    {
                        SetAct(ACT_STATE.IDLE);
                        SetState(STATE.ACT);
                    }
                    break;
                case STATE.DEAD_ACT:
                    // Each DEAD_ACT frame keeps actions stopped, resets the speed-down rate to 1
                    // and keeps both colliders off while DeadAct moves the body. When DeadAct
                    // reports arrival, the BGM stops and the death motion plays.
                    StopAct();

                    UpdateAuraEffect();

                    SetSpeedDownRate(1.0f);

                    if (coll2dObj)
                    {
                        coll2dObj.SetActive(false);
                    }

                    if (hitCollObj)
                    {
                        hitCollObj.SetActive(false);
                    }

                    if (DeadAct())
                    {
                        AudioManager.Instance.StopBGM();

                        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.DEATH);

                        SetState(STATE.DEAD);
                    }

                    break;
                case STATE.DEAD:
                    // Dead is called only once the death motion is no longer being waited on.
                    if (IsMotionWait())
                    {
                        // モーション終了待ち
                    }
                    else
                    {
                        Dead();
                    }
                    break;
            }
        }

        /// <summary>
        /// 強制退場
        /// </summary>
        /// <returns>終了：true</returns>
        protected override bool DeadAct()
        {
            // The body is blown along deadDir and bounced off the stage edges. Each bounce clamps
            // the position to that edge, flips that axis of deadDir, and plays the BLOW_BOUND
            // motion, a collision effect and SE231.
            if (coll2dObj)
            {
                coll2dObj.SetActive(false);
            }

            if (hitCollObj)
            {
                hitCollObj.SetActive(false);
            }

            bool hitX = false;
            bool hitY = false;

            if (deadDir.x < 0)
            {
                // Only the edge the body is moving toward is tested, so a position still past an
                // edge while moving away does not bounce again.
                if (transform.position.x < Singleton<StageManager>.Instance.stageMinX)
                {
                    hitX = true;
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);

                    transform.position = new Vector3(Singleton<StageManager>.Instance.stageMinX, transform.position.y, transform.position.z);
                    deadDir.x = 1;

                    var effectPos = transform.position + Vector3.left * 2.5f;
                    EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, effectPos, Vector3.zero, Vector3.one);
                    AudioManager.Instance.PlaySE("SE231", transform.position.x);
                }
            }
            else if (deadDir.x > 0)
            {
                if (transform.position.x > Singleton<StageManager>.Instance.stageMaxX)
                {
                    hitX = true;
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);

                    transform.position = new Vector3(Singleton<StageManager>.Instance.stageMaxX, transform.position.y, transform.position.z);
                    deadDir.x = -1;

                    var effectPos = transform.position + Vector3.right * 2.5f;
                    EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, effectPos, Vector3.zero, Vector3.one);
                    AudioManager.Instance.PlaySE("SE231", transform.position.x);
                }
            }

            if (deadDir.y < 0)
            {
                // The floor bounce triggers 1 above stageMinY but places the body 3 above it.
                if (transform.position.y < Singleton<StageManager>.Instance.stageMinY + 1)
                {
                    hitY = true;
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);

                    transform.position = new Vector3(transform.position.x, Singleton<StageManager>.Instance.stageMinY + 3, transform.position.z);
                    deadDir.y = 1;

                    var effectPos = transform.position;
                    EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, effectPos, Vector3.zero, Vector3.one);
                    AudioManager.Instance.PlaySE("SE231", transform.position.x);
                }
            }
            else if (deadDir.y > 0)
            {
                // The ceiling bounce clamps to 1 below stageMaxY, and its effect plays 5 units
                // above the body.
                if (transform.position.y > Singleton<StageManager>.Instance.stageMaxY - 1)
                {
                    hitY = true;
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);

                    transform.position = new Vector3(transform.position.x, Singleton<StageManager>.Instance.stageMaxY - 1, transform.position.z);
                    deadDir.y = -1;

                    var effectPos = transform.position + Vector3.up * 5f;
                    EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, effectPos, Vector3.zero, Vector3.one);
                    AudioManager.Instance.PlaySE("SE231", transform.position.x);
                }
            }

            // From the fifth bounce on, deadDir is re-aimed at START every frame, and speed is
            // capped at dist / deltaTime so one frame cannot carry the body past START. For
            // example, dist 0.5 at 0.02 s per frame caps speed at 25. Within 1 unit, the body
            // stops and true is returned.
            if (deadBoundsCnt >= 5)
            {
                deadPos = moveTargetPos[(int)MOVE_TARGET.START];

                deadDir = deadPos - transform.position;

                float dist = Vector3.Distance(deadPos, transform.position);

                deadActSpeed = deadActSpeed > (dist / Time.deltaTime) ? (dist / Time.deltaTime) : deadActSpeed;

                if (dist <= 1.0f)
                {
                    rb.velocity = Vector2.zero;

                    return true;
                }
            }
            // 画面端でカウントを加算
            if (hitX || hitY)
            {
                // A frame that bounces on both axes still adds only one to the count.
                ++deadBoundsCnt;
            }
            // 移動
            if (rb)
            {
                // deadDir is normalized here, so deadActSpeed alone sets the speed.
                rb.velocity = deadDir.normalized * deadActSpeed;
            }

            return false;
        }

        /// <summary>
        /// モーションに渡すパラメータを設定
        /// </summary>
        protected override void SetMotionParam()
        {
            // Δｘ
            modelCtrl.SetMotionState_VelocityX(rb.velocity.x);
            // Δｙ
            modelCtrl.SetMotionState_VelocityY(rb.velocity.y);
            // 接地
            modelCtrl.SetMotionState_Ground(false);
            // 飛行フラグ
            modelCtrl.SetMotionState_Flying(true);
            // hp割合
            float hpRate = GetHPRate();
            // The HP parameter is sent to the animator only when the rate has changed since it was
            // last sent.
            if (motionHpRate != hpRate)
            {
                motionHpRate = hpRate;

                modelCtrl.SetMotionState_HP(motionHpRate);
            }
        }
        #region 行動状態関係の処理

        /// <summary>
        /// 次の行動状態取得
        /// </summary>
        private ACT_STATE GetNextAct()
        {
            // Actions cycle IDLE, SHOT, BOUND_ATTACK, IDLE; NONE and NUM also lead to IDLE.
            switch (actState)
            {
                case ACT_STATE.IDLE:
                    return ACT_STATE.SHOT;
                case ACT_STATE.SHOT:
                    return ACT_STATE.BOUND_ATTACK;
                case ACT_STATE.BOUND_ATTACK:
                    return ACT_STATE.IDLE;
            }

            return ACT_STATE.IDLE;
        }

        /// <summary>
        /// Called as the last step of each action coroutine. SetAct stops that same coroutine
        /// through StopAct, so nothing may follow this call inside a coroutine.
        /// </summary>
        private void SetNextAct()
        {
            SetAct(GetNextAct());
        }

        /// <summary>
        /// 行動停止
        /// </summary>
        private void StopAct()
        {
            // Tears down the current action: the model parent's rotation and scale are reset,
            // every action coroutine is stopped and the list cleared, and the action flags and
            // movement SE are reset.
            actState = ACT_STATE.NONE;
            modelParent.localRotation = Quaternion.identity;
            modelParent.localScale = Vector3.one;

            foreach (var actCoroutine in actCoroutineList)
            {
                StopCoroutine(actCoroutine);
            }
            actCoroutineList.Clear();

            isShotMot = false;

            // Collider state follows capture: both colliders are on when the boss is free and both
            // are off while it is captured in a bubble. The rush collider is always switched off.
            if (!isCapturedBubble)
            {
                if (coll2dObj)
                {
                    coll2dObj.SetActive(true);
                }

                if (hitCollObj)
                {
                    hitCollObj.SetActive(true);
                }
            }
            else
            {
                if (coll2dObj)
                {
                    coll2dObj.SetActive(false);
                }

                if (hitCollObj)
                {
                    hitCollObj.SetActive(false);
                }
            }

            if(boundHitCollObj)
            {
                boundHitCollObj.SetActive(false);
            }

            isTired = false;
            isDizzy = false;
            isSummon = false;

            isShotMot = false;

            AudioManager.Instance.StopSE(moveZSE);
        }

        /// <summary>
        /// 行動状態切り替え
        /// </summary>
        /// <param name="_actState"></param>
        private void SetAct(ACT_STATE _actState)
        {
            // StopAct runs first, so only the new action's coroutine remains in actCoroutineList.
            // The IDLE trigger resets the model before the new action starts.
            StopAct();

            actState = _actState;
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);

            switch (actState)
            {
                case ACT_STATE.IDLE:
                    AddActCoroutine(IdleActCoroutine());
                    break;
                case ACT_STATE.SHOT:
                    AddActCoroutine(TurnShotActCoroutine());
                    break;
                case ACT_STATE.BOUND_ATTACK:
                    AddActCoroutine(BoundAttackActCoroutine());
                    break;
            }
        }

        /// <summary>
        /// 行動コルーチン登録
        /// </summary>
        /// <param name="coMethod">登録する行動コルーチン</param>
        private void AddActCoroutine(System.Collections.IEnumerator coMethod)
        {
            // The same enumerator is stored so that StopAct can stop it later, or
            // ResumeActCoroutine can restart it.
            StartCoroutine(coMethod);
            actCoroutineList.Add(coMethod);
        }

        /// <summary>
        /// 行動コルーチン破棄
        /// </summary>
        /// <param name="coMethod">破棄する行動コルーチン</param>
        private void SubActCoroutine(System.Collections.IEnumerator coMethod)
        {
            // Stops one registered coroutine and drops it from the list, so later pause and resume
            // skip it.
            StopCoroutine(coMethod);
            actCoroutineList.Remove(coMethod);
        }

        /// <summary>
        /// 待機コルーチン処理
        /// </summary>
        /// <returns>終了待ち</returns>
        private System.Collections.IEnumerator IdleActCoroutine()
        {
            isHitMot = true;

            while (IsMotionWait())
            {
                yield return null;
            }

            // toLeft holds the squared distance to IDLE_R and toRight the distance to IDLE_L; the
            // boss heads to IDLE_R when that corner is at least as near. From (-5, 1), with
            // corners at (±15, 1), toLeft is 400 and toRight is 100, so it picks IDLE_L.
            float toLeft = (this.transform.position - moveTargetPos[(int)MOVE_TARGET.IDLE_R]).sqrMagnitude;
            float toRight = (this.transform.position - moveTargetPos[(int)MOVE_TARGET.IDLE_L]).sqrMagnitude;

            Vector3 targetpos = toLeft <= toRight ? moveTargetPos[(int)MOVE_TARGET.IDLE_R] : moveTargetPos[(int)MOVE_TARGET.IDLE_L];

            // The boss turns toward the target first, then moves. MoveTarget is polled each frame
            // until it reports arrival.
            SetTurn(targetpos);

            while (IsTurnWait())
            {
                yield return null;
            }

            while (!MoveTarget(targetpos, param.GetWalkSpeed() * GetAngrySpeedRate()))
            {
                yield return null;
            }

            // Before the next action, the boss turns toward the bottom center.
            SetTurn(moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]);

            while (IsTurnWait())
            {
                yield return null;
            }

            SetNextAct();
        }

        /// <summary>
        /// 銛を回転方向に打つコルーチン
        /// </summary>
        /// <returns>終了待ち</returns>
        private System.Collections.IEnumerator TurnShotActCoroutine()
        {
            // Waits for any shot left over from an earlier action before turning.
            while (isShotMot)
            {
                yield return null;
            }

            SetTurn(moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]);

            while (IsTurnWait() || isShotMot)
            {
                yield return null;
            }

            isHitMot = false;

            // Each of the six shots triggers ATTACK2, waits one frame before polling IsMotionWait,
            // and holds for shotWait seconds. It then triggers POST_ATTACK2 and waits for the
            // ATTACK2 animation event to clear isShotMot after spawning the tooth.
            for (int cnt = 0; cnt < shotCnt; cnt++)
            {
                isShotMot = true;

                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK2);

                yield return null;

                // 攻撃射出までに時間差
                while (IsMotionWait())
                {
                    yield return null;
                }

                float waitTimer = 0.0f;

                while (waitTimer < shotWait)
                {
                    waitTimer += Time.deltaTime;
                    yield return null;
                }

                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK2);

                while (isShotMot)
                {
                    yield return null;
                }

                isShotMot = false;
            }

            isHitMot = true;

            SetNextAct();
        }

        /// <summary>
        /// バウンド攻撃の準備
        /// </summary>
        /// <returns></returns>
        private System.Collections.IEnumerator BoundAttackActCoroutine()
        {
            // The boss turns to the bottom center, takes the PRE_ATTACK1 pose, and starts the
            // ATTACK1 motion. It then waits for the animation event before rushing.
            SetTurn(moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]);

            while (IsTurnWait())
            {
                yield return null;
            }

            isHitMot = false;

            // 攻撃開始ポーズ
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.PRE_ATTACK1);

            //銛を構えてから攻撃モーションまでに間をあける
            float waitTimer = 0.0f;

            // boundWait elapses before the motion-wait poll, so the pose lasts at least 2 seconds.
            while (waitTimer < boundWait)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            while (IsMotionWait())
            {
                yield return null;
            }

            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK1);

            // 突進開始待ち
            isRush = false;

            // isRush is set by the ATTACK1 animation event through ModelCtrlListener.
            while (isRush == false)
            {
                yield return null;
            }

            while (IsMotionWait())
            {
                yield return null;
            }

            // 突進開始
            if (coll2dObj)
            {
                // During the rush, the body collider stays on, the normal hit collider is off and
                // the rush collider is on.
                coll2dObj.SetActive(true);
            }
            if (hitCollObj)
            {
                hitCollObj.SetActive(false);
            }
            if (boundHitCollObj)
            {
                boundHitCollObj.SetActive(true);
            }

            // Speed is fixed once for all passes; direction follows the facing at each pass start.
            float speed = rushSpeed * GetAngrySpeedRate();
            Vector3 dir = isLeft ? Vector3.left : Vector3.right;

            // cnt drops only when MoveDir returns true. After each of the first two passes, the
            // boss turns toward the bottom center and rushes the way it then faces; after the
            // third, the loop ends without a turn. Every iteration yields, including the one that
            // completes a pass.
            for (int cnt = rushNum; cnt > 0; )
            {
                if (MoveDir(dir, speed))
                {
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK1);

                    if (--cnt > 0)
                    {
                        SetTurn(moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]);

                        while (IsTurnWait())
                        {
                            yield return null;
                        }

                        dir = isLeft ? Vector3.left : Vector3.right;
                    }
                }

                yield return null;
            }

            // A 0.1 second pause before the colliders return to their normal state.
            waitTimer = 0.0f;

            while (waitTimer < 0.1f)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            if (coll2dObj)
            {
                coll2dObj.SetActive(true);
            }
            if (hitCollObj)
            {
                hitCollObj.SetActive(true);
            }
            if (boundHitCollObj)
            {
                boundHitCollObj.SetActive(false);
            }

            // After the rush, the boss is dizzy for dizzyWait seconds, with the TIRED motion and
            // SE234.
            isHitMot = true;
            isDizzy = true;

            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.TIRED);

            AudioManager.Instance.PlaySE("SE234", transform.position.x);

            waitTimer = 0.0f;

            while (waitTimer < dizzyWait)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            isDizzy = false;

            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);

            // The boss turns back toward the bottom center before the cycle returns to IDLE.
            SetTurn(moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]);

            while (IsTurnWait())
            {
                yield return null;
            }

            SetNextAct();
        }

        #endregion
        #region 当たり判定

        /// <summary>
        /// Collider2D Trigger Enter 処理
        /// </summary>
        /// <param name="col"></param>
        private void OnTriggerEnter2D(Collider2D col)
        {
            // Only colliders with an attached Rigidbody2D are handled. The interface is looked up
            // on the rigidbody's GameObject, not on the collider's.
            if (col.attachedRigidbody == null)
            {
                return;
            }
            IHitAttackEnemy hitObj = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
            if (hitObj != null)
            {
                // The hit direction points from the boss toward the other body.
                hitObj.HitEnemyAttack(col.attachedRigidbody.transform.position - transform.position, DEATH_KIND.NORMAL);
            }
        }
        /// <summary>
        /// Collider2D Trigger Stay 処理
        /// </summary>
        /// <param name="col"></param>
        private void OnTriggerStay2D(Collider2D col)
        {
            // Stay repeats the same hit on every physics step while the bodies overlap.
            if (col.attachedRigidbody == null)
            {
                return;
            }
            IHitAttackEnemy hitObj = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
            if (hitObj != null)
            {
                hitObj.HitEnemyAttack( col.attachedRigidbody.transform.position - transform.position, DEATH_KIND.NORMAL);
            }
        }

        #endregion

        #region 外部公開

        /// <summary>
        /// pause設定
        /// </summary>
        void IPausableObject.Pause()
        {
            // Repeated calls are ignored. Only isPause changes, and in this class only UpdateProc
            // reads it.
            if (isPause)
            {
                return;
            }

            isPause = true;
        }

        /// <summary>
        /// resume設定
        /// </summary>
        void IPausableObject.Resume()
        {
            // Resume ignores calls when not paused, mirroring Pause.
            if (!isPause)
            {
                return;
            }

            isPause = false;
        }

        #endregion
    }
}
