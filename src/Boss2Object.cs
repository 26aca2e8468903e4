/*
 * Drives the stage-2 boss: a per-frame state machine in UpdateProc handles waiting, capture,
 * release and death, while one act coroutine at a time runs the current attack pattern. Acts cycle
 * idle, bouncing attack, then search beam, each coroutine calling SetNextAct when it finishes.
 * Every running act enumerator is recorded in actCoroutineList, so StopAct can cancel it and
 * OnDisable/OnEnable can suspend and restart it. Start must run before any act, because it builds
 * the nine movement points and attaches the beam and marker effects that the coroutines use. An
 * animation event sets isJumpAttack, and the bounce coroutine waits on that flag before each jump.
 */
using Live2D.Cubism.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx.Triggers;
using UniRx;
using DG.Tweening;


namespace LORNEREX
{
    /// <summary>
    /// ステージ2ボスオブジェクト
    /// </summary>
    public class Boss2Object : BossObject,IPausableObject
    {
        #region variable

        private const float shotWait = 1f;  // ショット終了後硬直
        private const float dizzyWait = 6f; // 疲れ終了時硬直

        /// <summary>
        /// NONE means no act coroutine is running; StopAct sets it and SetAct starts nothing for
        /// it.
        /// </summary>
        private enum ACT_STATE
        {
            NONE = 0,
            IDLE,       // 通常時(移動含む)
            SHOT,       // サーチショット
            BOUND_ATTACK,   // 飛び跳ね攻撃
            NUM
        }
        /// <summary>
        /// GetNextAct reads this to pick the following act, so it must hold the act that just
        /// finished when SetNextAct is called.
        /// </summary>
        private ACT_STATE actState = ACT_STATE.IDLE;


        #region ショット関連
        /// <summary>
        /// Speed at which the search marker slides toward its current target, multiplied by the
        /// anger speed rate.
        /// </summary>
        [SerializeField] private float serchAtkSpeed = 4f;
        #endregion

        /// <summary>
        /// A 3×3 grid of waypoints. NUM is declared before the alias entries, so it stays 9 and
        /// sizes moveTargetPos; the aliases reuse existing slots and add no entries.
        /// </summary>
        private enum MOVE_TARGET
        {
            LEFT_DOWN = 0,
            LEFT_MIDDLE,
            LEFT_UP,
            CENTER_DOWN,
            CENTER_MIDDLE,
            CENTER_UP,
            RIGHT_DOWN,
            RIGHT_MIDDLE,
            RIGHT_UP,
            NUM,

            IDLE_R = MOVE_TARGET.RIGHT_DOWN,
            IDLE_L = MOVE_TARGET.LEFT_DOWN,
            START = MOVE_TARGET.CENTER_MIDDLE,
            SHOT = MOVE_TARGET.CENTER_MIDDLE,
        }

        /// <summary>
        /// Filled once in InitMoveTarget and read by every act coroutine and by DeadAct.
        /// </summary>
        private Vector3[] moveTargetPos = new Vector3[(int)MOVE_TARGET.NUM];
        private List<Vector3> moveTargetList = new List<Vector3>();

        #region 飛び跳ね攻撃関連

        [SerializeField] private BossBoundAttack boundAttack;

        /// <summary>
        /// Passed to BossBoundAttack.AttackStart on each landing.
        /// </summary>
        private const float boundAtkTime = 0f;
        /// <summary>
        /// Seconds the bounce coroutine holds still after each landing shockwave before waiting on
        /// the landing motion.
        /// </summary>
        private const float boundAtkWait = 0.2f;

        /// <summary>
        /// Cleared just before the ATTACK1 motion is triggered and set again by ModelCtrlListener;
        /// the bounce coroutine does not leave the ground until it is set.
        /// </summary>
        private bool isJumpAttack = false;

        #endregion

        #region サーチ攻撃関連

        [SerializeField] private BossSerchAttack serchAttack;
        /// <summary>
        /// Effect instance created in Start and parented under serchAttack; OnDestroy hands it back
        /// with Return.
        /// </summary>
        private EffectObject serchAttackObj = null;
        [SerializeField] private BossSerchBeam serchBeam;
        private EffectObject serchBeamObj = null;
        /// <summary>
        /// Current world position of the search marker, moved a step toward the target each frame
        /// and pushed to serchAttack.
        /// </summary>
        private Vector3 serchAttackPos = new Vector3();
        
        private const float beamWait = 1f;    // ビーム時間
        /// <summary>
        /// Seconds of marker tracking. The re-aim pauses do not count toward it, so the attack runs
        /// longer than this.
        /// </summary>
        private const float serchTime = 15f;  // サーチ攻撃時間

