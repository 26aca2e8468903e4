/*
 * Runs a boss enemy that repeats three behaviours in order: a move to the nearer bottom corner, a
 * volley of tooth shots, and a charging bound attack followed by a dizzy pause. Each behaviour is
 * a coroutine whose enumerator is kept in actCoroutineList, so StopAct, OnDisable and OnEnable can
 * stop or resume it. A per-frame subscription calls UpdateProc, which drives the base state
 * machine (wait, act, capture, release, death) and starts the cycle once the player is ready.
 * Animation events come back through ModelCtrlListener: they set isRush and clear isShotMot, which
 * the attack coroutines wait on. Positions come from a 3x3 grid built once from the stage bounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace LORNEREX
{
    public class Boss1Object : BossObject, IPausableObject
    {
        /// <summary>
        /// The act cycle. GetNextAct rotates IDLE to SHOT to BOUND_ATTACK and back to IDLE. StopAct
        /// sets NONE while no act coroutine runs.
        /// </summary>
        enum ACT_STATE
        {
            NONE = 0,
            IDLE,
            SHOT,
            BOUND_ATTACK,

            NUM
        }

        /// <summary>
        /// Indexes into moveTargetPos as a 3x3 grid: left, center, then right columns, each with
        /// down, middle and up rows. NUM sizes the array. The names after it reuse grid cells; for
        /// example, IDLE_R equals RIGHT_DOWN, which is index 6.
        /// </summary>
        enum MOVE_TARGET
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
            IDLE_R = RIGHT_DOWN,
            IDLE_L = LEFT_DOWN,
            START = CENTER_MIDDLE,
            SHOT_LEFT = LEFT_DOWN,
            SHOT_RIGHT = RIGHT_DOWN,
        }

        ACT_STATE actState = ACT_STATE.IDLE;
        /// <summary>
        /// Filled by InitMoveTarget during Start. Every act coroutine reads its targets and facing
        /// points from here.
        /// </summary>
        Vector3[] moveTargetPos = new Vector3[(int)MOVE_TARGET.NUM];
        List<Vector3> moveTargetList = new List<Vector3>();

        /// <summary>
        /// Seconds waited between each shot's wind-up and its firing motion.
        /// </summary>
        private const float shotWait = 2.0f;
        /// <summary>
        /// Shots fired per SHOT act. With shotWait, the volley waits at least 8 seconds in its
        /// timers alone.
        /// </summary>
        private const int shotCnt = 4;
        private const float shotSpeedRate = 1.2f;
        /// <summary>
        /// Seconds of PRE_ATTACK1 wind-up before the bound charge.
        /// </summary>
        private const float boundWait = 4.0f;
        /// <summary>
        /// Seconds the boss stays dizzy after a charge ends.
        /// </summary>
        private const float dizzyWait = 6.0f;

        /// <summary>
        /// Collider object used only during the bound charge. Start, StopAct and the end of the
        /// charge switch it off.
        /// </summary>
        [SerializeField]
        protected GameObject boundHitCollObj;

        /// <summary>
        /// Set false just before the ATTACK1 trigger and set true by the ATTACK1 animation event.
        /// BoundAttackActCoroutine waits on it before charging.
        /// </summary>
        private bool isRush = false;

        /// <summary>
        /// Margins that shrink the stage bounds in InitMoveTarget. DeadAct also uses size_x as the
        /// height kept above the floor after a bounce.
        /// </summary>
        private const float size_x = 3.0f;
        private const float size_y = 6.0f;

        /// <summary>
        /// Stops the act coroutines but leaves their enumerators in the list, so OnEnable can
        /// resume them from where they yielded.
        /// </summary>
        private void OnDisable()
        {
            PauseActCoroutine();
        }

        private void OnEnable()
        {
            ResumeActCoroutine();
        }

        void PauseActCoroutine()
        {
            foreach (var coReq in actCoroutineList.ToArray())
            {
                StopCoroutine(coReq);
            }
        }

        /// <summary>
        /// Restarting an enumerator with StartCoroutine continues it from its last yield.
        /// </summary>
        void ResumeActCoroutine()
        {
            // StartCoroutine runs the enumerator up to its next yield at once. If that step
            // reaches SetNextAct, StopAct clears the list, so iterating a snapshot avoids
            // modifying the collection being looped over.
            foreach (var coReq in actCoroutineList.ToArray())
            {
                StartCoroutine(coReq);
            }
        }

        /// <summary>
        /// The bound collider starts off. Then the grid is built, which also places the boss at
        /// START, before the base Init runs.
        /// </summary>
        void Start()
        {
            if (boundHitCollObj)
            {
                boundHitCollObj.SetActive(false);
            }

            InitMoveTarget();

            // 初期化
            Init();

            // モデル位置調整
            modelCtrl.transform.localPosition = new Vector3(0.0f, 0.0f, 2.0f);

            // 更新
            this.UpdateAsObservable().Subscribe
            (
                _ =>
                {
                    // AddTo(gameObject) disposes this per-frame subscription when the object is
                    // destroyed.
                    UpdateProc();
                }
            ).AddTo(gameObject);
        }

        void OnDestroy()
        {
            ReturnModel();
            StopAct();
        }

        /// <summary>
        /// An ATTACK1 event counts only while IsEnableShot holds; it releases the charge in
        /// BoundAttackActCoroutine. An ATTACK2 event fires one tooth in the facing direction.
        /// </summary>
        protected override void ModelCtrlListener(AnimationEvent.ActionInfo info)
        {
            switch (info._actionType)
            {
                case AnimationEvent.ACTION_TYPE.ATTACK1:
                    if (!IsEnableShot()) break;
                    isRush = true;
                    break;
                case AnimationEvent.ACTION_TYPE.ATTACK2:
                    if (IsEnableShot())
                    {
                        Vector3 dir = isLeft ? Vector3.left : Vector3.right;
                        var tooth = EnemyShotManager.Instance.ShotCreateTooth();
                        if (tooth)
                        {
                            Vector3 pos = Vector3.zero;
                            // The shot takes x and z from the event's transform but keeps the
                            // boss's own y. Without a transform it spawns one unit above the boss.
                            if (info!=null && info._transform != null)
                            {
                                pos = new Vector3(info._transform.position.x, transform.position.y, info._transform.position.z);
                            }
                            else
                            {
                                pos = new Vector3(transform.position.x, transform.position.y + 1.0f, transform.position.z);
                            }
                            tooth.Init(hitCollObj, pos, dir, BULLET_KIND.ENEMY_BOSS1);
                            tooth.SetModelLocalPos(Vector3.up);
                            tooth.SetPierceS(true);
                            // Shots travel 1.2 times their default speed.
                            tooth.moveSpeed *= shotSpeedRate;
                        }
                        // Cleared even when no tooth could be created, so TurnShotActCoroutine's
                        // wait after POST_ATTACK2 still ends.
                        isShotMot = false;
                    }
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Example with stageMinX -10, stageMaxX 10, stageMaxY 30: the ranges are left -7, right 7,
        /// bottom 1, top 30-6-3=21, with center (0, 11). LEFT_DOWN is then (-5, 1), LEFT_UP is (-5,
        /// 16) and CENTER_UP is (0, 19). The two-argument Vector3 leaves z at 0.
        /// </summary>
        private void InitMoveTarget()
        {
            moveRangeLeft = StageManager.Instance.stageMinX + size_x;
            moveRangeRight = StageManager.Instance.stageMaxX - size_x;
            moveRangeBottom = 1.0f;
            moveRangeTop = StageManager.Instance.stageMaxY - size_y - size_x;

            float center_x = (moveRangeLeft + moveRangeRight) * 0.5f;
            float center_y = (moveRangeBottom + moveRangeTop) * 0.5f;

            moveTargetPos[(int)MOVE_TARGET.LEFT_DOWN] = new Vector3(moveRangeLeft + 2.0f, moveRangeBottom);
            moveTargetPos[(int)MOVE_TARGET.LEFT_MIDDLE] = new Vector3(moveRangeLeft + 2.0f, center_y);
            moveTargetPos[(int)MOVE_TARGET.LEFT_UP] = new Vector3(moveRangeLeft + 2.0f, moveRangeTop - (size_y - 1.0f));

            moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN] = new Vector3(center_x, moveRangeBottom);
            moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE] = new Vector3(center_x, center_y);
            moveTargetPos[(int)MOVE_TARGET.CENTER_UP] = new Vector3(center_x, moveRangeTop - 2.0f);

            moveTargetPos[(int)MOVE_TARGET.RIGHT_DOWN] = new Vector3(moveRangeRight - 2.0f, moveRangeBottom);
            moveTargetPos[(int)MOVE_TARGET.RIGHT_MIDDLE] = new Vector3(moveRangeRight - 2.0f, center_y);
            moveTargetPos[(int)MOVE_TARGET.RIGHT_UP] = new Vector3(moveRangeRight - 2.0f, moveRangeTop - (size_y - 1.0f));

            transform.localPosition = moveTargetPos[(int)MOVE_TARGET.START];

            // Narrows the ranges to the grid's outer cells. In the example this gives left -5,
            // right 5, bottom 1 and top 19.
            moveRangeLeft = moveTargetPos[(int)MOVE_TARGET.LEFT_DOWN].x;
            moveRangeRight = moveTargetPos[(int)MOVE_TARGET.RIGHT_DOWN].x;
            moveRangeBottom = moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN].y;
            moveRangeTop = moveTargetPos[(int)MOVE_TARGET.CENTER_UP].y;
        }

        /// <summary>
        /// 更新
        /// </summary>
        void UpdateProc()
        {
            // Catches a destroyed Unity object whose callback still fires.
            if (this == null) return;
            if (isPause) return;

            // Outside the GAME state, the move sound is stopped while its playback is not Removed.
            if (StageManager.Instance.GetState() != StageManager.FSM_STATE.GAME)
            {
                if (moveZSE.status != CriAtomExPlayback.Status.Removed)
                {
                    AudioManager.Instance.StopSE(moveZSE);
                }
            }

            switch (GetState())
            {
                // Counts waitTimer down. Once it is spent and the player is ready, the IDLE act
                // starts and the state becomes ACT. Colliders are enabled and SetBossReady is
                // called on every frame spent in this state.
                case STATE.ACT_WAIT:
                    if (IsMotionWait()) break;
                    UpdateAuraEffect();

                    if (waitTimer > 0.0f)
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

                    SetBossReady();
                    break;
                // While captured in a bubble, motion parameters are not updated and ground and
                // ceiling flags stay false.
                case STATE.ACT:
                    ActUpdateBase();
                    if (!isCapturedBubble)
                    {
                        isGround = IsGround();
                        isCeil = IsCeil();
                        SetMotionParam();
                    }
                    else
                    {
                        // バブル捕獲中はモデルの向きをリセット
                        transform.localPosition = Vector3.zero;
                        transform.localScale = Vector3.one;
                        transform.localRotation = Quaternion.identity;
                        isGround = false;
                        isCeil = false;
                    }
                    break;
                // StopAct runs every frame here until the motion ends, then the state moves on to
                // CAPTURE_WAIT.
                case STATE.CAPTURE:
                    StopAct();
                    if (IsMotionWait()) break;
                    SetState(STATE.CAPTURE_WAIT);
                    break;
                // After release, the angry level is passed to the model before the ANGRY trigger.
                // The act cycle restarts from IDLE in RELEASE_WAIT.
                case STATE.RELEASE:
                    StopAct();
                    if (IsMotionWait()) break;
                    modelCtrl.SetMotionState_Angry(GetAngryLv());
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ANGRY);
                    SetState(STATE.RELEASE_WAIT);
                    break;

                case STATE.RELEASE_WAIT:
                    if (IsMotionWait()) break;
                    SetAct(ACT_STATE.IDLE);
                    SetState(STATE.ACT);
                    break;

                // Runs DeadAct every frame. Only when DeadAct returns true do the BGM stop, the
                // DEATH motion start and the state become DEAD.
                case STATE.DEAD_ACT:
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
                    // Dead is called once the death motion no longer holds IsMotionWait.
                    if (!IsMotionWait()) Dead();
                    break;
            }
        }

        /// <summary>
        /// Bounces the falling body off the stage edges by clamping its position and flipping
        /// deadDir on the axis that crossed. It returns true only after deadBoundsCnt reaches five
        /// and the body lies within one unit of START. The x and y checks are separate, so a corner
        /// hit flips both axes in one frame but adds only one to deadBoundsCnt.
        /// </summary>
        protected override bool DeadAct()
        {
            if (coll2dObj)
            {
                coll2dObj.SetActive(false);
            }
            if (hitCollObj)
            {
                hitCollObj.SetActive(false);
            }

            bool isBounds0 = false;
            bool isBounds1 = false;
            if (deadDir.x < 0.0f && transform.position.x < StageManager.Instance.stageMinX)
            {
                // 左に跳ね返る
                isBounds0 = true;
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);

                transform.position = new Vector3(StageManager.Instance.stageMinX, transform.position.y, transform.position.z);
                deadDir.x = +1.0f;

                Vector3 pos = transform.position + Vector3.left * 2.5f;
                EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, pos);
                AudioManager.Instance.PlaySE("SE231", transform.position.x);
            }
            else if (deadDir.x > 0.0f && transform.position.x > StageManager.Instance.stageMaxX)
            {
                // 右に跳ね返る
                isBounds0 = true;
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);

                transform.position = new Vector3(StageManager.Instance.stageMaxX, transform.position.y, transform.position.z);
                deadDir.x = -1.0f;

                Vector3 pos = transform.position + Vector3.right * 2.5f;
                EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, pos);
                AudioManager.Instance.PlaySE("SE231", transform.position.x);
            }

            // The floor check fires below stageMinY + 1, but the body is reset to stageMinY +
            // size_x, three units up. This lifts it clear of the trigger line.
            if (deadDir.y < 0.0f && transform.position.y < StageManager.Instance.stageMinY + 1.0f)
            {
                // 下に跳ね返る
                isBounds1 = true;
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);

                transform.position = new Vector3(transform.position.x, StageManager.Instance.stageMinY + size_x, transform.position.z);
                deadDir.y = +1.0f;

                Vector3 pos = transform.position;
                EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, pos);
                AudioManager.Instance.PlaySE("SE231", transform.position.x);
            }
            else if (deadDir.y > 0.0f && transform.position.y > StageManager.Instance.stageMaxY - 1.0f)
            {
                // 上に跳ね返る
                isBounds1 = true;
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);

                transform.position = new Vector3(transform.position.x, StageManager.Instance.stageMaxY - 1.0f, transform.position.z);
                deadDir.y = -1.0f;

                Vector3 pos = transform.position + Vector3.up * 5.0f;
                EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, pos);
                AudioManager.Instance.PlaySE("SE231", transform.position.x);
            }

            // From here on deadDir is re-aimed at START every frame. Speed is capped at
            // distance/deltaTime, so one frame's step never passes the target. Example: at 0.2
            // units with deltaTime 0.02, the cap is 10, giving a 0.2 step. The edge checks above
            // still run.
            if (deadBoundsCnt >= 5)
            {
                // 壁に押し付けられて動けないのを回避する仕様
                // 減速運動で最終座標に移動
                deadPos = moveTargetPos[(int)MOVE_TARGET.START];
                deadDir = (deadPos - transform.position);
                float deadActSpeedTarget = Vector3.Distance(deadPos, transform.position);
                deadActSpeed = deadActSpeed > deadActSpeedTarget / Time.deltaTime ?
                    deadActSpeedTarget / Time.deltaTime : deadActSpeed;
                if (deadActSpeedTarget <= 1.0f)
                {
                    rb.velocity = Vector2.zero;
                    return true;
                }
            }

            if (isBounds0 || isBounds1)
            {
                deadBoundsCnt++;
            }

            if (rb)
            {
                // Velocity always has magnitude deadActSpeed along deadDir, whatever deadDir's
                // length.
                rb.velocity = deadDir.normalized * deadActSpeed;
            }

            return false;
        }


        /// <summary>
        /// Always reports flying and not grounded. HP is sent to the model only when the rate has
        /// changed since the last push.
        /// </summary>
        protected override void SetMotionParam()
        {
            modelCtrl.SetMotionState_VelocityX(rb.velocity.x);
            modelCtrl.SetMotionState_VelocityY(rb.velocity.y);
            modelCtrl.SetMotionState_Ground(false);

            modelCtrl.SetMotionState_Flying(true);

            // HP
            float curHpRate = GetHPRate();
            if (motionHpRate != curHpRate)
            {
                motionHpRate = curHpRate;
                modelCtrl.SetMotionState_HP(motionHpRate, false);
            }
        }

        /// <summary>
        /// NONE, or any unlisted state, falls back to IDLE.
        /// </summary>
        ACT_STATE GetNextAct()
        {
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

        void SetNextAct()
        {
            SetAct(GetNextAct());
        }

        /// <summary>
        /// Also called every frame in CAPTURE, RELEASE and DEAD_ACT. It ends every recorded act
        /// coroutine, clears the list and resets the model's rotation and scale. It leaves the body
        /// colliders on unless the boss is captured.
        /// </summary>
        void StopAct()
        {
            actState = ACT_STATE.NONE;
            modelParent.localRotation = Quaternion.identity;
            modelParent.localScale = Vector3.one;

            foreach (var coReq in actCoroutineList)
            {
                StopCoroutine(coReq);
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
            if (boundHitCollObj)
            {
                boundHitCollObj.SetActive(false);
            }
            isTired = false;
            isDizzy = false;
            isSummon = false;
            isShotMot = false;
        }

        /// <summary>
        /// A coroutine calling SetNextAct as its last step is itself stopped by StopAct here; the
        /// next act's coroutine is added after that. The IDLE motion trigger is sent for every act
        /// before its coroutine starts.
        /// </summary>
        void SetAct(ACT_STATE _actState)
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
                    AddActCoroutine(TurnShotActCoroutine());
                    break;

                case ACT_STATE.BOUND_ATTACK:
                    AddActCoroutine(BoundAttackActCoroutine());
                    break;
            }
        }

        /// <summary>
        /// StartCoroutine advances the enumerator to its first yield before it is recorded in the
        /// list.
        /// </summary>
        private void AddActCoroutine(IEnumerator coMethod)
        {
            StartCoroutine(coMethod);
            actCoroutineList.Add(coMethod);
        }

        /// <summary>
        /// Stops the enumerator and drops it from the list, so StopAct and OnEnable no longer touch
        /// it.
        /// </summary>
        private void SubActCoroutine(IEnumerator coMethod)
        {
            StopCoroutine(coMethod);
            actCoroutineList.Remove(coMethod);
        }

        /// <summary>
        /// Picks the nearer of the two bottom corners by squared distance; a tie goes to the right.
        /// It then turns, moves at walk speed scaled by the anger rate, and faces the bottom-center
        /// point.
        /// </summary>
        private IEnumerator IdleActCoroutine()
        {
            // モーション待ち
            isHitMot = true;
            while (IsMotionWait())
            {
                yield return null;
            }

            // 移動先
            float distR = (transform.position - moveTargetPos[(int)MOVE_TARGET.IDLE_R]).sqrMagnitude;
            float distL = (transform.position - moveTargetPos[(int)MOVE_TARGET.IDLE_L]).sqrMagnitude;
            Vector3 targetpos = distR <= distL ? moveTargetPos[(int)MOVE_TARGET.IDLE_R] : moveTargetPos[(int)MOVE_TARGET.IDLE_L];

            // 移動先へ向く
            SetTurn(targetpos);
            while (IsTurnWait())
            {
                yield return null;
            }

            // 移動先へ移動
            while (!MoveTarget(targetpos, param.GetWalkSpeed() * GetAngrySpeedRate()))
            {
                yield return null;
            }

            // プレイヤーへ向く
            SetTurn(moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]);
            while (IsTurnWait())
            {
                yield return null;
            }

            // 行動終了
            SetNextAct();
        }

        /// <summary>
        /// Fires shotCnt shots. For each one it sends ATTACK2, waits for the motion, waits
        /// shotWait, then sends POST_ATTACK2. It then waits until the ATTACK2 event clears
        /// isShotMot.
        /// </summary>
        private IEnumerator TurnShotActCoroutine()
        {
            // 後隙モーション待ち
            while (isShotMot)
            {
                yield return null;
            }

            // プレイヤーへ向く
            SetTurn(moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]);
            while (IsTurnWait() || isShotMot)
            {
                yield return null;
            }

            // isHitMot stays false for the whole volley and is restored after the last shot.
            isHitMot = false;
            for (int cnt = 0; cnt < shotCnt; cnt++)
            {
                isShotMot = true;
                // 攻撃モーション
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK2);
                // Gives the trigger one frame before IsMotionWait is polled.
                yield return null;

                // モーション待ち
                while (IsMotionWait())
                {
                    yield return null;
                }

                // 一定時間待つ
                float waitTimer = 0.0f;
                while (waitTimer < shotWait)
                {
                    waitTimer += Time.deltaTime;
                    yield return null;
                }

                // 砲弾発射モーション
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK2);
                while (isShotMot)
                {
                    yield return null;
                }

                isShotMot = false;
            }

            isHitMot = true;
            // 行動終了
            SetNextAct();
        }

        /// <summary>
        /// Sequence: turn, wind up for boundWait, play ATTACK1 and wait for its event, charge
        /// sideways until MoveDir reports an end, pause 0.1 s, then stay dizzy for dizzyWait before
        /// facing the center again.
        /// </summary>
        private IEnumerator BoundAttackActCoroutine()
        {
            // プレイヤーへ向く
            SetTurn(moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]);
            while (IsTurnWait())
            {
                yield return null;
            }

            isHitMot = false;

            // 攻撃前モーション
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.PRE_ATTACK1);

            // 一定時間待つ
            float waitTimer = 0.0f;
            while (waitTimer < boundWait)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            // モーション待ち
            while (IsMotionWait())
            {
                yield return null;
            }

            // 攻撃モーション
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK1);
            // Reset before waiting so a flag left over from an earlier ATTACK1 event cannot skip
            // the wait.
            isRush = false;
            while (!isRush)
            {
                yield return null;
            }

            // モーション待ち
            while (IsMotionWait())
            {
                yield return null;
            }

            // 移動方向
            if (coll2dObj)
            {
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

            // バウンド移動
            float speed = 30.0f * GetAngrySpeedRate();
            Vector3 dir = isLeft ? Vector3.left : Vector3.right;
            bool isMove = true;
            while (isMove)
            {
                // 移動
                if (MoveDir(dir, speed))
                {
                    // モーション再生
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK1);
                    break;
                }

                yield return null;
            }

            // 一定時間待つ
            waitTimer = 0.0f;
            while (waitTimer < 0.1f)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            // After the 0.1 s pause the normal hit collider returns and the bound collider is
            // switched off.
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

            isHitMot = true;

            // isDizzy is set for the stun window and cleared again just before the IDLE trigger.
            isDizzy = true;
            // 気絶モーション
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.TIRED);
            AudioManager.Instance.PlaySE("SE234", transform.position.x);

            // 待つ
            waitTimer = 0.0f;
            while (waitTimer < dizzyWait)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            isDizzy = false;
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);

            // プレイヤーへ向く
            SetTurn(moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]);
            while (IsTurnWait())
            {
                yield return null;
            }

            // 行動終了
            SetNextAct();
        }
        /// <summary>
        /// Any rigidbody carrying IHitAttackEnemy receives the vector from the boss to that
        /// rigidbody.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D col)
        {
            if (col.attachedRigidbody == null) return;
            IHitAttackEnemy hitAttackEnemy = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
            if (hitAttackEnemy != null)
            {
                hitAttackEnemy.HitEnemyAttack(col.attachedRigidbody.transform.position - transform.position);
            }
        }

        /// <summary>
        /// Repeats the hit on every physics step of contact, not only on entry.
        /// </summary>
        private void OnTriggerStay2D(Collider2D col)
        {
            if (col.attachedRigidbody == null) return;
            IHitAttackEnemy hitAttackEnemy = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
            if (hitAttackEnemy != null)
            {
                hitAttackEnemy.HitEnemyAttack(col.attachedRigidbody.transform.position - transform.position);
            }
        }
        /// <summary>
        /// Only sets the flag that makes UpdateProc return early. The act coroutines are not
        /// stopped here.
        /// </summary>
        void IPausableObject.Pause()
        {
            if (isPause) return;
            isPause = true;
        }

        /// <summary>
        /// Clears the flag so UpdateProc resumes the next frame; repeat calls do nothing.
        /// </summary>
        void IPausableObject.Resume()
        {
            if (!isPause) return;
            isPause = false;
        }
    }
}
