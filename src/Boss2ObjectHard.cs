/*
 * Runs the hard variant of a flying boss that cycles through three attack patterns. Start builds a
 * grid of move targets from the stage bounds, attaches beam effects and hooks UpdateProc to every
 * frame. UpdateProc moves the boss through the base states: wait, act, capture, release and the
 * dying bounce. While acting, SetAct starts one coroutine per pattern: IDLE, then BOUND_ATTACK,
 * then SHOT, then IDLE again. Each coroutine calls SetNextAct as its last step to chain to the
 * next one. Every act coroutine is tracked in actCoroutineList, so StopAct, OnDisable and OnEnable
 * can stop or resume it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx.Triggers;
using UniRx;
using DG.Tweening;

namespace LORNEREX
{
    public class Boss2ObjectHard : BossObject, IPausableObject
    {
        /// <summary>
        /// Chooses which act coroutine SetAct starts. NONE is the value StopAct leaves behind, and
        /// GetNextAct maps it back to IDLE.
        /// </summary>
        private enum ACT_STATE
        {
            NONE = 0,
            IDLE,
            SHOT,
            BOUND_ATTACK,

            NUM,
        }

        /// <summary>
        /// Indexes into moveTargetPos, a 3x3 grid of columns and rows. NUM is 9 and sizes the
        /// array. The aliases after NUM reuse grid slots: IDLE_R is RIGHT_DOWN, IDLE_L is
        /// LEFT_DOWN, and START and SHOT are CENTER_MIDDLE. Because their values are explicit, they
        /// do not change NUM.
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

            IDLE_R = 6,
            IDLE_L = 0,
            START = 4,
            SHOT = 4,
        }

        private const float shotWait = 1f;
        private const float dizzyWait = 4f;

        /// <summary>
        /// Seconds the bound attack stays active per landing. The two waits below bracket each
        /// spawn of that attack.
        /// </summary>
        private const float boundAtkTime = 0.05f;
        private const float boundAtkPreWait = 0.1f;
        private const float boundAtkWait = 0.1f;

        [SerializeField] private BossBoundAttack boundAttack = null;

        public EffectObject boundEffect = null;

        private ACT_STATE actState = ACT_STATE.IDLE;

        /// <summary>
        /// Filled once by InitMoveTarget. Every movement target in the act coroutines is read from
        /// here.
        /// </summary>
        private Vector3[] moveTargetPos = new Vector3[(int)MOVE_TARGET.NUM];
        private List<Vector3> moveTargetList = new List<Vector3>();

        /// <summary>
        /// Set by the ATTACK1 animation event in ModelCtrlListener. BoundAttackActCoroutine clears
        /// it, triggers ATTACK1, then waits for it, so each jump launches on that animation frame.
        /// </summary>
        private bool isJumpAttack = false;

        [SerializeField] private BossSerchAttack serchAttack = null;
        private EffectObject serchAttackObj = null;
        [SerializeField] private BossSerchBeam serchBeam = null;
        private EffectObject serchBeamObj = null;

        /// <summary>
        /// Current point of the tracking hit. It starts at the nearest player and is stepped toward
        /// a moving target during the search phase.
        /// </summary>
        private Vector3 serchAttackPos;
        [SerializeField] private float serchAtkSpeed = 4f;

        private const float beamWait = 1f;
        /// <summary>
        /// Seconds the tracking hit chases players. Time spent in the retarget pauses is not
        /// counted toward it.
        /// </summary>
        private const float serchTime = 15f;
        private const float serchTurnTime = 2f;
        private const float serchTurnWait = 0.3f;

        /// <summary>
        /// Half-extents used to keep the boss inside the stage. InitMoveTarget insets the left and
        /// right limits by size_x and the top by size_y plus 3.
        /// </summary>
        private const float size_x = 3f;
        private const float size_y = 6f;

        /// <summary>
        /// Disabling the object stops the act coroutines but keeps them in the list. OnEnable can
        /// then restart the same enumerators.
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
        /// Iterates over a copy so that StopCoroutine cannot disturb the list enumeration.
        /// </summary>
        private void PauseActCoroutine()
        {
            foreach (IEnumerator coMethod in actCoroutineList.ToArray())
            {
                StopCoroutine(coMethod);
            }
        }

        /// <summary>
        /// Passing an already-advanced IEnumerator back to StartCoroutine continues it from its
        /// last yield. A paused act therefore picks up mid-pattern rather than starting over.
        /// </summary>
        private void ResumeActCoroutine()
        {
            foreach (IEnumerator coMethod in actCoroutineList.ToArray())
            {
                StartCoroutine(coMethod);
            }
        }

        /// <summary>
        /// InitMoveTarget runs before Init, so the grid and starting position already exist when
        /// Init runs.
        /// </summary>
        private void Start()
        {
            InitMoveTarget();

            Init();

            // The beam-hit effect is parented under serchAttack with an identity local transform.
            // It then moves with that attack, which also receives the effect through SetObj.
            serchAttackObj = EffectManager.Instance.Play(
                EffectManager.EFFECT_ID._079_BOSS2_BEAM_HIT,
                EffectManager.PLAY_ID.PLAY_ID_1, false);
            if (serchAttackObj)
            {
                serchAttackObj.transform.parent = serchAttack.transform;
                serchAttackObj.transform.localScale = Vector3.one;
                serchAttackObj.transform.localPosition = Vector3.zero;
                serchAttackObj.transform.localRotation = Quaternion.identity;

                serchAttack.SetObj(serchAttackObj);
            }

            serchBeamObj = EffectManager.Instance.Play(
                EffectManager.EFFECT_ID._097_BOSS2_BEAM,
                EffectManager.PLAY_ID.PLAY_ID_1, false);
            if (serchBeamObj)
            {
                serchBeamObj.transform.parent = serchBeam.transform;
                serchBeamObj.transform.localScale = Vector3.one;
                serchBeamObj.transform.localPosition = Vector3.zero;
                // The beam effect is flipped 180 degrees about Y relative to serchBeam, unlike the
                // hit effect above.
                serchBeamObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 180f)); ;

                serchBeam.SetObj(serchBeamObj);
            }

            // Per-frame driver. AddTo ties the subscription to this GameObject, so it is disposed
            // when the object is destroyed.
            this.UpdateAsObservable()
                .Subscribe(_ =>
                {
                    UpdateProc();
                })
                .AddTo(gameObject);
        }

        /// <summary>
        /// Returns both effects, releases the model and stops all act coroutines, so nothing keeps
        /// running after destruction.
        /// </summary>
        private void OnDestroy()
        {
            if (serchAttackObj) serchAttackObj.Return();
            if (serchBeamObj) serchBeamObj.Return();

            ReturnModel();

            StopAct();
        }

        /// <summary>
        /// Animation event hook. Only ATTACK1 matters: it flags that the jump may start, but only
        /// when IsEnableShot allows it. Otherwise the bound attack keeps waiting.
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
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds the 3x3 target grid. Example with stageMinX -20, stageMaxX 20 and stageMaxY 30:
        /// left is -17, right 17, bottom 1, top 30-6-3=21. The center is (0, 11). The middle row
        /// sits 4 units inward, so LEFT_MIDDLE is (-13, 11). The up row sits 5 below top, so
        /// LEFT_UP is (-17, 16).
        /// </summary>
        private void InitMoveTarget()
        {
            moveRangeLeft = StageManager.Instance.stageMinX + size_x;
            moveRangeRight = StageManager.Instance.stageMaxX - size_x;
            moveRangeBottom = 1f;
            moveRangeTop = StageManager.Instance.stageMaxY - size_y - 3f;

            float centerPosX = (moveRangeLeft + moveRangeRight) * 0.5f;
            float centerPosY = (moveRangeBottom + moveRangeTop) * 0.5f;

            moveTargetPos[(int)MOVE_TARGET.LEFT_DOWN] = new Vector3(moveRangeLeft, moveRangeBottom);
            moveTargetPos[(int)MOVE_TARGET.LEFT_MIDDLE] = new Vector3(moveRangeLeft + 4f, centerPosY);
            moveTargetPos[(int)MOVE_TARGET.LEFT_UP] = new Vector3(moveRangeLeft, moveRangeTop - 5f);
            moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN] = new Vector3(centerPosX, moveRangeBottom);
            moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE] = new Vector3(centerPosX, centerPosY);
            moveTargetPos[(int)MOVE_TARGET.CENTER_UP] = new Vector3(centerPosX, moveRangeTop - 5f);
            moveTargetPos[(int)MOVE_TARGET.RIGHT_DOWN] = new Vector3(moveRangeRight, moveRangeBottom);
            moveTargetPos[(int)MOVE_TARGET.RIGHT_MIDDLE] = new Vector3(moveRangeRight - 4f, centerPosY);
            moveTargetPos[(int)MOVE_TARGET.RIGHT_UP] = new Vector3(moveRangeRight, moveRangeTop - 5f);

            // The boss starts at the grid center.
            transform.localPosition = moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE];
        }

        private void UpdateProc()
        {
            // Unity's overloaded equality reports a destroyed object as null, so this skips frames
            // that arrive after destruction.
            if (this == null)
                return;

            if (isPause)
                return;

            // Outside the GAME state the loop sound is stopped while its playback is not yet
            // removed.
            if (StageManager.Instance.GetState() != StageManager.FSM_STATE.GAME && moveZSE.status != CriAtomExPlayback.Status.Removed)
                AudioManager.Instance.StopSE(moveZSE);

            // Each case runs once per frame, so the repeated calls below, such as StopAct and
            // collider toggles, happen every frame while the state holds.
            switch (GetState())
            {
                // Holds the boss until waitTimer runs out and a player is ready. It then enters
                // ACT with the IDLE pattern. Colliders and SetBossReady are applied on every
                // waiting frame.
                case STATE.ACT_WAIT:
                    if (IsMotionWait() == true)
                        break;

                    UpdateAuraEffect();

                    if (waitTimer > 0f)
                    {
                        waitTimer -= Time.deltaTime;
                    }
                    else if ((PlayerManager.Instance.IsReady() == true))
                    {
                        SetAct(ACT_STATE.IDLE);

                        isHitMot = true;

                        SetState(STATE.ACT);
                    }

                    if (coll2dObj)
                        coll2dObj.SetActive(true);

                    if (hitCollObj)
                        hitCollObj.SetActive(true);

                    SetBossReady();

                    break;

                case STATE.ACT:
                    ActUpdateBase();

                    // While captured, the local transform is forced to identity every frame. The
                    // boss then stays at its parent's origin, and ground and ceiling flags are
                    // cleared.
                    if (isCapturedBubble == false)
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

                // StopAct runs each frame here, so no act coroutine can run while captured.
                // CAPTURE_WAIT follows once the motion finishes.
                case STATE.CAPTURE:
                    StopAct();

                    if (IsMotionWait() == true)
                        break;

                    SetState(STATE.CAPTURE_WAIT);

                    break;
                // After release, the angry motion plays at the current anger level. RELEASE_WAIT
                // then restarts the pattern cycle from IDLE.
                case STATE.RELEASE:
                    StopAct();

                    if (IsMotionWait() == true)
                        break;

                    modelCtrl.SetMotionState_Angry(GetAngryLv());
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ANGRY);
                    SetState(STATE.RELEASE_WAIT);

                    break;

                case STATE.RELEASE_WAIT:
                    if (IsMotionWait() == true)
                        break;

                    SetAct(ACT_STATE.IDLE);

                    SetState(STATE.ACT);

                    break;

                // Dying: collisions are off and speed-down is reset to 1. DeadAct is polled every
                // frame until it reports arrival; then BGM stops and the death motion starts. DEAD
                // calls Dead once that motion ends.
                case STATE.DEAD_ACT:
                    StopAct();

                    UpdateAuraEffect();

                    SetSpeedDownRate(1f);

                    if (coll2dObj)
                        coll2dObj.SetActive(false);

                    if (hitCollObj)
                        hitCollObj.SetActive(false);

                    if (DeadAct() == false)
                        break;

                    AudioManager.Instance.StopBGM();
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.DEATH);
                    SetState(STATE.DEAD);

                    break;

                case STATE.DEAD:
                    if (IsMotionWait() == false)
                        Dead();

                    break;
            }
        }

        /// <summary>
        /// Bounces the defeated boss around the stage and reports true once it has settled at the
        /// center. Each frame, any edge crossed in the direction of travel flips that component of
        /// deadDir. It snaps the boss back inside and plays the bound motion, hit effect and sound.
        /// After five bouncing frames, the boss is steered to CENTER_MIDDLE instead.
        /// </summary>
        protected override bool DeadAct()
        {
            if (coll2dObj)
                coll2dObj.SetActive(false);

            if (hitCollObj)
                hitCollObj.SetActive(false);

            bool xBound = false, yBound = false;

            // Only crossings in the current direction count, so a boss already heading back inward
            // is not bounced twice.
            if (deadDir.x < 0f && transform.position.x < StageManager.Instance.stageMinX)
            {
                xBound = true;

                // モーション切り替え
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);

                transform.position = new Vector3(
                    StageManager.Instance.stageMinX,
                    transform.position.y,
                    transform.position.z);

                deadDir.x = 1f;

                Vector3 effectPos = transform.position + Vector3.left * 2.5f;
                EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION,
                                            EffectManager.PLAY_ID.PLAY_ID_1,
                                            effectPos, Vector3.zero, Vector3.one, false);

                AudioManager.Instance.PlaySE("SE231", this.transform.position.x);
            }
            else if (deadDir.x > 0f && transform.position.x > StageManager.Instance.stageMaxX)
            {
                xBound = true;

                // モーション切り替え
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);

                transform.position = new Vector3(
                    StageManager.Instance.stageMaxX,
                    transform.position.y,
                    transform.position.z);

                deadDir.x = -1f;

                Vector3 effectPos = transform.position + Vector3.right * 2.5f;
                EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION,
                                            EffectManager.PLAY_ID.PLAY_ID_1,
                                            effectPos, Vector3.zero, Vector3.one, false);

                AudioManager.Instance.PlaySE("SE231", this.transform.position.x);
            }



            // The bottom test uses stageMinY+1 but snaps to stageMinY+3. The boss therefore lands
            // clear of the trigger line.
            if (deadDir.y < 0f && transform.position.y < StageManager.Instance.stageMinY + 1f)
            {
                yBound = true;

                // モーション切り替え
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);

                transform.position = new Vector3(
                    transform.position.x,
                    StageManager.Instance.stageMinY + 3f,
                    transform.position.z);

                deadDir.y = 1f;

                Vector3 effectPos = transform.position;
                EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION,
                                            EffectManager.PLAY_ID.PLAY_ID_1,
                                            effectPos, Vector3.zero, Vector3.one, false);

                AudioManager.Instance.PlaySE("SE231", this.transform.position.x);
            }
            else if (deadDir.y > 0f && transform.position.y > StageManager.Instance.stageMaxY - 1f)
            {
                yBound = true;

                // モーション切り替え
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);

                transform.position = new Vector3(
                    transform.position.x,
                    StageManager.Instance.stageMaxY - 1f,
                    transform.position.z);

                deadDir.y = -1f;

                Vector3 effectPos = transform.position + Vector3.up * 5f;
                EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION,
                                            EffectManager.PLAY_ID.PLAY_ID_1,
                                            effectPos, Vector3.zero, Vector3.one, false);

                AudioManager.Instance.PlaySE("SE231", this.transform.position.x);
            }

            // Once homing, speed is clamped so one frame's step cannot pass the target. Example: a
            // distance of 0.5 at deltaTime 0.02 allows 25. A deadActSpeed of 40 is lowered to 25
            // and stays lowered on later frames.
            if (deadBoundsCnt >= 5)
            {
                deadPos = moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE];

                deadDir = deadPos - transform.position;

                float distance = Vector3.Distance(deadPos, transform.position);
                deadActSpeed = deadActSpeed > distance / Time.deltaTime ? distance / Time.deltaTime : deadActSpeed;

                // Within 1 unit, the boss stops and DeadAct reports completion, which moves
                // UpdateProc on to the DEAD state.
                if (distance <= 1f)
                {
                    this.rb.velocity = Vector2.zero;

                    return true;
                }
            }

            // The count rises by one per frame with any bounce, even when an x and a y edge are
            // hit together.
            if (xBound | yBound)
            {
                deadBoundsCnt++;
            }

            if (rb)
            {
                rb.velocity = deadDir.normalized * deadActSpeed;
            }

            return false;
        }

        /// <summary>
        /// The model always gets the flying, not-grounded state. The HP value is pushed only when
        /// the rate changes, to avoid resending it every frame.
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

                modelCtrl.SetMotionState_HP(motionHpRate, false);
            }
        }

        /// <summary>
        /// Fixed cycle: IDLE leads to BOUND_ATTACK, BOUND_ATTACK to SHOT, and SHOT back to IDLE.
        /// Any other value, including NONE, restarts at IDLE.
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
        /// Resets to no act: stops and forgets every tracked coroutine and clears the act flags.
        /// Collider state is set by capture status, enabled normally and disabled while in a
        /// bubble. The looping move sound is also stopped.
        /// </summary>
        private void StopAct()
        {
            actState = ACT_STATE.NONE;

            modelParent.localRotation = Quaternion.identity;
            modelParent.localScale = Vector3.one;

            // StopCoroutine does not alter the list, so iterating it directly is fine before
            // Clear.
            foreach (IEnumerator coMethod in actCoroutineList)
            {
                StopCoroutine(coMethod);
            }
            actCoroutineList.Clear();

            isShotMot = false;

            if (isCapturedBubble == false)
            {
                if (coll2dObj)
                    coll2dObj.SetActive(true);

                if (hitCollObj)
                    hitCollObj.SetActive(true);
            }
            else
            {
                if (coll2dObj)
                    coll2dObj.SetActive(false);

                if (hitCollObj)
                    hitCollObj.SetActive(false);
            }

            isTired = false;
            isDizzy = false;

            isSummon = false;
            isShotMot = false;

            AudioManager.Instance.StopSE(moveZSE);
        }

        /// <summary>
        /// Always stops the previous act first, so only one act coroutine is tracked at a time. The
        /// act coroutines call this through SetNextAct as their final statement, so stopping the
        /// caller there cuts nothing short.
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
                default:
                    break;
            }

        }

        /// <summary>
        /// Starting and recording the same enumerator lets PauseActCoroutine, ResumeActCoroutine
        /// and StopAct reach it later.
        /// </summary>
        private void AddActCoroutine(IEnumerator coMethod)
        {
            StartCoroutine(coMethod);
            actCoroutineList.Add(coMethod);
        }

        private void SubActCoroutine(IEnumerator coMethod)
        {
            StopCoroutine(coMethod);
            actCoroutineList.Remove(coMethod);
        }

        #region アクション
        /// <summary>
        /// Waits one frame and any running motion. It then turns toward and flies to CENTER_MIDDLE,
        /// faces it again and hands off to the next act.
        /// </summary>
        private IEnumerator IdleActCoroutine()
        {
            yield return null;

            isHitMot = true;

            while (IsMotionWait() == true)
            {
                yield return null;
            }

            Vector3 targetpos = moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE];

            SetTurn(targetpos);
            while (IsTurnWait())
            {
                yield return null;
            }
            // MoveTarget returns true on arrival; speed is walk speed scaled by the anger rate.
            while ((MoveTarget(targetpos, param.GetWalkSpeed() * GetAngrySpeedRate()) == false))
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
        /// Beam pattern. The boss becomes untouchable while it moves to the center, with its model
        /// pushed along Z. A beam then grows toward the nearest player, and a hit point chases
        /// players for serchTime. Afterwards the boss drops while tired, waits out dizzyWait and
        /// hands off to the next act.
        /// </summary>
        private IEnumerator SerchShotActCoroutine()
        {
            while (isShotMot)
            {
                yield return null;
            }

            Vector3 targetpos = moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE];

            SetTurn(targetpos);
            while (IsTurnWait())
            {
                yield return null;
            }

            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.PRE_ATTACK2);

            if (coll2dObj)
                coll2dObj.SetActive(false);

            if (hitCollObj)
                hitCollObj.SetActive(false);

            // 目標到達するまで移動
            float posZ = modelParent.localPosition.z;

            bool move = true;
            bool moveZ = true;
            // XY travel and Z travel finish independently. The loop ends only when both have
            // reported done.
            while (move || moveZ)
            {
                if (move && MoveTarget(targetpos, param.GetWalkSpeed() * GetAngrySpeedRate()))
                {
                    move = false;
                }

                if (moveZ && MovePosZ(posZ, 5, 2f, 1f))
                {
                    moveZ = false;
                }
                yield return null;
            }

            while (IsMotionWait() == true)
            {
                yield return null;
            }

            float waitTimer = 0;
            while (waitTimer < beamWait)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            modelCtrl.SetMotionTriggerWithFace(ModelController.MOTION_TRIGGER.ATTACK2, ModelController.FACE.FRONT);

            while (IsMotionWait() == true)
            {
                yield return null;
            }

            // 攻撃発射位置決定
            Vector3 targetPos = PlayerManager.Instance.GetNearPlayerPos(transform.position);
            serchAttackPos = targetPos;

            if (serchBeam)
            {
                serchBeam.AttackStart();
            }

            if (serchAttack)
            {
                serchAttack.SetPos(serchAttackPos);
            }

            // Grows the beam from 0 to full length over beamWait seconds. At 0.25 s the length is
            // 0.25, and the value is clamped at 1.
            waitTimer = 0;
            float beamScale = 0f;
            while (waitTimer < beamWait)
            {
                waitTimer += Time.deltaTime;

                beamScale = waitTimer / 1f;
                if (beamScale > 1f) beamScale = 1f;

                serchBeam.SetLength(beamScale);
                yield return null;
            }

            serchBeam.SetLength(1f);

            if (serchAttack)
            {
                serchAttack.AttackStart(serchAttackPos);
            }

            // Tracking does not begin until the attack reports it is awake.
            while (serchAttack && serchAttack.IsWakeUp() == false)
            {
                yield return null;
            }

            float turnTimer = 0f;
            float turnWaitTimer = 0f;

            targetPos = PlayerManager.Instance.GetNearPlayerPos(transform.position);

            waitTimer = 0;
            // Chases the target for serchTime seconds. After each serchTurnTime of tracking,
            // everything pauses for serchTurnWait and the target refreshes to the current nearest
            // player. The inner pause loop does not add to waitTimer, so pauses extend the 15 s.
            while (waitTimer < serchTime)
            {
                if (turnTimer > serchTurnTime)
                {
                    turnWaitTimer = 0;
                    while (turnWaitTimer < serchTurnWait)
                    {
                        turnWaitTimer += Time.deltaTime;
                        yield return null;
                    }

                    targetPos = PlayerManager.Instance.GetNearPlayerPos(transform.position);

                    turnTimer = 0;
                }

                MoveTarget(ref serchAttackPos, targetPos, GetAngrySpeedRate() * serchAtkSpeed);
                if (serchAttack)
                {
                    serchAttack.SetPos(serchAttackPos);
                }

                waitTimer += Time.deltaTime;

                if (null != PlayerManager.Instance.GetNearPlayer(this.transform.position))
                {
                    turnTimer += Time.deltaTime;
                }
                else
                {
                    targetPos = transform.position;
                    turnTimer = -serchTurnTime;
                }

                yield return null;
            }

            if (serchAttack)
            {
                serchAttack.AttackEnd();
            }

            if (serchBeam)
            {
                serchBeam.AttackEnd();
            }

            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK2);

            while (IsMotionWait() == true)
            {
                yield return null;
            }

            // The boss goes tired only after the attack object has finished shutting down.
            while (serchAttack && serchAttack.IsWakeUp() == true)
            {
                yield return null;
            }

            // 疲労移動
            isHitMot = true;
            isTired = true;

            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.TIRED);

            // 目標到達するまで移動
            move = true;
            moveZ = true;
            // Colliders come back on only when the model's Z has returned, so the boss cannot be
            // hit while still displaced in depth. MoveDir pushes it downward until it reports
            // done.
            while (move || moveZ)
            {
                // 目標到達するまで移動
                if (moveZ && MovePosZ(5f, posZ, 0.5f, 1f))
                {
                    if (coll2dObj)
                        coll2dObj.SetActive(true);

                    if (hitCollObj)
                        hitCollObj.SetActive(true);

                    moveZ = false;
                }

                if (move && MoveDir(Vector3.down, param.GetWalkSpeed() * GetAngrySpeedRate()))
                {
                    move = false;
                }

                yield return null;
            }

            waitTimer = 0;
            while (waitTimer < dizzyWait)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            isTired = false;
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);
            SetNextAct();
        }

        /// <summary>
        /// Ground-pound pattern. The boss flies to an upper corner and faces the center. It then
        /// repeats falling, landing, spawning boundAttack and jumping, turning back near the walls,
        /// and hands off after eight jumps and a final landing.
        /// </summary>
        private IEnumerator BoundAttackActCoroutine()
        {
            yield return null;

            // The x sign of GetNearPlayerDir picks the corner: a negative x sends the boss to
            // RIGHT_UP, otherwise it goes to LEFT_UP.
            Vector3 targetpos = PlayerManager.Instance.GetNearPlayerDir(transform.position).x < 0f ?
                moveTargetPos[(int)MOVE_TARGET.RIGHT_UP] :
                moveTargetPos[(int)MOVE_TARGET.LEFT_UP];

            SetTurn(targetpos);
            while (IsTurnWait())
            {
                yield return null;
            }
            while ((MoveTarget(targetpos, param.GetWalkSpeed() * GetAngrySpeedRate()) == false))
            {
                yield return null;
            }

            SetTurn(moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE]);
            while (IsTurnWait())
            {
                yield return null;
            }

            int cnt = 0;
            float speedX = 0f;
            float speedY = 0f;
            bool isFall = false;
            bool isWall = false;
            bool isTurn = false;
            float waitTimer = 0f;

            speedX = 0;
            speedY = 0;

            // 落下
            while (IsPosOutOfMoveBottom(new Vector3(speedX, speedY)) == false)
            {
                speedY -= param.GetJumpGravity() * Time.deltaTime;
                if (speedY <= -param.GetJumpSpeedY())
                {
                    speedY = -param.GetJumpSpeedY();
                }

                rb.velocity = new Vector2(0, 0);
                this.transform.position += new Vector3(speedX, speedY) * Time.deltaTime;

                yield return null;
            }

            // Snaps exactly onto the floor line so each landing starts from the same height.
            this.transform.position = new Vector3(this.transform.position.x, moveRangeBottom);
            speedY = 0;
            rb.velocity = new Vector2(speedX, speedY);

            // 攻撃モーションもはさんで落ちたときのモーション
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK1);

            waitTimer = boundAtkPreWait;
            while (waitTimer > 0f)
            {
                waitTimer -= Time.deltaTime;
                yield return null;
            }

            if (boundAttack)
            {
                boundAttack.transform.position = this.transform.position;
                boundEffect = boundAttack.AttackStart(boundAtkTime);
            }

            waitTimer = boundAtkPreWait;
            while (waitTimer > 0f)
            {
                waitTimer -= Time.deltaTime;
                yield return null;
            }

            while (modelCtrl.IsMotionWait())
            {
                yield return null;
            }

            isJumpAttack = false;
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK1);

            // Launch waits for the ATTACK1 animation event. If ModelCtrlListener never sets the
            // flag, the pattern stays here.
            while (isJumpAttack == false)
            {
                yield return null;
            }

            // The horizontal jump direction follows the current facing, isLeft.
            speedX = isLeft ? -param.GetJumpSpeedX() : param.GetJumpSpeedX();
            speedY = param.GetJumpSpeedY();
            // Each pass is one frame. cnt counts completed landings that end in a new jump, so
            // this loop ends after eight jumps.
            while (cnt < 8)
            {
                // 壁越えたなら折り返し
                if ((isLeft && this.transform.position.x < moveTargetPos[(int)MOVE_TARGET.LEFT_DOWN].x) || (isLeft == false && this.transform.position.x > moveTargetPos[(int)MOVE_TARGET.RIGHT_DOWN].x))
                {
                    speedX = 0;
                    isWall = true;
                }
                // 壁に近づいたなら
                else if ((isLeft && this.transform.position.x < moveTargetPos[(int)MOVE_TARGET.LEFT_DOWN].x + param.GetJumpH() * 0.5f) || (isLeft == false && this.transform.position.x > moveTargetPos[(int)MOVE_TARGET.RIGHT_DOWN].x - param.GetJumpH() * 0.5f))
                {
                    isTurn = true;
                }
                else
                {
                    isTurn = false;
                    isWall = false;
                }

                if (IsPosOutOfMoveBottom(new Vector3(speedX, speedY)) == false)
                {
                    isFall = true;
                }
                else if (speedY <= 0)
                {
                    isFall = false;
                    speedX = 0;
                    speedY = 0;
                    this.transform.position = new Vector3(this.transform.position.x, moveRangeBottom);
                    rb.velocity = new Vector2(speedX, speedY);

                    // 攻撃モーションもはさんで落ちたときのモーション
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK1);

                    waitTimer = boundAtkPreWait;
                    while (waitTimer > 0f)
                    {
                        waitTimer -= Time.deltaTime;
                        yield return null;
                    }

                    if (boundAttack)
                    {
                        boundAttack.transform.position = this.transform.position;
                        boundEffect = boundAttack.AttackStart(boundAtkTime);
                    }

                    waitTimer = boundAtkPreWait;
                    while (waitTimer > 0f)
                    {
                        waitTimer -= Time.deltaTime;
                        yield return null;
                    }

                    while (modelCtrl.IsMotionWait())
                    {
                        yield return null;
                    }

                    // Facing CENTER_DOWN before relaunching makes isLeft point away from the
                    // nearby wall.
                    if (isWall || isTurn)
                    {
                        SetTurn(moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]);
                        while (IsTurnWait())
                        {
                            yield return null;
                        }
                    }

                    isJumpAttack = false;
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK1);

                    while (isJumpAttack == false)
                    {
                        yield return null;
                    }

                    speedX = isLeft ? -param.GetJumpSpeedX() : param.GetJumpSpeedX();
                    speedY = param.GetJumpSpeedY();

                    cnt++;
                }

                // Gravity is applied only while isFall is set. It is left false on the landing
                // frame, so that frame's jump speed is not reduced.
                if (isFall)
                {
                    speedY -= param.GetJumpGravity() * Time.deltaTime;
                    if (speedY <= -param.GetJumpSpeedY())
                    {
                        speedY = -param.GetJumpSpeedY();
                    }
                }

                rb.velocity = new Vector2(0, 0);
                this.transform.position += new Vector3(speedX, speedY) * Time.deltaTime;
                yield return null;
            }

            // 落下
            while (IsPosOutOfMoveBottom(new Vector3(speedX, speedY)) == false)
            {
                speedY -= param.GetJumpGravity() * Time.deltaTime;
                if (speedY <= -param.GetJumpSpeedY())
                {
                    speedY = -param.GetJumpSpeedY();
                }

                rb.velocity = new Vector2(0, 0);
                this.transform.position += new Vector3(speedX, speedY) * Time.deltaTime;

                yield return null;
            }

            speedX = 0;
            speedY = 0;
            this.transform.position = new Vector3(this.transform.position.x, moveRangeBottom);
            rb.velocity = new Vector2(speedX, speedY);

            // 攻撃モーションもはさんで落ちたときのモーション
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK1);

            waitTimer = boundAtkPreWait;
            while (waitTimer > 0f)
            {
                waitTimer -= Time.deltaTime;
                yield return null;
            }

            if (boundAttack)
            {
                boundAttack.transform.position = this.transform.position;
                boundEffect = boundAttack.AttackStart(boundAtkTime);
            }

            waitTimer = boundAtkTime;
            while (waitTimer > 0f)
            {
                waitTimer -= Time.deltaTime;
                yield return null;
            }

            while (modelCtrl.IsMotionWait())
            {
                yield return null;
            }

            SetNextAct();
        }

        #endregion

        #region 当たり判定
        /// <summary>
        /// トリガーに入った
        /// </summary>
        private void OnTriggerEnter2D(Collider2D col)
        {
            if (col.attachedRigidbody == null)
            {
                return;
            }

            IHitAttackEnemy enemy = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
            if (enemy != null)
            {
                enemy.HitEnemyAttack(col.attachedRigidbody.transform.position - transform.position,
                    DEATH_KIND.NORMAL);
                return;
            }
        }

        /// <summary>
        /// トリガーにいる
        /// </summary>
        private void OnTriggerStay2D(Collider2D col)
        {
            if (col.attachedRigidbody == null)
            {
                return;
            }

            IHitAttackEnemy enemy = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
            if (enemy != null)
            {
                enemy.HitEnemyAttack(col.attachedRigidbody.transform.position - transform.position,
                    DEATH_KIND.NORMAL);
                return;
            }
        }
        #endregion

        #region IPausableObject 実装
        /// <summary>
        /// Repeated calls are ignored. UpdateProc returns early while isPause is set.
        /// </summary>
        void IPausableObject.Pause()
        {
            if (isPause)
            {
                return;
            }

            // Do Pause.
            isPause = true;
        }

        /// <summary>
        /// Clears isPause only if it was set, so the next UpdateProc frame runs normally again.
        /// </summary>
        void IPausableObject.Resume()
        {
            if (isPause == false)
            {
                return;
            }

            // Do Resume.
            isPause = false;
        }
        #endregion
    }
}