        private const float serchTurnTime = 4f;    // 方向転換時間
        private const float serchTurnWait = 0.5f;   // 方向転換硬直

        #endregion

        /// <summary>
        /// Margins used in InitMoveTarget to keep the waypoints inside the stage edges.
        /// </summary>
        private const float size_x = 3.0f;  // X方向のサイズ(1に合わせる)
        private const float size_y = 6.0f;  // Y方向のサイズ(1に合わせる)

        #endregion


        #region Manager

        /// <summary>
        /// Stops the recorded act coroutines but keeps the list, so OnEnable can restart the same
        /// enumerators.
        /// </summary>
        private void OnDisable()
        {
            PauseActCoroutine();
        }

        private void OnEnable()
        {
            ResumeActCoroutine();
        }

        /// <summary>
        /// Iterates a copy of the list, so the loop stays valid even if the list changes while it
        /// runs.
        /// </summary>
        private void PauseActCoroutine()
        {
            foreach(var method in actCoroutineList.ToArray())
            {
                StopCoroutine(method);
            }
        }
        /// <summary>
        /// Restarting a stored IEnumerator continues it from its last yield rather than from the
        /// top. Working from a copy matters here, because a coroutine that runs on to SetNextAct
        /// clears and refills the list during StartCoroutine.
        /// </summary>
        private void ResumeActCoroutine()
        {
            foreach (var method in actCoroutineList.ToArray())
            {
                StartCoroutine(method);
            }
        }

        /// <summary>
        /// InitMoveTarget runs first, because it sets the position and move ranges that the rest of
        /// setup and the acts rely on.
        /// </summary>
        private void Start()
        {
            InitMoveTarget();
            Init();

            // サーチ攻撃エフェクト設定
            serchAttackObj = EffectManager.Instance.Play(EffectManager.EFFECT_ID._079_BOSS2_BEAM_HIT, EffectManager.PLAY_ID.PLAY_ID_1, false);
            // If the effect could not be obtained, the search attack gets no object and no effect
            // is attached.
            if(serchAttackObj)
            {
                serchAttackObj.transform.parent = serchAttack.transform;
                serchAttackObj.transform.localScale = Vector3.one;
                serchAttackObj.transform.localPosition = Vector3.zero;
                serchAttackObj.transform.localRotation = Quaternion.identity;
                serchAttack.SetObj(serchAttackObj);             
            }
            

            // サーチビーム攻撃エフェクト設定
            serchBeamObj = EffectManager.Instance.Play(EffectManager.EFFECT_ID._097_BOSS2_BEAM, EffectManager.PLAY_ID.PLAY_ID_1, false);
            if(serchBeamObj)
            {
                serchBeamObj.transform.parent = serchBeam.transform;
                serchBeamObj.transform.localScale = Vector3.one;
                serchBeamObj.transform.localPosition = Vector3.zero;
                // The beam effect is turned 180° about Y relative to its parent.
                serchBeamObj.transform.localRotation = Quaternion.Euler(new Vector3(0f, 180f));
                serchBeam.SetObj(serchBeamObj);
            }

            // UpdateProc is driven by a UniRx update stream that ends when the GameObject is
            // destroyed, not by Unity's Update message.
            this.UpdateAsObservable()
                .Subscribe(_ => UpdateProc())
                .AddTo(this.gameObject);
        }

        /// <summary>
        /// Returns both effect instances, then releases the model and cancels any running act.
        /// </summary>
        private void OnDestroy()
        {
            if(serchAttackObj)
            {
                serchAttackObj.Return();
            }
            if(serchBeamObj)
            {
                serchBeamObj.Return();
            }
            ReturnModel();
            StopAct();
        }

