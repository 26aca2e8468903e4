/*
 * Drives a flying boss that, once the player is ready, flies to a point above the stage centre,
 * summons waves of enemies, then blows a stage-wide wind, cycling IDLE, SUMMON (repeated up to
 * five waves or until the enemy cap is hit) and WIND. Start builds the movement and spawn tables
 * and subscribes UpdateProc to every frame. UpdateProc runs the base STATE machine, while the
 * current act runs as a coroutine that SetAct starts and tracks in actCoroutineList, so StopAct,
 * OnDisable and OnEnable can stop or restart it. Animation events arrive in ModelCtrlListener and
 * reach the coroutines through the shared flags isSummon and windStop. On death, DeadAct bounces
 * the body off the stage edges five times before pulling it back to the centre.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UniRx;
using UniRx.Triggers;





namespace LORNEREX
{
	//--------------------------------------------------------------------------------------------
	public class Boss4ObjectHard : BossObject, IPausableObject
    {
        /// <summary>
        /// Current act. StopAct sets it to NONE, and GetNextAct reads it to pick what follows,
        /// falling back to IDLE for NONE or any value it does not list.
        /// </summary>
        private ACT_STATE actState = ACT_STATE.IDLE;

		/// <summary>
		/// Acts the boss cycles through. SetAct handles only IDLE, SUMMON and WIND, so setting NONE
		/// or NUM starts no coroutine.
		/// </summary>
		private enum ACT_STATE
		{
			NONE		= 0,
			IDLE,
			SUMMON,
			WIND,					//フィールド上のバブルを発射

			NUM,
		}
		/// <summary>
		/// Cap on the enemy count reported by EnemyManager. At or above it the boss skips summoning
		/// and goes to WIND. The free slots below it decide which summon branch runs, and a count
		/// above it ends a summon loop early.
		/// </summary>
		private const int SUMMON_MAX = 12;

        /// <summary>
        /// Seconds the wind coroutine waits after triggering ATTACK2 before it starts waiting for
        /// that motion to finish.
        /// </summary>
        private const float windWait = 5f;
        /// <summary>
        /// Seconds the changed wind power stays applied before it is reset.
        /// </summary>
        private const float windCtrlTime = 10f;
        /// <summary>
        /// Value passed to StageManager.SetWindPowerUpRate for the duration of the wind act.
        /// </summary>
        private const float windPower = -20f;
        /// <summary>
        /// Set true by the ATTACK2 animation event. WindActCoroutine clears it just before
        /// POST_ATTACK2 and then waits for it to become true again, and StopAct also clears it.
        /// </summary>
        private bool windStop = false;

        /// <summary>
        /// Half-second pause reused for the charge before each summon motion and for the short
        /// holds between steps of both act coroutines.
        /// </summary>
        private const float shotChargeWait = 0.5f;
        /// <summary>
        /// Countdown for the charge before a summon motion. It is set to shotChargeWait and lowered
        /// by frame time.
        /// </summary>
        private float shotChargeTimer;


        //--アクションターゲット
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

            /// <summary>
            /// These aliases come after NUM, so they reuse existing values without enlarging the
            /// nine-entry moveTargetPos array. IDLE, SUMMON and WIND all resolve to CENTER_UP, and
            /// START resolves to CENTER_MIDDLE.
            /// </summary>
            IDLE = CENTER_UP,
            START = CENTER_MIDDLE,

            SUMMON = CENTER_UP,
            WIND = CENTER_UP,
        }
        /// <summary>
        /// Nine stage-relative points filled by InitMoveTarget and indexed by MOVE_TARGET.
        /// </summary>
        Vector3[] moveTargetPos = new Vector3[(int)MOVE_TARGET.NUM];
        /// <summary>
        /// Route for the current act's movement. The summon and wind coroutines rebuild it at their
        /// start, and both add only CENTER_UP.
        /// </summary>
        List<Vector3> moveTargetList = new List<Vector3>();

        /// <summary>
        /// Spawn points. The first nine mirror the move grid relative to the stage bounds, while
        /// POS_0 to POS_7 are fixed coordinates and are the only ones the summon waves use.
        /// </summary>
        private enum SUMMON_TARGET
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

            POS_0,
            POS_1,
            POS_2,
            POS_3,
            POS_4,
            POS_5,
            POS_6,
            POS_7,

            NUM,
        }
        /// <summary>
        /// Seventeen points filled by InitSummonTarget and indexed by SUMMON_TARGET.
        /// </summary>
        Vector3[] summonPos = new Vector3[(int)SUMMON_TARGET.NUM];
        /// <summary>
        /// Entry being summoned right now. ModelCtrlListener passes it to the clay shot it creates
        /// on the ATTACK1 event, so it must be assigned before that event fires.
        /// </summary>
        BossObject.SummonInfo summonInfo;
        /// <summary>
        /// Enemies in the current wave, rebuilt by SummonActCoroutine according to summonListCnt.
        /// </summary>
        List<BossObject.SummonInfo> summonList = new List<BossObject.SummonInfo>();

        /// <summary>
        /// Index of the next wave, from 0 to 4. It is incremented after each wave is built and
        /// reset to 0 by GetNextAct once it exceeds 4, which is also what switches the boss to
        /// WIND.
        /// </summary>
        int summonListCnt = 0;
        /// <summary>
        /// Position within summonList of the entry being summoned.
        /// </summary>
        int summonID = 0;

        //--サイズ
        const float size_x = 3.0f;
        /// <summary>
        /// Height used to keep the hover range below the ceiling and to place the body after a
        /// floor bounce while dying.
        /// </summary>
        const float size_y = 6.0f;



        /// <summary>
        /// Stops the act coroutines but keeps them in actCoroutineList, so OnEnable can restart the
        /// same enumerators.
        /// </summary>
        void OnDisable()
        {
            PauseActCoroutine();
        }
        void OnEnable()
        {
            ResumeActCoroutine();
        }

        

        void PauseActCoroutine()
        {
            // Iterates over a copy, leaving the list itself intact for the restart.
            foreach (IEnumerator co in actCoroutineList.ToArray()) StopCoroutine(co);
        }
        void ResumeActCoroutine()
        {
            // StartCoroutine receives the same IEnumerator objects that were stopped, so each act
            // continues from where it was interrupted rather than from its beginning.
            foreach (IEnumerator co in actCoroutineList.ToArray()) StartCoroutine(co);
        }

        






        //====================================================================================
        //初期化
        //====================================================================================
        void Start()
        {
            // InitMoveTarget must run first. It sets the moveRange values that InitSummonTarget
            // reads, and it places the boss at the START point.
            InitMoveTarget();
            InitSummonTarget();
            Init();

            // UpdateProc runs every frame through a UniRx subscription that is disposed when this
            // GameObject is destroyed.
            this.UpdateAsObservable().Subscribe(_ => {
                UpdateProc();
            }).AddTo(this.gameObject);
        }

        void OnDestroy()
        {
            // StopAct here also resets the stage wind rate, so a wind in progress does not outlive
            // the boss.
            ReturnModel();
            StopAct();
        }

        /// <summary>
        /// Reacts to animation events from the model. ATTACK1 spawns the clay shot that carries the
        /// current summon, and ATTACK2 signals WindActCoroutine.
        /// </summary>
        protected override void ModelCtrlListener(AnimationEvent.ActionInfo info)
        {
            switch (info._actionType)
            {
                //攻撃タイミング
                case AnimationEvent.ACTION_TYPE.ATTACK1:
                    // With no model, or when the model reports no bullet to take, the event is
                    // ignored and isSummon stays false. The summon loops then fall back to waiting
                    // for the motion to end.
                    if (modelCtrl == null || modelCtrl.CheckTakeBullet() == false)
                    {
                        return;
                    }
                    if (IsEnableShot())
                    {
                        // The shot carries the summonInfo that SummonActCoroutine assigned just
                        // before the motion. It is launched from the event's transform position
                        // and set to pierce.
                        EnemyShotClay enemyShot = EnemyShotManager.Instance.ShotCreateClay();
                        if (enemyShot)
                        {
                            enemyShot.Init(hitCollObj, info._transform.position, summonInfo, BULLET_KIND.ENEMY_CLAY, modelCtrl, 1.0f);
                            enemyShot.SetPierceS(true);
                        }
                        // Tells the summon loop that this entry is handled so it can move on. It
                        // is set even when no shot object could be created.
                        isSummon = true;
                    }

                    break;

                case AnimationEvent.ACTION_TYPE.ATTACK2:
                    if (IsEnableShot())
                    {
                        // Allows WindActCoroutine to apply the wind; see windStop.
                        windStop = true;
                    }
                    break;
            }
        }



		//====================================================================================
		//対象と移動範囲の初期化
		//====================================================================================
		private void InitMoveTarget()
		{
			//--アクション対象の初期化
			moveRangeLeft = StageManager.Instance.stageMinX + 3.0f;
			// The hover box is inset 3 units from each side and keeps the body's height plus 3
			// units clear of the ceiling. For example, with stageMinX 0, stageMaxX 50 and
			// stageMaxY 30, the box spans x 3 to 47 and y 1 to 21.
			moveRangeRight = StageManager.Instance.stageMaxX - 3.0f;
			moveRangeBottom = 1.0f;
			moveRangeTop = StageManager.Instance.stageMaxY - size_y - 3.0f;

            // With those sample bounds the centre is (25, 11).
            float centerX = (moveRangeLeft + moveRangeRight) * 0.5f;
            float centerY = (moveRangeBottom + moveRangeTop) * 0.5f;

            moveTargetPos[(int)MOVE_TARGET.LEFT_DOWN] = new Vector3(moveRangeLeft, moveRangeBottom);
            moveTargetPos[(int)MOVE_TARGET.LEFT_MIDDLE] = new Vector3(moveRangeLeft + 4.0f, centerY);
            // Middle and upper side points sit 4 units inside the box, and the upper row sits 8
            // below its top. With the sample bounds, CENTER_UP is (25, 13), the point every act
            // flies to.
            moveTargetPos[(int)MOVE_TARGET.LEFT_UP] = new Vector3(moveRangeLeft + 4.0f, moveRangeTop - 8.0f);

            moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN] = new Vector3(centerX, moveRangeBottom);
            moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE] = new Vector3(centerX, centerY);
            moveTargetPos[(int)MOVE_TARGET.CENTER_UP] = new Vector3(centerX, moveRangeTop - 8.0f);

            moveTargetPos[(int)MOVE_TARGET.RIGHT_DOWN] = new Vector3(moveRangeRight, moveRangeBottom);
            moveTargetPos[(int)MOVE_TARGET.RIGHT_MIDDLE] = new Vector3(moveRangeRight - 4.0f, centerY);
            moveTargetPos[(int)MOVE_TARGET.RIGHT_UP] = new Vector3(moveRangeRight - 4.0f, moveRangeTop - 8.0f);

            // Places the boss at CENTER_MIDDLE, the START alias, before any act runs.
            transform.localPosition = moveTargetPos[(int)MOVE_TARGET.START];
        }

        private void InitSummonTarget()
        {
            //--アクション対象の初期化
            float centerX = (moveRangeLeft + moveRangeRight) * 0.5f;
            float centerY = (moveRangeBottom + moveRangeTop) * 0.5f;

            summonPos[(int)SUMMON_TARGET.LEFT_DOWN] = new Vector3(moveRangeLeft + 4.0f, moveRangeBottom);
            summonPos[(int)SUMMON_TARGET.LEFT_MIDDLE] = new Vector3(moveRangeLeft + 4.0f, centerY);
            summonPos[(int)SUMMON_TARGET.LEFT_UP] = new Vector3(moveRangeLeft + 4.0f, moveRangeTop - 8.0f);

            summonPos[(int)SUMMON_TARGET.CENTER_DOWN] = new Vector3(centerX, moveRangeBottom);
            summonPos[(int)SUMMON_TARGET.CENTER_MIDDLE] = new Vector3(centerX, centerY);
            summonPos[(int)SUMMON_TARGET.CENTER_UP] = new Vector3(centerX, moveRangeTop - 8.0f);

            summonPos[(int)SUMMON_TARGET.RIGHT_DOWN] = new Vector3(moveRangeRight - 4.0f, moveRangeBottom);
            summonPos[(int)SUMMON_TARGET.RIGHT_MIDDLE] = new Vector3(moveRangeRight - 4.0f, centerY);
            summonPos[(int)SUMMON_TARGET.RIGHT_UP] = new Vector3(moveRangeRight - 4.0f, moveRangeTop - 8.0f);

            // Fixed spawn coordinates that do not follow the stage bounds. Waves 0, 1 and 3 use
            // POS_1 and POS_2, wave 2 uses POS_0 and POS_3, and wave 4 uses POS_4 to POS_7.
            summonPos[(int)SUMMON_TARGET.POS_0] = new Vector3(9.0f, 18.0f);
            summonPos[(int)SUMMON_TARGET.POS_1] = new Vector3(19.0f, 10.0f);       
            summonPos[(int)SUMMON_TARGET.POS_2] = new Vector3(31.0f, 10.0f);
            summonPos[(int)SUMMON_TARGET.POS_3] = new Vector3(41.0f, 18.0f);
            summonPos[(int)SUMMON_TARGET.POS_4] = new Vector3(4.0f, 1.0f);
            summonPos[(int)SUMMON_TARGET.POS_5] = new Vector3(46.0f, 1.0f);
            summonPos[(int)SUMMON_TARGET.POS_6] = new Vector3(4.0f, 9.0f);
            summonPos[(int)SUMMON_TARGET.POS_7] = new Vector3(46.0f, 9.0f);
        }

        //====================================================================================
        //更新処理
        //====================================================================================
        void UpdateProc()
        {
            // Guards against the subscription firing after Unity has destroyed this object, in
            // which case the overloaded null check is true.
            if (this == null)
            {
                return;
            }

            // Pausing freezes only this state machine; the act coroutines are not stopped here.
            if (isPause)
            {
                return;
            }


            // Stops the movement sound whenever the stage leaves its GAME state, as long as that
            // playback still exists.
            if(StageManager.Instance.GetState() != StageManager.FSM_STATE.GAME && moveZSE.status != CriAtomExPlayback.Status.Removed)
            {
                AudioManager.Instance.StopSE(moveZSE);
            }

            switch (GetState())
            {
                case STATE.ACT_WAIT: //--アクション待機
                    // While a motion is playing nothing advances, including the wait timer.
                    if (IsMotionWait()) break;

                    UpdateAuraEffect();

                    // Once waitTimer has run out, the fight starts only when the player is ready,
                    // beginning with the IDLE act.
                    if (waitTimer > 0.0f)
                    {
                        waitTimer -= Time.deltaTime;
                    }
                    else if (PlayerManager.Instance.IsReady())
                    {
                        SetAct(ACT_STATE.IDLE);
                        isHitMot = true;
                        SetState(STATE.ACT);
                    }


                    // Colliders are re-enabled and the boss is flagged ready on every frame of the
                    // wait, even before the timer ends.
                    if (coll2dObj) coll2dObj.SetActive(true);
                    if (hitCollObj) hitCollObj.SetActive(true);
                    SetBossReady();
                    break;

                case STATE.ACT: //--アクション
                    ActUpdateBase();

                    // While the boss is held in a bubble, its local transform is reset each frame,
                    // the ground and ceiling flags are cleared and motion parameters are not
                    // updated.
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

                case STATE.CAPTURE: //--捕獲時
                    // StopAct runs on every frame of capture and release, so no act coroutine or
                    // wind change survives. The state moves on only after the current motion ends.
                    StopAct();
                    if (IsMotionWait()) break;

                    SetState(STATE.CAPTURE_WAIT);
                    break;

                case STATE.RELEASE: //--開放時
                    StopAct();
                    if (IsMotionWait()) break;
                    // Plays the angry motion at the current anger level, after which RELEASE_WAIT
                    // resumes the boss with the IDLE act.
                    modelCtrl.SetMotionState_Angry(GetAngryLv());
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ANGRY);
                    SetState(STATE.RELEASE_WAIT);
                    break;

                case STATE.RELEASE_WAIT: //--開放後
                    if (IsMotionWait()) break;

                    SetAct(ACT_STATE.IDLE);
                    SetState(STATE.ACT);
                    break;

                case STATE.DEAD_ACT: //--死亡時のエフェクト中
                    // On each frame of the death sequence this stops acts, forces the speed-down
                    // rate to 1, disables both colliders and advances DeadAct until it reports
                    // that the body has reached the centre.
                    StopAct();
                    UpdateAuraEffect();

                    SetSpeedDownRate(1.0f);

                    if (coll2dObj) coll2dObj.SetActive(false);
                    if (hitCollObj) hitCollObj.SetActive(false);

                    if (DeadAct() == false) break;

                    AudioManager.Instance.StopBGM();
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.DEATH);

                    SetState(STATE.DEAD);
                    break;

                case STATE.DEAD: //--無敵で死亡したときなど
                    // Dead runs once the death motion started in DEAD_ACT has finished, and again
                    // on each later frame for as long as this state is kept.
                    if (IsMotionWait() == false)
                    {
                        Dead();
                    }
                    break;
            }
        }

        /// <summary>
        /// Moves the dying body along deadDir, reflecting it off each stage edge it crosses, and
        /// returns true once the body has been pulled back to the centre.
        /// </summary>
        protected override bool DeadAct()
        {
            if (coll2dObj) coll2dObj.SetActive(false);
            if (hitCollObj) hitCollObj.SetActive(false);

            bool sliip = false;
            bool bound = false;
            // A horizontal bounce happens only when the body moves toward the edge it crossed. The
            // position is clamped to that edge and the x component becomes a unit value pointing
            // back, so a zero x component never bounces.
            if(deadDir.x < 0)
            {
                if(transform.position.x < StageManager.Instance.stageMinX)
                {
                    sliip = true;
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);

                    transform.position = new Vector3(StageManager.Instance.stageMinX, transform.position.y, transform.position.z);
                    deadDir.x = 1.0f;

                    AudioManager.Instance.PlaySE("SE231", transform.position.x);
                    Vector3 effPos1 = transform.position + Vector3.left * 2.5f;
                    EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, effPos1);
                }
            }
            else if (deadDir.x > 0)
            {
                if (transform.position.x > StageManager.Instance.stageMaxX)
                {
                    sliip = true;
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);

                    transform.position = new Vector3(StageManager.Instance.stageMaxX, transform.position.y, transform.position.z);
                    deadDir.x = -1.0f;

                    AudioManager.Instance.PlaySE("SE231", transform.position.x);
                    Vector3 effPos2 = transform.position + Vector3.right * 2.5f;
                    EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, effPos2);
                }
            }
            // Floor bounces trigger 1 unit above stageMinY and place the body half its height (3
            // units) above it. Ceiling bounces trigger at, and clamp to, 1 unit below stageMaxY.
            if (deadDir.y < 0)
            {
                if (transform.position.y < StageManager.Instance.stageMinY + 1.0f)
                {
                    bound = true;
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);

                    transform.position = new Vector3(transform.position.x, StageManager.Instance.stageMinY + size_y * 0.5f, transform.position.z);
                    deadDir.y = 1.0f;

                    AudioManager.Instance.PlaySE("SE231", transform.position.x);
                    Vector3 effPos3 = transform.position;
                    EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, effPos3);
                }
            }
            else if (deadDir.y > 0)
            {
                if (transform.position.y > StageManager.Instance.stageMaxY - 1.0f)
                {
                    bound = true;
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);

                    transform.position = new Vector3(transform.position.x, StageManager.Instance.stageMaxY - 1.0f, transform.position.z);
                    deadDir.y = -1.0f;

                    AudioManager.Instance.PlaySE("SE231", transform.position.x);
                    Vector3 effPos4 = transform.position + Vector3.up * 5.0f;
                    EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, effPos4);
                }
            }

            // After five frames with a bounce, deadDir is re-aimed at CENTER_MIDDLE on every
            // frame.
            if(deadBoundsCnt >= 5)
            {
                deadPos = moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE];
                deadDir = deadPos - transform.position;
                float range = Vector3.Distance(deadPos, transform.position);
                // Caps the speed so that one frame's move cannot pass the target. With a range of
                // 0.5 and a deltaTime of 0.02, the cap is 25 units per second. Because
                // deadActSpeed is a field, the lowered value carries into later frames.
                deadActSpeed = deadActSpeed > range / Time.deltaTime ? range / Time.deltaTime : deadActSpeed;

                // Within 1 unit the body stops, and UpdateProc moves on to the death motion.
                if (range <= 1.0f)
                {
                    rb.velocity = Vector2.zero;
                    return true;
                }
            }
            
            // Counts frames that had at least one bounce, so hitting a corner in a single frame
            // adds only 1.
            if(sliip || bound)
            {
                deadBoundsCnt++;
            }

            if (rb)
            {
                // Normalizing keeps the speed independent of the flipped components and of the
                // distance to the centre.
                rb.velocity = deadDir.normalized * deadActSpeed;
            }

            return false;
        }

        /// <summary>
        /// Reports the boss as flying and never grounded. HP is passed to the model only when the
        /// rate has changed.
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

        /// <summary>
        /// From SUMMON, WIND follows once summonListCnt exceeds 4 (five waves built, and the
        /// counter is reset to 0) or once the enemy count reaches SUMMON_MAX, which leaves the
        /// counter unchanged. Otherwise SUMMON repeats.
        /// </summary>
        private ACT_STATE GetNextAct()
        {
            switch (actState)
            {
                case ACT_STATE.IDLE:
                    return ACT_STATE.SUMMON;

                case ACT_STATE.SUMMON:
                    if (summonListCnt > 4)  
                    {
                        summonListCnt = 0;
                        return ACT_STATE.WIND;
                    }
                    else if(EnemyManager.Instance.GetEnemyNum() >= SUMMON_MAX)
                    {
                        return ACT_STATE.WIND;
                    }
                    else
                    {
                        return ACT_STATE.SUMMON;   
                    }

                case ACT_STATE.WIND:
                    return ACT_STATE.IDLE;
            }
            return ACT_STATE.IDLE;
        }
        private void SetNextAct()
        {
            SetAct(GetNextAct());
        }
        /// <summary>
        /// Cancels the running act and returns the boss to a neutral state: model rotation and
        /// scale, all act flags, the stage wind rate and the movement sound. Whether the colliders
        /// are active follows whether the boss is held in a bubble.
        /// </summary>
        private void StopAct()
        {
            actState = ACT_STATE.NONE;
            modelParent.localRotation = Quaternion.identity;
            modelParent.localScale = Vector3.one;

            // Stops each tracked enumerator and then empties the list, so OnEnable will not
            // restart them.
            foreach (IEnumerator co in actCoroutineList)
            {
                StopCoroutine(co);
            }
            actCoroutineList.Clear();
            isShotMot = false;
            windStop = false;
            StageManager.Instance.ResetWindPowerUpRate();

            if (isCapturedBubble == false)
            {
                if (coll2dObj) coll2dObj.SetActive(true);
                if (hitCollObj) hitCollObj.SetActive(true);
            }
            else
            {
                if (coll2dObj) coll2dObj.SetActive(false);
                if (hitCollObj) hitCollObj.SetActive(false);
            }


            isTired = false;
            isDizzy = false;
            isSummon = false;
            isShotMot = false;

            AudioManager.Instance.StopSE(moveZSE);
        }
        private void SetAct(ACT_STATE _actState)
        {
            // Every act switch goes through StopAct first, so the previous coroutine and its wind
            // change are gone before the new act starts.
            StopAct();

            actState = _actState;

            // Each act begins from the IDLE motion.
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);


            switch (actState)
            {
                case ACT_STATE.IDLE:
                    AddActCoroutine(IdleActCoroutine());
                    break;

                case ACT_STATE.SUMMON:
                    AddActCoroutine(SummonActCoroutine());
                    break;

                case ACT_STATE.WIND:
                    AddActCoroutine(WindActCoroutine());
                    break;
            }
        }

        void AddActCoroutine(IEnumerator coMethod)
        {
            // The same enumerator is both started and stored, which is what lets StopCoroutine and
            // OnEnable find it later.
            StartCoroutine(coMethod);
            actCoroutineList.Add(coMethod);
        }
        void SubActCoroutine(IEnumerator coMethod)
        {
            StopCoroutine(coMethod);
            actCoroutineList.Remove(coMethod);
        }

        /// <summary>
        /// Flies to CENTER_UP at walk speed scaled by the anger rate, turns toward CENTER_DOWN and
        /// hands over to the next act, which after IDLE is always SUMMON.
        /// </summary>
        IEnumerator IdleActCoroutine()
        {
            isHitMot = true;
            while (IsMotionWait()) yield return null;

            Vector3 targetpos = moveTargetPos[(int)MOVE_TARGET.CENTER_UP];
            SetTurn(targetpos);
            while (IsTurnWait()) yield return null;

            while (!MoveTarget(targetpos, param.GetWalkSpeed() * GetAngrySpeedRate())) yield return null;

            SetTurn(moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]);
            while (IsTurnWait()) yield return null;

            SetNextAct();
        }

        /// <summary>
        /// Flies to CENTER_UP and faces the nearest player, then builds the wave chosen by
        /// summonListCnt and releases its enemies one at a time through the ATTACK1 animation event
        /// before choosing the next act.
        /// </summary>
        IEnumerator SummonActCoroutine()
        {
            if (moveTargetPos.Length == 0)
            {
                yield return null;
                SetNextAct();
                yield break;
            }

            float waitTimer = 0.0f;
 
            moveTargetList.Clear();
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.CENTER_UP]);

            int targetID = 0;

            if (moveTargetList.Count <= targetID)
            {
                yield return null;
                SetNextAct();
                yield break;
            }

            // Waits for any turn or shot motion still running before turning toward the first
            // point.
            while (IsTurnWait() || isShotMot)
            {
                yield return null;
            }

            SetTurn(moveTargetList[targetID]);

            // ターンモーション待ち
            while (IsTurnWait() || isShotMot)
            {
                yield return null;
            }

            bool move = true;

            // Walks the route point by point. On reaching a point whose successor lies on the
            // other side, it turns, waits for the turn and pauses for shotChargeWait. With the
            // single CENTER_UP point, the loop ends on arrival.
            while (move)
            {
                if (moveTargetList.Count <= targetID)
                {
                    move = false;
                    yield return null;
                    continue;
                }
                
                if (MoveTarget(moveTargetList[targetID], param.GetWalkSpeed() * GetAngrySpeedRate()))
                {
                    targetID++;
                    if (targetID >= moveTargetList.Count)
                    {
                        move = false;
                    }
                    else if (moveTargetList[targetID].x != 0.0f && TargetIsLeft(moveTargetList[targetID]) != isLeft)
                    {
                        while (isShotMot) yield return null;

                        if (SetTurn(moveTargetList[targetID]))
                        {
                            while (IsTurnWait() || isShotMot)
                            {
                                yield return null;
                            }
                            if (targetID > 0)
                            {
                                waitTimer = 0.0f;
                                while (waitTimer < shotChargeWait)
                                {
                                    waitTimer += Time.deltaTime;
                                    yield return null;
                                }
                            }
                        }
                    }
                }
                else
                {
                    yield return null;
                }
            }

            // Passes whether the nearest player lies to the left of the boss.
            Vector3 defaultVec = PlayerManager.Instance.GetNearPlayerDir(this.transform.position);
            SetTurn(defaultVec.x < 0);

            while (IsTurnWait())
            {
                yield return null;
            }

            // Faces the front and holds for half a second before checking the enemy cap.
            modelCtrl.SetMotionState_Face(ModelController.FACE.FRONT);
            waitTimer = 0.0f;
            while (waitTimer < shotChargeWait)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            while (IsMotionWait())
            {
                yield return null;
            }

            // At the cap the wave is skipped without advancing summonListCnt, so the same wave is
            // tried on the next cycle.
            if (EnemyManager.Instance.GetEnemyNum() >= SUMMON_MAX)
            {
                SetNextAct();
                yield break;
            }

            //--召喚
            isSummon = false;
            // isSummon is cleared before the wave so that a signal left over from earlier cannot
            // skip an entry.
            summonList.Clear();

            // Waves 0 to 3 hold two enemies and wave 4 holds four. Any other value would leave the
            // list empty, so none of the branches below would summon.
            switch (summonListCnt)
            {
                case 0:
                    summonList.Add(new BossObject.SummonInfo(ENEMY_KIND.DRUNK_S, summonPos[(int)SUMMON_TARGET.POS_1], true));
                    summonList.Add(new BossObject.SummonInfo(ENEMY_KIND.DRUNK_S, summonPos[(int)SUMMON_TARGET.POS_2], false));
                    break;

                case 1:
                    summonList.Add(new BossObject.SummonInfo(ENEMY_KIND.BOUND, summonPos[(int)SUMMON_TARGET.POS_1], true));
                    summonList.Add(new BossObject.SummonInfo(ENEMY_KIND.BOUND, summonPos[(int)SUMMON_TARGET.POS_2], false));
                    break;

                case 2:
                    summonList.Add(new BossObject.SummonInfo(ENEMY_KIND.SHOOTER_3, summonPos[(int)SUMMON_TARGET.POS_0], false));
                    summonList.Add(new BossObject.SummonInfo(ENEMY_KIND.SHOOTER_3, summonPos[(int)SUMMON_TARGET.POS_3], true));

                    break;
                case 3:
                    summonList.Add(new BossObject.SummonInfo(ENEMY_KIND.WALK, summonPos[(int)SUMMON_TARGET.POS_1], false));
                    summonList.Add(new BossObject.SummonInfo(ENEMY_KIND.WALK, summonPos[(int)SUMMON_TARGET.POS_2], true));

                    break;
                case 4:
                    summonList.Add(new BossObject.SummonInfo(ENEMY_KIND.DRUNK_B, summonPos[(int)SUMMON_TARGET.POS_6], true));
                    summonList.Add(new BossObject.SummonInfo(ENEMY_KIND.DRUNK_B, summonPos[(int)SUMMON_TARGET.POS_4], false));
                    summonList.Add(new BossObject.SummonInfo(ENEMY_KIND.DRUNK_B, summonPos[(int)SUMMON_TARGET.POS_5], true));
                    summonList.Add(new BossObject.SummonInfo(ENEMY_KIND.DRUNK_B, summonPos[(int)SUMMON_TARGET.POS_7], false));

                    break;
            }

            // Advances as soon as the wave is built, even if too few slots remain for any branch
            // below to run.
            summonListCnt++;

            summonID = 0;

            // The branch depends on wave size and free slots. A four-enemy wave needs four slots
            // and plays POST_ATTACK5; a two-enemy wave needs two and plays POST_ATTACK4. For
            // example, a two-enemy wave with 10 enemies present takes the second branch, while 11
            // enemies sends it to the third branch, which summons only the first entry.
            if (summonList.Count == 4 && SUMMON_MAX - EnemyManager.Instance.GetEnemyNum() >= 4)
            {
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK1);

                // Half-second charge after ATTACK1, before the follow-up motion that produces the
                // summon events.
                shotChargeTimer = shotChargeWait;
                while (shotChargeTimer > 0.0f)
                {
                    shotChargeTimer -= Time.deltaTime;
                    yield return null;
                }

                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK5);

                bool summon = true;
                while (summon)
                {
                    if (summonList.Count <= summonID)
                    {
                        summon = false;
                        yield return null;
                    }
                    else
                    {
                        // Stops only when the count is strictly above the cap; reaching it exactly
                        // does not end the loop.
                        if (EnemyManager.Instance.GetEnemyNum() > SUMMON_MAX)
                        {
                            summon = false;
                            yield return null;
                        }
                        else
                        {
                            //--召喚
                            isShotMot = true;
                            // For each entry, marks a shot motion, clears isSummon and publishes
                            // summonInfo so the next ATTACK1 event spawns this enemy, with the
                            // face turned to the side where it will appear.
                            isSummon = false;
                            summonInfo = summonList[summonID];
                            // The face points toward the side of the target: LEFT when the
                            // target lies left of the boss, RIGHT otherwise.
                            modelCtrl.SetMotionState_Face(summonInfo.pos.x < transform.position.x ? ModelController.FACE.LEFT : ModelController.FACE.RIGHT);
                            yield return null;

                            // Moves on as soon as the event has fired or the model's motion has
                            // ended, whichever comes first. The check starts one frame after the
                            // entry is published.
                            while (isSummon == false && modelCtrl.IsMotionWait())
                            {
                                yield return null;
                            }

                            summonID++;
                            if (summonID >= summonList.Count)
                            {
                                summon = false;
                            }
                        }
                    }
                    // Adds one frame between entries.
                    yield return null;
                }
            }
            else if (summonList.Count == 2 && SUMMON_MAX - EnemyManager.Instance.GetEnemyNum() >= 2)
            {
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK1);

                shotChargeTimer = shotChargeWait;
                while (shotChargeTimer > 0.0f)
                {
                    shotChargeTimer -= Time.deltaTime;
                    yield return null;
                }

                // Runs the same per-entry loop as the four-enemy wave, but the events come from
                // POST_ATTACK4.
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK4);

                bool summon = true;
                while (summon)
                {
                    if (summonList.Count <= summonID)
                    {
                        summon = false;
                        yield return null;
                    }
                    else
                    {
                        if (EnemyManager.Instance.GetEnemyNum() > SUMMON_MAX)
                        {
                            summon = false;
                            yield return null;
                        }
                        else
                        {
                            //--召喚
                            isShotMot = true;
                            isSummon = false;
                            summonInfo = summonList[summonID];
                            modelCtrl.SetMotionState_Face(summonInfo.pos.x < transform.position.x ? ModelController.FACE.LEFT : ModelController.FACE.RIGHT);
                            yield return null;

                            while (isSummon == false && modelCtrl.IsMotionWait())
                            {
                                yield return null;
                            }

                            summonID++;
                            if (summonID >= summonList.Count)
                            {
                                summon = false;
                            }
                        }
                    }
                    yield return null;
                }
            }
            else if (summonList.Count > 1 && SUMMON_MAX - EnemyManager.Instance.GetEnemyNum() >= 1)
            {
                // Used for waves that do not fit their own branch. A single entry gets its own
                // ATTACK1 charge and a POST_ATTACK1 with the face already set, and the loop ends
                // after that one entry.
                bool summon = true;
                while (summon)
                {
                    if (summonList.Count <= summonID)
                    {
                        summon = false;
                        yield return null;
                    }
                    else
                    {
                        if (EnemyManager.Instance.GetEnemyNum() > SUMMON_MAX)
                        {
                            summon = false;
                            yield return null;
                        }
                        else
                        {
                            //モーションを再生すると側面から当たり判定が出る時がある

                            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK1);

                            shotChargeTimer = shotChargeWait;
                            while (shotChargeTimer > 0.0f)
                            {
                                shotChargeTimer -= Time.deltaTime;
                                yield return null;
                            }

                            //--召喚
                            isShotMot = true;
                            isSummon = false;
                            summonInfo = summonList[summonID];
                            modelCtrl.SetMotionTriggerWithFace(ModelController.MOTION_TRIGGER.POST_ATTACK1, summonInfo.pos.x < transform.position.x ? ModelController.FACE.LEFT : ModelController.FACE.RIGHT);
                            yield return null;

                            while (isSummon == false && modelCtrl.IsMotionWait())
                            {
                                yield return null;
                            }

                            summonID++;

                            // Waits for the boss's own motion to finish before ending the loop.
                            while (IsMotionWait())
                            {
                                yield return null;
                            }
                            summon = false;
                        }
                    }
                    yield return null;
                }
            }

            // After any branch, or none, the act waits for motions to finish, clears isShotMot and
            // holds half a second before calling SetNextAct.
            while (IsMotionWait())
            {
                yield return null;
            }

            isShotMot = false;

            waitTimer = 0.0f;
            while (waitTimer < shotChargeWait)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            SetNextAct();
        }

        /// <summary>
        /// Flies to CENTER_UP and faces the nearest player as the summon act does, then plays
        /// ATTACK2 and POST_ATTACK2. Once windStop is raised, it applies the stage wind for
        /// windCtrlTime and resets it before moving on to IDLE.
        /// </summary>
        IEnumerator WindActCoroutine()
        {
            if (moveTargetPos.Length == 0)
            {
                yield return null;
                SetNextAct();
                yield break;
            }

            float waitTimer = 0.0f;

            moveTargetList.Clear();
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.CENTER_UP]);

            int targetID = 0;

            if (moveTargetList.Count <= targetID)
            {
                yield return null;
                SetNextAct();
                yield break;
            }

            while (IsTurnWait() || isShotMot)
            {
                yield return null;
            }

            SetTurn(moveTargetList[targetID]);

            // ターンモーション待ち
            while (IsTurnWait() || isShotMot)
            {
                yield return null;
            }

             bool move = true;

            while(move)
            {
                if (moveTargetList.Count <= targetID)
                {
                    move = false;
                    yield return null;
                    continue;
                }

                if (MoveTarget(moveTargetList[targetID], param.GetWalkSpeed() * GetAngrySpeedRate()))
                {                   
                    targetID++;
                    if (targetID >= moveTargetList.Count)
                    {
                        move = false;
                    }
                    else if (moveTargetList[targetID].x != 0.0f && TargetIsLeft(moveTargetList[targetID]) != isLeft)
                    {
                        while (isShotMot) yield return null;

                        if (SetTurn(moveTargetList[targetID]))
                        {
                            while (IsTurnWait() || isShotMot)
                            {
                                yield return null;
                            }

                            if (targetID > 0)
                            {
                                waitTimer = 0.0f;
                                while (waitTimer < shotChargeWait)
                                {
                                    waitTimer += Time.deltaTime;
                                    yield return null;
                                }
                            }
                        }
                    }
                }
                else
                {
                    yield return null;
                }
            }

            Vector3 defaultVec = PlayerManager.Instance.GetNearPlayerDir(this.transform.position);
            SetTurn(defaultVec.x < 0);

            while (IsTurnWait())
            {
                yield return null;
            }

            modelCtrl.SetMotionState_Face(ModelController.FACE.FRONT);

            waitTimer = 0.0f;
            while (waitTimer < shotChargeWait)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            while (IsMotionWait())
            {
                yield return null;
            }

            // ATTACK2 is given windWait (5 s) before its motion is awaited, so this act always
            // takes at least that long.
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK2);

            waitTimer = 0.0f;
            while (waitTimer < windWait)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            while (IsMotionWait())
            {
                yield return null;
            }

            // Cleared here so that only an ATTACK2 event arriving after this point starts the
            // wind.
            windStop = false;
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK2);
            while (IsMotionWait())
            {
                yield return null;
            }

            // Waits with no time limit. If no such event arrives, the act stays here until StopAct
            // cancels it.
            while (windStop == false)
            {
                yield return null;
            }

            // The changed wind power lasts 10 s. StopAct also resets it, so capture or death ends
            // it as well.
            StageManager.Instance.SetWindPowerUpRate(windPower);

            waitTimer = 0.0f;
            while (waitTimer < windCtrlTime)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            StageManager.Instance.ResetWindPowerUpRate();

            SetNextAct();
        }

        /// <summary>
        /// Any overlapping body whose Rigidbody's GameObject has an IHitAttackEnemy component is
        /// hit with the NORMAL death kind, in a direction pointing from the boss to that body.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D col)
		{
            if (col.attachedRigidbody == null) return;

            IHitAttackEnemy hitObj = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();

            if (hitObj != null)
            {
                hitObj.HitEnemyAttack(col.attachedRigidbody.transform.position - transform.position, DEATH_KIND.NORMAL);
            }
        }
        /// <summary>
        /// Repeats the hit for as long as the overlap lasts, so a target that stays inside is hit
        /// on each physics step that reports it.
        /// </summary>
        private void OnTriggerStay2D(Collider2D col)
        {
            if (col.attachedRigidbody == null) return;

            IHitAttackEnemy hitObj = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();

            if (hitObj != null)
            {
                hitObj.HitEnemyAttack(col.attachedRigidbody.transform.position - transform.position, DEATH_KIND.NORMAL);
            }
        }

        /// <summary>
        /// Pause and Resume only flip isPause, which gates UpdateProc; repeated calls are ignored.
        /// </summary>
        void IPausableObject.Pause()
        {
            if (isPause == true)
            {
                return;
            }
            isPause = true;
        }

        void IPausableObject.Resume()
        {
            if (isPause == false)
            {
                return;
            }
            isPause = false;
        }
    }
}