        /// <summary>
        /// Sets the take-off flag only when IsEnableShot allows it; otherwise the bounce coroutine
        /// keeps waiting on the next ATTACK1 event.
        /// </summary>
        protected override void ModelCtrlListener(AnimationEvent.ActionInfo info)
        {
            switch (info._actionType)
            {
                case AnimationEvent.ACTION_TYPE.ATTACK1:
                    if (IsEnableShot())
                    {
                        isJumpAttack = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Example: with stageMinX −20, stageMaxX 20 and stageMaxY 20, X runs from −17 to 17 with
        /// centre 0. Y runs from 1 to 11 with middle 6. The UP row sits at 11 − 5 = 6, and the
        /// MIDDLE side points are pulled 4 units inward.
        /// </summary>
        private void InitMoveTarget()
        {
            #region 移動ポイントの作成
            moveRangeLeft = StageManager.Instance.stageMinX + size_x;
            moveRangeRight = StageManager.Instance.stageMaxX - size_x;
            moveRangeBottom = 1f;
            moveRangeTop = StageManager.Instance.stageMaxY - size_y - 3f;

            float moveRangeChunkX = (moveRangeLeft + moveRangeRight) * 0.5f;
            float moveRangeChunkY = (moveRangeBottom + moveRangeTop) * 0.5f;

            moveTargetPos[(int)MOVE_TARGET.LEFT_DOWN] = new Vector3(moveRangeLeft, moveRangeBottom);
            moveTargetPos[(int)MOVE_TARGET.LEFT_MIDDLE] = new Vector3(moveRangeLeft + 4f, moveRangeChunkY);
            moveTargetPos[(int)MOVE_TARGET.LEFT_UP] = new Vector3(moveRangeLeft, moveRangeTop - 5f);
            moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN] = new Vector3(moveRangeChunkX, moveRangeBottom);
            moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE] = new Vector3(moveRangeChunkX, moveRangeChunkY);
            moveTargetPos[(int)MOVE_TARGET.CENTER_UP] = new Vector3(moveRangeChunkX, moveRangeTop - 5f);
            moveTargetPos[(int)MOVE_TARGET.RIGHT_DOWN] = new Vector3(moveRangeRight, moveRangeBottom);
            moveTargetPos[(int)MOVE_TARGET.RIGHT_MIDDLE] = new Vector3(moveRangeRight - 4f, moveRangeChunkY);
            moveTargetPos[(int)MOVE_TARGET.RIGHT_UP] = new Vector3(moveRangeRight, moveRangeTop - 5f);

            // The boss begins at CENTER_MIDDLE, the START alias.
            transform.localPosition = moveTargetPos[(int)MOVE_TARGET.START];
            #endregion
        }

        #region 更新処理

        /// <summary>
        /// Unity's overloaded == returns true for a destroyed object, so an update delivered after
        /// destruction is ignored here.
        /// </summary>
        private void UpdateProc()
        {
            if (this == null)
                return;
            // Pause only sets this flag; the act coroutines are not stopped by it.
            if (isPause)
                return;

            // Stops the movement SE once the stage has left GAME while the playback is not Removed.
            if (StageManager.Instance.GetState() != StageManager.FSM_STATE.GAME && moveZSE.status != CriAtomExPlayback.Status.Removed)
            {
                AudioManager.Instance.StopSE(moveZSE);
            }

            switch (GetState())
            {
                // Once the entry motion ends, the inherited waitTimer counts down. After it runs
                // out, the idle act begins on the first frame the player is ready. Colliders are
                // re-enabled every frame in this state.
                case STATE.ACT_WAIT:        // 行動開始待ち
                    if (!IsMotionWait())
                    {
                        UpdateAuraEffect();

                        if (waitTimer > 0f)
                        {
                            waitTimer -= Time.deltaTime;
                        }
                        else
                        {
                            if (PlayerManager.Instance.IsReady())
                            {
                                SetAct(ACT_STATE.IDLE);
                                isHitMot = true;
                                SetState(STATE.ACT);
                            }
                        }
                        if (coll2dObj)
                        {
                            coll2dObj.SetActive(true);
                        }
                        if (hitCollObj)
                        {
                            hitCollObj.SetActive(true);
                        }
                        SetBossReady();     // ボスのHPUIの準備完了
                    }
                    break;
                case STATE.ACT:         // 行動
                    ActUpdateBase();
                    // While held in a bubble the boss is pinned to its local origin with identity
                    // scale and rotation, and no ground or ceiling checks are made.
                    if (!isCapturedBubble)
                    {
                        isGround = IsGround();
                        isCeil = IsCeil();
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
                // StopAct runs every frame while the capture motion plays, so no act coroutine can
                // start until CAPTURE_WAIT.
                case STATE.CAPTURE:     // 捕獲直後
                    StopAct();
                    if (!IsMotionWait())
                    {
                        SetState(STATE.CAPTURE_WAIT);
                    }
                    break;
                case STATE.RELEASE:     // 開放直後
                    StopAct();
                    if (!IsMotionWait())
                    {
                        // The anger level is pushed to the model before the ANGRY trigger, so the
                        // release motion reflects the current level.
                        modelCtrl.SetMotionState_Angry(GetAngryLv());
                        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ANGRY);
                        SetState(STATE.RELEASE_WAIT);
                    }
                    break;
                case STATE.RELEASE_WAIT:    // 開放条件達成
                    if (!IsMotionWait())
                    {
                        SetAct(ACT_STATE.IDLE);
                        SetState(STATE.ACT);
                    }
                    break;
                // Collisions stay off and DeadAct steers the body each frame. When it reports
                // arrival at the centre, BGM stops and the death motion plays.
                case STATE.DEAD_ACT:    // ボス討伐時演出
                    StopAct();
                    UpdateAuraEffect();

                    SetSpeedDownRate(1f);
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

                // Dead is called only after the death motion has finished.
                case STATE.DEAD:    // ボス討伐
                    if (!IsMotionWait())
                    {
                        Dead();
                    }
                    break;
            }
        }

        /// <summary>
        /// 死亡演出
        /// </summary>
        /// <returns></returns>
        protected override bool DeadAct()
        {
            // DeadAct sends the body flying along deadDir and reflects it off the stage edges,
            // with an impact effect and sound at each hit. From the fifth bounce it heads for
            // CENTER_MIDDLE instead. The floor bounce is placed 3 units above stageMinY, so it
            // does not trigger again on the next frame.
            if (coll2dObj)
            {
                coll2dObj.SetActive(false);
            }
            if (hitCollObj)
            {
                hitCollObj.SetActive(false);
            }

            bool isHitX = false;
            bool isHitY = false;

            if (deadDir.x < 0f && transform.position.x < StageManager.Instance.stageMinX)
            {
                isHitX = true;
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);

                transform.position = new Vector3(StageManager.Instance.stageMinX, transform.position.y, transform.position.z);
                deadDir.x = 1f;
                var pos = transform.position + Vector3.left * 2.5f;
                EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, pos, Vector3.zero, Vector3.one, false);
                AudioManager.Instance.PlaySE("SE231", transform.position.x);
            }
            else if (deadDir.x > 0f && transform.position.x > StageManager.Instance.stageMaxX)
            {
                isHitX = true;
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);

                transform.position = new Vector3(StageManager.Instance.stageMaxX, transform.position.y, transform.position.z);
                deadDir.x = -1f;
                var pos = transform.position + Vector3.right * 2.5f;
                EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, pos, Vector3.zero, Vector3.one, false);
                AudioManager.Instance.PlaySE("SE231", transform.position.x);
            }

            if (deadDir.y < 0f && transform.position.y < StageManager.Instance.stageMinY + 1f)
            {
                isHitY = true;
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);

                transform.position = new Vector3(transform.position.x, StageManager.Instance.stageMinY + 3f, transform.position.z);
                deadDir.y = 1f;
                var pos = transform.position;
                EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, pos, Vector3.zero, Vector3.one, false);
                AudioManager.Instance.PlaySE("SE231", transform.position.x);
            }
            else if (deadDir.y > 0f && transform.position.y > StageManager.Instance.stageMaxY - 1f)
            {
                isHitY = true;
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);

                transform.position = new Vector3(transform.position.x, StageManager.Instance.stageMaxY - 1f, transform.position.z);
                deadDir.y = -1f;
                var pos = transform.position + Vector3.up * 5f;
                EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, pos, Vector3.zero, Vector3.one, false);
                AudioManager.Instance.PlaySE("SE231", transform.position.x);
            }

            // The speed is capped at distance / deltaTime so one frame cannot overshoot the
            // centre. Example: 0.5 units left at deltaTime 0.02 caps the speed at 25. Arrival
            // within 1 unit stops the body and returns true.
            if (deadBoundsCnt >= 5)     // 最後に中央に移動する演出に切り替え
            {
                deadPos = moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE];
                deadDir = deadPos - transform.position;
                float len = Vector3.Distance(deadPos, transform.position);
                deadActSpeed = (deadActSpeed > len / Time.deltaTime) ? len / Time.deltaTime : deadActSpeed;

                if (len <= 1.0f)
                {
                    rb.velocity = Vector2.zero;
                    return true;
                }
            }
            // One count is added even when an X and a Y edge are hit on the same frame.
            if (isHitX | isHitY)
            {
                deadBoundsCnt++;
            }
            if (rb)
            {
                rb.velocity = deadDir.normalized * deadActSpeed;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// The boss is always reported to the model as flying and off the ground. The HP rate is
        /// sent only when it changes.
        /// </summary>
        protected override void SetMotionParam()
        {
            modelCtrl.SetMotionState_VelocityX(rb.velocity.x);
            modelCtrl.SetMotionState_VelocityY(rb.velocity.y);
            modelCtrl.SetMotionState_Ground(false);
            modelCtrl.SetMotionState_Flying(true);

            float hpRate = GetHPRate();
            if (motionHpRate != hpRate)
            {
                motionHpRate = hpRate;
                modelCtrl.SetMotionState_HP(motionHpRate);
            }
        }

        #region 行動遷移関連


        /// <summary>
        /// Fixed cycle: IDLE → BOUND_ATTACK → SHOT → IDLE. Any other value restarts at IDLE.
        /// </summary>
        private ACT_STATE GetNextAct()
        {
            switch (actState)
            {
                case ACT_STATE.IDLE:
                    return ACT_STATE.BOUND_ATTACK;
                case ACT_STATE.BOUND_ATTACK:
                    return ACT_STATE.SHOT;
                case ACT_STATE.SHOT:
                    return ACT_STATE.IDLE;
                default:
                    return ACT_STATE.IDLE;
            }
        }

        private void SetNextAct()
        {
            SetAct(GetNextAct());
        }

        /// <summary>
        /// Clears every act coroutine and resets the act flags. Collisions are restored unless the
        /// boss is held in a bubble, in which case they are forced off. Every act change goes
        /// through here.
        /// </summary>
        private void StopAct()
        {
            actState = ACT_STATE.NONE;

            modelParent.localRotation = Quaternion.identity;
            modelParent.localScale = Vector3.one;

            foreach (var method in actCoroutineList)
            {
                StopCoroutine(method);
            }
            actCoroutineList.Clear();

            isShotMot = false;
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
            isTired = false;
            isDizzy = false;
            isSummon = false;
            isShotMot = false;

            // 移動SEを止める
            AudioManager.Instance.StopSE(moveZSE);
        }

        /// <summary>
        /// Calling StopAct first ensures only one act coroutine is running. NONE and NUM start
        /// nothing.
        /// </summary>
        private void SetAct(ACT_STATE _actState)
        {
            StopAct();
            actState = _actState;
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);

            switch (actState)
            {
                case ACT_STATE.IDLE:
                    AddActCoroutine(IdleActCoroutine());
                    break;
                case ACT_STATE.SHOT:
                    AddActCoroutine(SerchShotActCoroutine());
                    break;
                case ACT_STATE.BOUND_ATTACK:
                    AddActCoroutine(BoundAttackActCoroutine());
                    break;
            }
        }

        #region コルーチン

        /// <summary>
        /// StartCoroutine runs the body up to its first yield before returning, so a coroutine that
        /// never yields would finish before it is added to the list.
        /// </summary>
        private void AddActCoroutine(IEnumerator coMethod)
        {
            StartCoroutine(coMethod);
            actCoroutineList.Add(coMethod);
        }

        /// <summary>
        /// Stops a single act coroutine and removes it from the list, leaving the others running.
        /// </summary>
        private void SubActCoroutine(IEnumerator coMethod)
        {
            StopCoroutine(coMethod);
            actCoroutineList.Remove(coMethod);
        }

        /// <summary>
        /// 待機
        /// </summary>
        /// <returns></returns>
        private IEnumerator IdleActCoroutine()
        {
            // Deferring the body by a frame lets AddActCoroutine record this enumerator before the
            // coroutine does anything.
            yield return null;

            isHitMot = true;

            while (IsMotionWait())
            {
                yield return null;
            }
            
            // Turns toward CENTER_MIDDLE and flies there at walk speed scaled by anger, then hands
            // off to the next act.
            var targetpos = moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE];
            SetTurn(targetpos);
            while (IsTurnWait())
            {
                yield return null;
            }
            
            while (!MoveTarget(targetpos, param.GetWalkSpeed() * GetAngrySpeedRate()))
            {
                yield return null;
            }

            SetTurn(moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE]);
            while (IsTurnWait())
            {
                yield return null;
            }
            
            SetNextAct();
        }

        /// <summary>
        /// 縦ビーム抜けながらサーチ攻撃
        /// </summary>
        /// <returns></returns>
        private IEnumerator SerchShotActCoroutine()
        {
            // Sequence: rise in Z while flying to the centre with collisions off, charge, fire the
            // beam at the nearest player, track with the marker, then drop exhausted and
            // vulnerable before the next act.
            while (isShotMot)
            {
                yield return null;
            }

            var targetpos = moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE];
            SetTurn(targetpos);
            while (IsTurnWait())
            {
                yield return null;
            }

            // 構え
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.PRE_ATTACK2);
            if (coll2dObj)
            {
                coll2dObj.SetActive(false);
            }
            if (hitCollObj)
            {
                hitCollObj.SetActive(false);
            }

            // The model's starting Z is saved so the tired phase can bring it back down to the
            // same depth.
            float posZ = modelParent.localPosition.z;

            bool move = true;
            bool moveZ = true;

            // The XY move and the Z rise run in parallel. The loop ends only when both report
            // done, and each stops being called once it has finished.
            while (move | moveZ)
            {
                if (move && MoveTarget(targetpos, param.GetWalkSpeed() * GetAngrySpeedRate()))
                {
                    move = false;
                }

                if (moveZ && MovePosZ(posZ, 5f, 2f, 1f))
                {
                    moveZ = false;
                }

                yield return null;
            }

            while (IsMotionWait())
            {
                yield return null;
            }

            // 少し溜める
            float waitTimer = 0f;
            while(waitTimer < beamWait)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            // 攻撃
            modelCtrl.SetMotionTriggerWithFace(ModelController.MOTION_TRIGGER.ATTACK2, ModelController.FACE.FRONT);

            while (IsMotionWait())
            {
                yield return null;
            }

            // ビーム発射、サーチ攻撃のポジション取得
            Vector3 targetPos = PlayerManager.Instance.GetNearPlayerPos(transform.position);
            serchAttackPos = targetPos;
            if(serchBeam)
            {
                serchBeam.AttackStart();
            }
            if(serchAttack)
            {
                serchAttack.SetPos(serchAttackPos);
            }
            float length = 0f;
            waitTimer = 0f;
            // The beam grows linearly over beamWait. At 0.25 s its length is 0.25, and it is
            // clamped and then set to exactly 1 after the loop.
            while(waitTimer < beamWait)
            {
                waitTimer += Time.deltaTime;
                length = waitTimer / beamWait;
                if (length > 1f)
                    length = 1f;
                serchBeam.SetLength(length);
                yield return null;
            }
            serchBeam.SetLength(1f);

            // サーチ攻撃開始
            if (serchAttack)
            {
                serchAttack.AttackStart(serchAttackPos);
            }
            // Tracking does not begin until the marker reports it is awake.
            while (serchAttack && !serchAttack.IsWakeUp())
            {
                yield return null;
            }


            float turnTimer = 0f;
            float turnWaitTimer = 0f;
            targetPos = PlayerManager.Instance.GetNearPlayerPos(transform.position);
            // サーチ中

            waitTimer = 0f;
            // The marker follows the player's position as sampled at the last re-aim. After more
            // than serchTurnTime of movement it freezes for serchTurnWait and then re-samples.
            // Over 15 s that gives re-aims at about 4, 8 and 12 s, adding about 1.5 s of pauses.
            while (waitTimer < serchTime)
            {
                if(turnTimer > serchTurnTime)
                {
                    turnWaitTimer = 0f;
                    while (turnWaitTimer < serchTurnWait)
                    {
                        turnWaitTimer += Time.deltaTime;
                        yield return null;
                    }
                    targetPos = PlayerManager.Instance.GetNearPlayerPos(transform.position);
                    turnTimer = 0f;
                }
                MoveTarget(ref serchAttackPos, targetPos, GetAngrySpeedRate() * serchAtkSpeed);
                if (serchAttack)
                {
                    serchAttack.SetPos(serchAttackPos);
                }

                waitTimer += Time.deltaTime;
                turnTimer += Time.deltaTime;
                yield return null;
            }

            if(serchAttack)
            {
                serchAttack.AttackEnd();
            }
            if(serchBeam)
            {
                serchBeam.AttackEnd();
            }

            // 攻撃終了
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK2);

            while (IsMotionWait())
            {
                yield return null;
            }

            // The tired phase waits for the marker to stop reporting awake.
            while (serchAttack && serchAttack.IsWakeUp())
            {
                yield return null;
            }

            // その場で被弾状態モーション
            isHitMot = true;
            isTired = true;

            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.TIRED);

            move = true;
            moveZ = true;

            while (move | moveZ)
            {
                // Collisions come back as soon as the model has returned to its original Z, even
                // while the downward move is still running.
                if (moveZ && MovePosZ(5f, posZ, 0.5f, 1f))
                {
                    if (coll2dObj)
                    {
                        coll2dObj.SetActive(true);
                    }
                    if (hitCollObj)
                    {
                        hitCollObj.SetActive(true);
                    }
                    moveZ = false;
                }
                // The boss moves downward until MoveDir reports done. This runs alongside the Z
                // return.
                if (move && MoveDir(Vector3.down, param.GetWalkSpeed() * GetAngrySpeedRate()))
                {
                    move = false;
                }

                yield return null;
            }

            waitTimer = 0f;
            // The boss stays exhausted for dizzyWait, 6 s, before the next act.
            while(waitTimer < dizzyWait)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            isTired = false;

            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);

            SetNextAct();
            yield break;
        }

        /// <summary>
        /// 飛び跳ね攻撃
        /// </summary>
        /// <returns></returns>
        private IEnumerator BoundAttackActCoroutine()
        {
            yield return null;

            // The boss heads to the upper corner on the side away from the nearest player. If the
            // player is to the left (negative X direction), it goes to RIGHT_UP.
            var targetpos = PlayerManager.Instance.GetNearPlayerDir(transform.position).x < 0f ? moveTargetPos[(int)MOVE_TARGET.RIGHT_UP] : moveTargetPos[(int)MOVE_TARGET.LEFT_UP];
            SetTurn(targetpos);
            while (IsTurnWait())
            {
                yield return null;
            }

            while (!MoveTarget(targetpos, param.GetWalkSpeed() * GetAngrySpeedRate()))
            {
                yield return null;
            }

            SetTurn(moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE]);
            while (IsTurnWait())
            {
                yield return null;
            }

            // 初回ジャンプ
            int cnt = 0; // 飛び跳ね回数
            float speedX = 0f;
            float speedY = 0f;
            bool isFall = false;
            bool isWall = false;
            bool isTurn = false;
            float waitTimer = 0f;

            // 下に移動(最初は必ず下に移動)
            speedX = 0f;
            speedY = 0f;

            // The rigidbody velocity is zeroed and the transform is moved by hand, with gravity
            // capped at the jump speed. The Y position is then snapped exactly to the floor.
            while (!IsPosOutOfMoveBottom(new Vector3(speedX, speedY)))
            {
                speedY -= param.GetJumpGravity() * Time.deltaTime;
                if (speedY <= -param.GetJumpSpeedY())
                {
                    speedY = -param.GetJumpSpeedY();
                }
                rb.velocity = Vector2.zero;
                transform.position += new Vector3(speedX, speedY) * Time.deltaTime;

                yield return null;
            }
            transform.position = new Vector3(transform.position.x, moveRangeBottom);
            speedY = 0f;
            rb.velocity = new Vector2(speedX, speedY);

            // 着地
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK1);

            // 攻撃開始
            if (boundAttack)
            {
                // The shockwave component is moved to the landing point before it starts.
                boundAttack.transform.position = transform.position;
                boundAttack.AttackStart(boundAtkTime);
            }

            waitTimer = boundAtkWait;

            while (waitTimer > 0f)
            {
                waitTimer -= Time.deltaTime;
                yield return null;
            }


            // 攻撃終了
            while (modelCtrl.IsMotionWait())
            {
                yield return null;
            }

            // ジャンプ
            isJumpAttack = false;
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK1);
            // The jump launches on the ATTACK1 animation event rather than a timer, so the
            // take-off lines up with the motion. The horizontal direction comes from isLeft.
            while (!isJumpAttack)
            {
                yield return null;
            }
            speedX = isLeft ? -param.GetJumpSpeedX() : param.GetJumpSpeedX();
            speedY = param.GetJumpSpeedY();

            // There are eight more landings, each followed by another jump. The last jump finishes
            // in the fall loop below, so a full run has 10 landings in total, counting the first
            // drop.
            while (cnt < 8)
            {
                // Past the outer waypoint X, horizontal speed is zeroed. Within half of GetJumpH
                // of it, the boss turns at the next landing. Both flags clear only once the boss
                // is back in the middle band.
                if ((isLeft && transform.position.x < moveTargetPos[(int)MOVE_TARGET.LEFT_DOWN].x) || (!isLeft && transform.position.x > moveTargetPos[(int)MOVE_TARGET.RIGHT_DOWN].x))
                {
                    speedX = 0f;
                    isWall = true;
                }
                else if ((isLeft && transform.position.x < moveTargetPos[(int)MOVE_TARGET.LEFT_DOWN].x + param.GetJumpH() * 0.5f)
                         || (!isLeft && transform.position.x > moveTargetPos[(int)MOVE_TARGET.RIGHT_DOWN].x - param.GetJumpH() * 0.5f))
                {
                    isTurn = true;
                }
                else
                {
                    isTurn = false;
                    isWall = false;
                }

                // Once the predicted position leaves the bottom of the range, the boss is treated
                // as landed only when falling. While rising from the floor the check is ignored,
                // so the take-off frame does not count as a landing.
                if (!IsPosOutOfMoveBottom(new Vector3(speedX, speedY)))
                {
                    isFall = true;
                }
                else if (speedY <= 0f)
                {
                    isFall = false;
                    speedX = 0f;
                    speedY = 0f;
                    transform.position = new Vector3(transform.position.x, moveRangeBottom);
                    rb.velocity = new Vector2(speedX, speedY);

                    // 着地
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK1);

                    // 攻撃開始
                    if (boundAttack)
                    {
                        boundAttack.transform.position = transform.position;
                        boundAttack.AttackStart(boundAtkTime);
                    }

                    waitTimer = boundAtkWait;

                    while (waitTimer > 0f)
                    {
                        waitTimer -= Time.deltaTime;
                        yield return null;
                    }


                    // 攻撃終了
                    while (modelCtrl.IsMotionWait())
                    {
                        yield return null;
                    }

                    // At an edge, the boss turns toward CENTER_DOWN before jumping again.
                    if(isWall | isTurn)
                    {
                        SetTurn(moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]);
                        while (IsTurnWait())
                        {
                            yield return null;
                        }
                    }

                    isJumpAttack = false;

                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK1);
                    while (!isJumpAttack)
                    {
                        yield return null;
                    }
                    speedX = isLeft ? -param.GetJumpSpeedX() : param.GetJumpSpeedX();
                    speedY = param.GetJumpSpeedY();

                    cnt++;
                }

                if (isFall)
                {
                    speedY -= param.GetJumpGravity() * Time.deltaTime;
                    if (speedY <= -param.GetJumpSpeedY())
                    {
                        speedY = -param.GetJumpSpeedY();
                    }
                }
                rb.velocity = Vector2.zero;
                transform.position += new Vector3(speedX, speedY) * Time.deltaTime;
                yield return null;
            }

            // Completes the final jump's arc, then does one last landing and shockwave before
            // moving on.
            while (!IsPosOutOfMoveBottom(new Vector3(speedX, speedY)))
            {
                speedY -= param.GetJumpGravity() * Time.deltaTime;
                if (speedY <= -param.GetJumpSpeedY())
                {
                    speedY = -param.GetJumpSpeedY();
                }
                rb.velocity = Vector2.zero;
                transform.position += new Vector3(speedX, speedY) * Time.deltaTime;

                yield return null;
            }
            speedX = 0f;
            speedY = 0f;
            transform.position = new Vector3(transform.position.x, moveRangeBottom);
            rb.velocity = new Vector2(speedX, speedY);

            // 着地
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK1);

            // 攻撃開始
            if (boundAttack)
            {
                boundAttack.transform.position = transform.position;
                boundAttack.AttackStart(boundAtkTime);
            }

            waitTimer = 0f;

            while (waitTimer > 0f)
            {
                waitTimer -= Time.deltaTime;
                yield return null;
            }


            // 攻撃終了
            while (modelCtrl.IsMotionWait())
            {
                yield return null;
            }

            // 別の行動に遷移
            SetNextAct();

            yield break;
        }

        #endregion

        #endregion

        #region 衝突判定
        /// <summary>
        /// Any rigidbody with an IHitAttackEnemy component is told it was hit, with the vector from
        /// the boss to that body. This fires on first contact and again on every frame of contact
        /// through OnTriggerStay2D.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D col)
        {
            if (col.attachedRigidbody == null)
            {
                return;
            }
            var hitAttackEnemy = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
            if (hitAttackEnemy != null)
            {
                hitAttackEnemy.HitEnemyAttack(col.attachedRigidbody.transform.position - transform.position);
            }
        }

        private void OnTriggerStay2D(Collider2D col)
        {
            if (col.attachedRigidbody == null)
            {
                return;
            }
            var hitAttackEnemy = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
            if (hitAttackEnemy != null)
            {
                hitAttackEnemy.HitEnemyAttack(col.attachedRigidbody.transform.position - transform.position);
            }
        }
        #endregion

        /// <summary>
        /// Sets only the flag that UpdateProc checks; pausing twice has no extra effect.
        /// </summary>
        void IPausableObject.Pause()
        {
            if (isPause)
            {
                return;
            }
            isPause = true;
            return;
        }

        /// <summary>
        /// Clears the pause flag so UpdateProc resumes on the next frame.
        /// </summary>
        void IPausableObject.Resume()
        {
            if (!isPause)
            {
                return;
            }
            isPause = false;
            return;
        }

        #endregion
    }
}
