/*
 * Runs a flying boss: a per-frame update, subscribed in Start, moves the boss through the
 * base-class states (waiting, acting, captured, released, dying, dead), and while acting it loops
 * three attack patterns, IDLE then MOVE_BOM then BIG_BOM. Each pattern is one or two coroutines
 * kept in actCoroutineList, so StopAct, OnDisable and OnEnable can stop or restart them together.
 * Movement targets come from a 3x3 grid of points that InitMoveTarget builds once from the stage
 * bounds, and it must run before any coroutine reads moveTargetPos. Animation events reach
 * ModelCtrlListener, which spawns a bomb on ATTACK3 and sets isBomber on ATTACK2, and the big-bomb
 * coroutine waits for that flag. The isShotMot flag is shared between the shooting coroutine and
 * the movement coroutines, so turns and later moves wait until a shot motion has finished.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace LORNEREX
{
    /// <summary>
    /// Boss behaviour built on BossObject; pausing only sets the isPause flag, which UpdateProc
    /// checks.
    /// </summary>
    public class Boss3ObjectHard : BossObject, IPausableObject
    {
		#region 定数・列挙型 

		private const float shotWait = 1f;
		/// <summary>
		/// Seconds the boss waits facing front after the big-bomb sweep, before it triggers
		/// POST_ATTACK2.
		/// </summary>
		private const float bomWait = 2f;
		/// <summary>
		/// Seconds (about 1/30) that bomColi stays active for the big explosion.
		/// </summary>
		private const float bomAttackWait = 0.033333335f;
		/// <summary>
		/// Seconds the boss stays dizzy with the TIRED motion after the big explosion.
		/// </summary>
		private const float dizzyWait = 4f;

        /// <summary>
        /// Action patterns. SetAct picks one, GetNextAct cycles IDLE, MOVE_BOM, BIG_BOM, and
        /// StopAct sets NONE.
        /// </summary>
        enum ACT_STATE
        {
            NONE = 0,
            IDLE,
            MOVE_BOM,
            BIG_BOM,
            NUM,
        }

        /// <summary>
        /// Indexes into moveTargetPos. The index is column * 3 + row, with columns left, center,
        /// right and rows down, middle, up. The last three names are aliases of existing cells, so
        /// NUM stays 9.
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
            IDLE	= CENTER_UP,
            START	= CENTER_MIDDLE,
            BIG_BOM = CENTER_DOWN,
        }
     #endregion

        /// <summary>
        /// Collider that is on only during the big-bomb sweep, while hitCollObj is switched off.
        /// </summary>
        [SerializeField] protected GameObject boundHitCollObj;
        /// <summary>
        /// Explosion collider. It is switched on for bomAttackWait after the ATTACK2 event during
        /// the big bomb.
        /// </summary>
        [SerializeField] protected GameObject bomColi;

        /// <summary>
        /// Extra multiplier on walk speed, used only for the big-bomb sweep.
        /// </summary>
        private float bigBombWalkSpeedRate = 0.6f;

        private ACT_STATE actState = ACT_STATE.IDLE;

        /// <summary>
        /// Holds nine grid points, filled by InitMoveTarget.
        /// </summary>
        private Vector3[] moveTargetPos = new Vector3[(int)MOVE_TARGET.NUM];
        /// <summary>
        /// Route buffer shared by MoveActCoroutine and BigBomAttackActCoroutine. Each clears and
        /// refills it, which works because SetAct stops the previous act's coroutines first.
        /// </summary>
        private List<Vector3> moveTargetList = new List<Vector3>();

        /// <summary>
        /// Set by the ATTACK2 animation event when IsEnableShot allows it, and set or cleared by
        /// the big-bomb coroutine, which waits on it to time the explosion.
        /// </summary>
        private bool isBomber = false;

        /// <summary>
        /// Horizontal distance within which GetBomDir aims the bomb left or right instead of up.
        /// </summary>
        private const float BOM_LENGTH = 10.0f;
        /// <summary>
        /// Boss extents, used to inset the move range from the stage edges.
        /// </summary>
        private const float size_x	=	3.0f;
	    private const float size_y	=	6.0f;

		// OnDisable
        private void OnDisable()
        {
            // The coroutines are stopped but stay in actCoroutineList, so OnEnable can start the
            // same enumerators again and they continue from their last yield.
            PauseActCoroutine();
        }

        // OnEnable
        private void OnEnable()
        {
            ResumeActCoroutine();
        }

        /// <summary>
        /// スタックしている休憩を停止する
        /// </summary>
        private void PauseActCoroutine()
        {
            foreach (IEnumerator coMethod in actCoroutineList.ToArray())
            {
                StopCoroutine(coMethod);
            }
        }

        /// <summary>
        /// 休憩を再開
        /// </summary>
        private void ResumeActCoroutine()
        {
            foreach (IEnumerator coMethod in actCoroutineList.ToArray())
            {
                StartCoroutine(coMethod);
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            if (this.boundHitCollObj)
            {
                this.boundHitCollObj.SetActive(false);
            }

            if (this.bomColi)
            {
                this.bomColi.SetActive(false);
            }

            InitMoveTarget();

            Init();

            // UpdateProc runs once per frame through UniRx. AddTo ends the subscription when the
            // GameObject is destroyed.
            this.UpdateAsObservable()
                .Subscribe(_ => { UpdateProc(); })
                .AddTo(gameObject);
        }

        private void OnDestroy()
        {
            ReturnModel();
            // Stops the running act coroutines and resets the act state while the boss is being
            // destroyed.
            StopAct();
        }

        /// <summary>
        /// Picks the bomb's direction from the nearest player. Example: boss at x=0 and player at
        /// x=4 gives |4| &lt; 10 and 4 &gt;= 0, so RIGHT. A player at x=-12, or no player at all,
        /// gives UP. Equal x counts as RIGHT.
        /// </summary>
        EnemyShotBom.BOM_DIR GetBomDir()
        {
            PlayerObject player = global::Singleton<PlayerManager>.Instance.GetNearPlayer(this.transform.position);
            if (player && Mathf.Abs(player.transform.position.x - this.transform.position.x) < BOM_LENGTH)
            {
                if (player.transform.position.x >= this.transform.position.x)
                {
                    return EnemyShotBom.BOM_DIR.RIGHT;
                }
                else
                {
                    return EnemyShotBom.BOM_DIR.LEFT;
                }
            }
            else
            {
                return EnemyShotBom.BOM_DIR.UP;
            }
        }

        /// <summary>
		/// モデルコントローラのリスナーを設定
		/// </summary>
        protected override void ModelCtrlListener(AnimationEvent.ActionInfo info)
        {
            // Reacts to animation events from the model controller. ATTACK2 signals the big bomb,
            // and ATTACK3 spawns the small bomb.
            switch (info._actionType)
            {
                  // Setting isBomber here lets BigBomAttackActCoroutine leave its wait after
                  // POST_ATTACK2 and set off the explosion.
                  case AnimationEvent.ACTION_TYPE.ATTACK2:
                    if (IsEnableShot())
                    {
                        this.isBomber = true;
                    }
                    break;

                case AnimationEvent.ACTION_TYPE.ATTACK3:
                    // No bomb is made without a model controller or when CheckTakeBullet refuses.
                    if (this.modelCtrl == null || !this.modelCtrl.CheckTakeBullet())
                    {
                        return;
                    }

                    if (IsEnableShot())
                    {
                        // The bomb starts moving straight down from the event's transform, and
                        // SetBomDir adds the sideways or upward direction from GetBomDir.
                        Vector3 dir = Vector3.down;

                        // ボム発生
                        EnemyShotBom shot = global::Singleton<EnemyShotManager>.Instance.ShotCreateBom();

                        if (shot)
                        {
                            shot.Init
                            (
                                this.hitCollObj,
                                info._transform.position,
                                dir,
                                BULLET_KIND.ENEMY_BOM,
                                this.modelCtrl,
                                1.0f,
                                1.0f
                            );
                            shot.SetPierceS(false);
                            shot.SetBomDir(GetBomDir());
                        }

                        // Clears the shot flag right at the spawn frame, so waiting movement can
                        // go on before the ATTACK3 motion ends.
                        this.isShotMot = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds the waypoint grid. Example: stageMinX=-20, stageMaxX=20, stageMaxY=30 gives left
        /// -17, right 17, bottom 1, top 30-6-3=21. Then center_x=0 and center_y=11, so the columns
        /// are at x -15, 0, 15 and the rows at y 1, 11, 13 (the up row is top minus 8).
        /// </summary>
        private void InitMoveTarget()
        {
            this.moveRangeLeft = global::Singleton<StageManager>.Instance.stageMinX + size_x;
            this.moveRangeRight = global::Singleton<StageManager>.Instance.stageMaxX - size_x;

            this.moveRangeBottom = 1.0f;
            this.moveRangeTop = global::Singleton<StageManager>.Instance.stageMaxY - size_y - size_x;

            float center_x = (this.moveRangeLeft + this.moveRangeRight) * 0.5f;
            float center_y = (this.moveRangeBottom + this.moveRangeTop) * 0.5f;

            this.moveTargetPos[(int)MOVE_TARGET.LEFT_DOWN] = new Vector3(this.moveRangeLeft + 2.0f, this.moveRangeBottom);
            this.moveTargetPos[(int)MOVE_TARGET.LEFT_MIDDLE] = new Vector3(this.moveRangeLeft + 2.0f, center_y);
            this.moveTargetPos[(int)MOVE_TARGET.LEFT_UP] = new Vector3(this.moveRangeLeft + 2.0f, this.moveRangeTop - 8.0f);
            this.moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN] = new Vector3(center_x, this.moveRangeBottom);
            this.moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE] = new Vector3(center_x, center_y);
            this.moveTargetPos[(int)MOVE_TARGET.CENTER_UP] = new Vector3(center_x, this.moveRangeTop - 8.0f);
            this.moveTargetPos[(int)MOVE_TARGET.RIGHT_DOWN] = new Vector3(this.moveRangeRight - 2.0f, this.moveRangeBottom);
            this.moveTargetPos[(int)MOVE_TARGET.RIGHT_MIDDLE] = new Vector3(this.moveRangeRight - 2.0f, center_y);
            this.moveTargetPos[(int)MOVE_TARGET.RIGHT_UP] = new Vector3(this.moveRangeRight - 2.0f, this.moveRangeTop - 8.0f);

            // The boss starts in the grid center.
            transform.localPosition = moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE];
        }

        private void UpdateProc()
        {
            // Unity's overloaded null check, true once the object has been destroyed.
            if (this == null)
			{
				return;
			}
			
			if (this.isPause)
			{
				return;
			}
			
            // Stops the movement sound when the stage leaves the GAME state.
            if (global::Singleton<StageManager>.Instance.GetState() != StageManager.FSM_STATE.GAME && this.moveZSE.status == CriAtomExPlayback.Status.Playing)
            {
                AudioManager.Instance.StopSE(this.moveZSE);
            }

            switch (GetState())
            {
                // Counts down waitTimer, then waits for the player to be ready before starting the
                // IDLE act. Colliders and SetBossReady are refreshed on every frame of this state.
                case STATE.ACT_WAIT:
                    if (IsMotionWait())
                    {
                        break;
                    }

                    UpdateAuraEffect();
                    if (this.waitTimer > 0.0f)
                    {
                        this.waitTimer -= Time.deltaTime;
                    }
                    else if (global::Singleton<PlayerManager>.Instance.IsReady())
                    {
                        SetAct(ACT_STATE.IDLE);

                        this.isHitMot = true;
                        SetState(STATE.ACT);
                    }

                    if (this.coll2dObj)
                    {
                        this.coll2dObj.SetActive(true);
                    }

                    if (this.hitCollObj)
                    {
                        this.hitCollObj.SetActive(true);
                    }

                    SetBossReady();

                    break;

                case STATE.ACT:
                    ActUpdateBase();
                    // While captured in a bubble, the boss is pinned to its parent's local origin
                    // and counts as neither grounded nor on the ceiling.
                    if (!this.isCapturedBubble)
                    {
                        this.isGround = IsGround();
                        this.isCeil = IsCeil();
                        SetMotionParam();
                    }
                    else
                    {
                        this.transform.localPosition = Vector3.zero;
                        this.transform.localScale = Vector3.one;
                        this.transform.localRotation = Quaternion.identity;
                        this.isGround = false;
                        this.isCeil = false;
                    }
                    break;

                case STATE.CAPTURE:
                    // StopAct runs every frame while captured, so no act coroutine can restart.
                    // The state moves to CAPTURE_WAIT once the motion ends.
                    StopAct();

                    if (IsMotionWait())
                    {
                        break;
                    }
                    SetState(STATE.CAPTURE_WAIT);
                    break;

                case STATE.RELEASE:
                    // On release, the boss plays the angry motion at the current anger level, then
                    // RELEASE_WAIT starts the act cycle again from IDLE.
                    StopAct();

                    if (IsMotionWait())
                    {
                        break;
                    }

                    // 怒りモーションの設定
                    this.modelCtrl.SetMotionState_Angry(GetAngryLv());
                    this.modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ANGRY);

                    SetState(STATE.RELEASE_WAIT);
                    break;

                case STATE.RELEASE_WAIT:
                    if (IsMotionWait())
                    {
                        break;
                    }

                    SetAct(ACT_STATE.IDLE);
                    SetState(STATE.ACT);
                    break;

                case STATE.DEAD_ACT:
                    // DeadAct is called every frame until it reports that the boss has come to
                    // rest at the center. Then the BGM stops, the DEATH motion plays, and DEAD
                    // calls Dead once that motion has finished.
                    StopAct();
                    UpdateAuraEffect();
                    // 速度を元に戻す
                    SetSpeedDownRate(1.0f);

                    if (this.coll2dObj)
                    {
                        this.coll2dObj.SetActive(false);
                    }

                    if (this.hitCollObj)
                    {
                        this.hitCollObj.SetActive(false);
                    }

                    if (DeadAct())
                    {
                        AudioManager.Instance.StopBGM();

                        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.DEATH);
                        SetState(STATE.DEAD);
                    }
                    break;

                case STATE.DEAD:
                    if (!IsMotionWait())
                    {
                        Dead();
                    }
                    break;
            }
        }

        /// <summary>
        /// Bounces the dying boss off the stage edges. Each edge hit flips that axis of deadDir,
        /// snaps the boss back inside, plays the impact effect and sound, and adds one to
        /// deadBoundsCnt per frame, even if both axes hit in that frame. From five bounces on, the
        /// boss flies toward CENTER_MIDDLE and returns true once within 1 unit.
        /// </summary>
        protected override bool DeadAct()
        {
            if (this.coll2dObj)
            {
                this.coll2dObj.SetActive(false);
            }

            if (this.hitCollObj)
            {
                this.hitCollObj.SetActive(false);
            }

            bool collX = false;
            bool collY = false;

            if (deadDir.x < 0.0f && transform.position.x < global::Singleton<StageManager>.Instance.stageMinX)
            {
                collX = true;
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);
                transform.position = new Vector3(global::Singleton<StageManager>.Instance.stageMinX, transform.position.y, transform.position.z);
                deadDir.x = 1.0f;

				Vector3 ePos	=	transform.position + Vector3.left * 2.5f;
				EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, ePos, Vector3.zero, Vector3.one);
				AudioManager.Instance.PlaySE("SE231", transform.position.x);
            }
            else if (deadDir.x > 0.0f && transform.position.x > global::Singleton<StageManager>.Instance.stageMaxX)
            {
                collX = true;
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);
                transform.position = new Vector3(global::Singleton<StageManager>.Instance.stageMaxX, transform.position.y, transform.position.z);
                deadDir.x = -1.0f;

				Vector3 ePos	=	transform.position + Vector3.right * 2.5f;
				EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, ePos, Vector3.zero, Vector3.one);
				AudioManager.Instance.PlaySE("SE231", transform.position.x);
            }

            // The floor check fires below stageMinY+1 but snaps to stageMinY+3, so the next frame
            // starts clear of the threshold.
            if (deadDir.y < 0.0f && transform.position.y < global::Singleton<StageManager>.Instance.stageMinY + 1.0f)
            {
                collY = true;
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);
                transform.position = new Vector3(transform.position.x, global::Singleton<StageManager>.Instance.stageMinY + 3.0f, transform.position.z);
                deadDir.y = 1.0f;

				Vector3 ePos	=	transform.position;
				EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, ePos, Vector3.zero, Vector3.one);
				AudioManager.Instance.PlaySE("SE231", transform.position.x);
            }
            else if (deadDir.y > 0.0f && transform.position.y > global::Singleton<StageManager>.Instance.stageMaxY - 1.0f)
            {
                collY = true;
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);
                transform.position = new Vector3(transform.position.x, global::Singleton<StageManager>.Instance.stageMaxY - 1.0f, transform.position.z);
                deadDir.y = -1.0f;

				Vector3 ePos	=	transform.position + Vector3.up * 5.0f;
				EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, ePos, Vector3.zero, Vector3.one);
				AudioManager.Instance.PlaySE("SE231", transform.position.x);
            }

            // The count is checked before this frame's bounce is added, so homing starts on the
            // frame after the fifth bounce.
            if (this.deadBoundsCnt >= 5)
            {
                this.deadPos = this.moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE];
                this.deadDir = (this.deadPos - transform.position);

                float length = Vector3.Distance(this.deadPos, transform.position);
                // Caps speed so that one frame's step cannot pass the target. Example: length 4
                // and deltaTime 0.02 give a cap of 200, so a speed of 30 stays 30.
                this.deadActSpeed = this.deadActSpeed > (length / Time.deltaTime) ? (length / Time.deltaTime) : this.deadActSpeed;

                if (length <= 1.0f)
                {
                    this.rb.velocity = Vector2.zero;
                    return true;
                }
            }

            if (collX || collY)
            {
                this.deadBoundsCnt++;
            }
            
            if (this.rb)
            {
                this.rb.velocity = this.deadDir.normalized * this.deadActSpeed;
            }

            return false;
        }

        /// <summary>
        /// Feeds the animator: the boss always counts as flying and never as grounded. HP is sent
        /// only when its rate has changed.
        /// </summary>
        protected override void SetMotionParam()
        {
            this.modelCtrl.SetMotionState_VelocityX(this.rb.velocity.x);
            this.modelCtrl.SetMotionState_VelocityY(this.rb.velocity.y);

            this.modelCtrl.SetMotionState_Ground(false);
            this.modelCtrl.SetMotionState_Flying(true);

            float hpRate = GetHPRate();

            if (this.motionHpRate != hpRate)
            {
                this.motionHpRate = hpRate;
                this.modelCtrl.SetMotionState_HP(this.motionHpRate, false);
            }
        }

        /// <summary>
        /// Gives the next act in the cycle. NONE and any other value fall back to IDLE.
        /// </summary>
        private ACT_STATE GetNextAct()
        {
            switch (this.actState)
            {
                case ACT_STATE.IDLE:
                    return ACT_STATE.MOVE_BOM;

                case ACT_STATE.MOVE_BOM:
                    return ACT_STATE.BIG_BOM;

                case ACT_STATE.BIG_BOM:
                    return ACT_STATE.IDLE;
            }

            return ACT_STATE.IDLE;
        }

        private void SetNextAct()
        {
            SetAct(GetNextAct());
        }

        /// <summary>
        /// Ends the current act. It stops and forgets every act coroutine, resets the model
        /// transform, sets the colliders (normal ones on unless captured, bomb and bound colliders
        /// off), clears the status flags and stops the movement sound. SetAct calls it first, so
        /// only one act's coroutines run at a time.
        /// </summary>
        private void StopAct()
        {
            this.actState = ACT_STATE.NONE;

            modelParent.localRotation = Quaternion.identity;
            modelParent.localScale = Vector3.one;

            foreach(IEnumerator coMethod in this.actCoroutineList)
            {
                StopCoroutine(coMethod);
            }
            this.actCoroutineList.Clear();

            this.isShotMot = false;
            if (!this.isCapturedBubble)
            {
                if (this.coll2dObj)
                {
                    this.coll2dObj.SetActive(true);
                }

                if (this.hitCollObj)
                {
                    this.hitCollObj.SetActive(true);
                }
            }
            else
            {
                if (this.coll2dObj)
                {
                    this.coll2dObj.SetActive(false);
                }

                if (this.hitCollObj)
                {
                    this.hitCollObj.SetActive(false);
                }
            }

            if (this.boundHitCollObj)
            {
                this.boundHitCollObj.SetActive(false);
            }

            if (this.bomColi)
            {
                this.bomColi.SetActive(false);
            }

            this.isTired = false;
            this.isDizzy = false;
            this.isSummon = false;

            this.isShotMot = false;
            AudioManager.Instance.StopSE(this.moveZSE);
        }

        /// <summary>
        /// Starts an act after StopAct. MOVE_BOM runs a movement coroutine and a shooting coroutine
        /// side by side. When the movement calls SetNextAct, StopAct ends the shooter too.
        /// </summary>
        private void SetAct(ACT_STATE _actState)
        {
            StopAct();

            this.actState = _actState;
            this.modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);

            switch (this.actState)
            {
                case ACT_STATE.IDLE:
                    AddActCoroutine(IdleActCoroutine());
                    break;

                case ACT_STATE.MOVE_BOM:
                    AddActCoroutine(MoveActCoroutine());
                    AddActCoroutine(ShotActCoroutine(GetShotWait()));
                    break;

                case ACT_STATE.BIG_BOM:
                    AddActCoroutine(BigBomAttackActCoroutine());
                    break;
            }
        }

        // 行動コルーチンの追加
        private void AddActCoroutine(IEnumerator coMethod)
        {
            StartCoroutine(coMethod);
            this.actCoroutineList.Add(coMethod);
        }

        // 行動コルーチンの削除
        private void SubActCoroutine(IEnumerator coMethod)
        {
            StopCoroutine(coMethod);
            this.actCoroutineList.Remove(coMethod);
        }

        #region コルーチン

        /// <summary>
        /// Waits for the current motion, turns and flies to CENTER_UP, then turns toward
        /// CENTER_DOWN and moves on to MOVE_BOM. MoveTarget returns true on arrival, which ends
        /// each movement loop.
        /// </summary>
        private IEnumerator IdleActCoroutine()
        {
            this.isHitMot = true;

            while (IsMotionWait())
            {
                yield return null;
            }

            Vector3 targetpos = this.moveTargetPos[(int)MOVE_TARGET.CENTER_UP];

            SetTurn(targetpos);
            while (IsTurnWait())
            {
                yield return null;
            }

            while (!MoveTarget(targetpos, param.GetWalkSpeed() * GetAngrySpeedRate()))
            {
                yield return null;
            }

            SetTurn(this.moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]);
            while (IsTurnWait())
            {
                yield return null;
            }

            SetNextAct();
        }

        /// <summary>
        /// Sweeps across the top row three times while ShotActCoroutine fires. If the nearest
        /// player lies to the right (x &gt; 0), the route is LEFT_UP, RIGHT_UP, LEFT_UP, otherwise
        /// the mirror of it. In both cases the first leg heads away from the player.
        /// </summary>
        private IEnumerator MoveActCoroutine()
        {
            if (this.moveTargetPos.Length == 0)
            {
                yield return null;
                SetNextAct();
                yield break;
            }

            moveTargetList.Clear();
            if (global::Singleton<PlayerManager>.Instance.GetNearPlayerDir(base.transform.position).x > 0.0f)
            {
                this.moveTargetList.Add(this.moveTargetPos[(int)MOVE_TARGET.LEFT_UP]);
                this.moveTargetList.Add(this.moveTargetPos[(int)MOVE_TARGET.RIGHT_UP]);
                this.moveTargetList.Add(this.moveTargetPos[(int)MOVE_TARGET.LEFT_UP]);
            }
            else
            {
                this.moveTargetList.Add(this.moveTargetPos[(int)MOVE_TARGET.RIGHT_UP]);
                this.moveTargetList.Add(this.moveTargetPos[(int)MOVE_TARGET.LEFT_UP]);
                this.moveTargetList.Add(this.moveTargetPos[(int)MOVE_TARGET.RIGHT_UP]);
            }

            bool move = true;

            // 次に目指す座標の配列IDの初期化
            int targetID = 0;
            if (this.moveTargetList.Count <= targetID)
            {
                yield return null;
                SetNextAct();
                yield break;
            }

            // Lets any running shot motion or turn finish before turning toward the first target.
            while (this.isShotMot || IsTurnWait())
            {
                yield return null;
            }

            SetTurn(this.moveTargetList[targetID]);
            while (IsTurnWait() || this.isShotMot)
            {
                yield return null;
            }

            while (move)
            {
                if (this.moveTargetList.Count <= targetID)
                {
                    yield return null;
                    SetNextAct();
                    yield break;
                }

                // Each arrival moves on to the next point, and the loop ends after the last one.
                if (MoveTarget(this.moveTargetList[targetID], param.GetWalkSpeed() * GetAngrySpeedRate()))
                {
                    targetID++;
                    if (targetID >= this.moveTargetList.Count)
                    {
                        move = false;
                        break;
                    }

                    // 移動先のX座標が0以外 (移動移動先が反転する場合)
                    bool leftMoveReverse = !object.Equals(this.moveTargetList[targetID].x, 0.0f) && (TargetIsLeft(this.moveTargetList[targetID]) != this.isLeft);
                    if (leftMoveReverse)
                    {
                        while (this.isShotMot)
                        {
                            yield return null;
                        }

                        if (SetTurn(this.moveTargetList[targetID]))
                        {
                            while (IsTurnWait() || this.isShotMot)
                            {
                                yield return null;
                            }

                            if (targetID > 0)
                            {
                                float waitTimer = 0.0f;
                                while (waitTimer < 0.5f)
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

            // Waits for a running ATTACK3 motion to end, because SetNextAct would stop it through
            // StopAct.
            while (this.isShotMot)
            {
                yield return null;
            }

            SetNextAct();
        }

        // 対象へ弾発射
        private IEnumerator ShotActCoroutine(float interval)
        {
            bool act = true;
            float waitTimer = 0.0f;
            while (act)
            {
                waitTimer = 0.0f;
                while (waitTimer < interval)
                {
                    waitTimer += Time.deltaTime;
                    yield return null;
                }

                while (IsTurnWait() || isShotMot)
                {
                    if (!this.isShotMot)
                    {
                        yield return null;
                    }
                    else
                    {
                        waitTimer = 0.0f;
                        while (waitTimer < interval)
                        {
                            waitTimer += Time.deltaTime;
                            yield return null;
                        }
                    }
                }

                this.isShotMot = true;
                this.modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK3);

                while (IsMotionWait())
                {
                    yield return null;
                }
                this.isShotMot = false;

                yield return null;
            }
        }

        /// <summary>
        /// Big-bomb pattern: the boss moves to a bottom corner, charges, sweeps along the bottom
        /// row at reduced speed, waits facing front, explodes once the ATTACK2 event arrives, stays
        /// dizzy, then turns toward the center and moves on to IDLE.
        /// </summary>
        private IEnumerator BigBomAttackActCoroutine()
        {
            while (this.isShotMot)
            {
                yield return null;
            }

            // If TargetIsLeft reports CENTER_DOWN as to the left, the boss goes to RIGHT_DOWN,
            // otherwise to LEFT_DOWN.
            Vector3 targetpos = this.TargetIsLeft(this.moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]) ? this.moveTargetPos[(int)MOVE_TARGET.RIGHT_DOWN] : this.moveTargetPos[(int)MOVE_TARGET.LEFT_DOWN];

            SetTurn(targetpos);
            while (IsTurnWait())
            {
                yield return null;
            }

            while (!MoveTarget(targetpos, param.GetWalkSpeed() * GetAngrySpeedRate()))
            {
                yield return null;
            }

            SetTurn(this.moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]);
            while (IsTurnWait())
            {
                yield return null;
            }

            this.moveTargetList.Clear();
            // The sweep route starts with the same corner, runs to the opposite corner and ends at
            // CENTER_DOWN, so three points in all.
            if (!this.TargetIsLeft(this.moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]))
            {
                this.moveTargetList.Add(this.moveTargetPos[(int)MOVE_TARGET.RIGHT_DOWN]);
                this.moveTargetList.Add(this.moveTargetPos[(int)MOVE_TARGET.LEFT_DOWN]);
                this.moveTargetList.Add(this.moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]);
            }
            else
            {
                this.moveTargetList.Add(this.moveTargetPos[(int)MOVE_TARGET.LEFT_DOWN]);
                this.moveTargetList.Add(this.moveTargetPos[(int)MOVE_TARGET.RIGHT_DOWN]);
                this.moveTargetList.Add(this.moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]);
            }

            this.isHitMot = false;

            // isBomber is set before the charge and cleared only before POST_ATTACK2.
            this.isBomber = true;
            this.modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.PRE_ATTACK2);

            // チャージモーション待ち
            float waitTimer = 0.0f;
            while (IsMotionWait())
            {
                yield return null;
            }

            this.modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK2);

            // Animator value for the sweep, starting at 1.
            float bomb = 1.0f;
            modelCtrl.SetMotionState_Any(bomb);
            // During the sweep the body collider and the bound collider are on and hitCollObj is
            // off. All three are reset after the sweep.
            if (this.coll2dObj)
            {
                this.coll2dObj.SetActive(true);
            }

            if (this.hitCollObj)
            {
                this.hitCollObj.SetActive(false);
            }

            if (this.boundHitCollObj)
            {
                this.boundHitCollObj.SetActive(true);
            }

            bool move = true;

            // 次に目指す座標の配列IDの初期化
            int targetID = 0;
            if (this.moveTargetList.Count <= targetID)
            {
                yield return null;
                SetNextAct();
                yield break;
            }

            while (this.isShotMot || IsTurnWait())
            {
                yield return null;
            }

            SetTurn(this.moveTargetList[targetID]);
            while (IsTurnWait() || this.isShotMot)
            {
                yield return null;
            }

            while (move)
            {
                if (this.moveTargetList.Count <= targetID)
                {
                    yield return null;
                    SetNextAct();
                    yield break;
                }

                // Sweep speed is walk speed times 0.6 times the anger rate.
                if (MoveTarget(this.moveTargetList[targetID], this.param.GetWalkSpeed() * bigBombWalkSpeedRate * GetAngrySpeedRate()))
                {
                    targetID++;
                    // Sets the animator value from the number of points left. Example with three
                    // points: after the first arrival 2 are left, giving 0.5; after the second 1
                    // is left, giving 0; after the third 0 are left, giving 0, and the loop ends.
                    if (this.moveTargetList.Count - targetID < 2)
                    {
                        bomb = 0.0f;
                    }
                    else if (this.moveTargetList.Count - targetID < 3)
                    {
                        bomb = 0.5f;
                    }
                    else
                    {
                        bomb = 1.0f;
                    }
                    modelCtrl.SetMotionState_Any(bomb);

                    if (targetID >= this.moveTargetList.Count)
                    {
                        move = false;
                        break;
                    }

                    // 移動先のX座標が0以外 (移動移動先が反転する場合)
                    bool leftMoveReverse = !object.Equals(this.moveTargetList[targetID].x, 0.0f) && (TargetIsLeft(this.moveTargetList[targetID]) != this.isLeft);
                    if (leftMoveReverse)
                    {
                        while (isShotMot)
                        {
                            yield return null;
                        }

                        SetTurn(this.moveTargetList[targetID]);
                        while (IsTurnWait())
                        {
                            yield return null;
                        }

                        while (IsTurnWait() || this.isShotMot)
                        {
                            yield return null;
                        }

                        if (targetID > 0)
                        {
                            waitTimer = 0.0f;
                            while (waitTimer < 0.5f)
                            {
                                waitTimer += Time.deltaTime;
                                yield return null;
                            }
                        }
                    }
                }
                else
                {
                    yield return null;
                }
            }

            // Faces front and holds for bomWait seconds before ending the attack pose.
            this.modelCtrl.SetMotionState_Face(ModelController.FACE.FRONT);
            waitTimer = bomWait;
            while (waitTimer > 0.0f)
            {
                waitTimer -= Time.deltaTime;
                yield return null;
            }

            if (this.coll2dObj)
            {
                this.coll2dObj.SetActive(true);
            }

            if (this.hitCollObj)
            {
                this.hitCollObj.SetActive(true);
            }

            if (this.boundHitCollObj)
            {
                this.boundHitCollObj.SetActive(false);
            }

            // Clears isBomber and then waits until the ATTACK2 animation event of POST_ATTACK2
            // sets it again. The explosion step depends on that event arriving.
            this.isBomber = false;
            this.modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK2);

            while (!this.isBomber)
            {
                yield return null;
            }


            // The explosion collider and its big effect last only bomAttackWait seconds.
            if (this.bomColi)
            {
            this.bomColi.SetActive(true);
	EffectManager.Instance.Play(EffectManager.EFFECT_ID._072_BOSS3_BOMB_BIG,EffectManager.PLAY_ID.PLAY_ID_1,this.transform.position,Vector3.zero,Vector3.one);
            }

            waitTimer = 0.0f;
            while (waitTimer < bomAttackWait)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            if (this.bomColi)
            {
                this.bomColi.SetActive(false);
            }

            while (IsMotionWait())
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            // After the explosion motion ends, the boss is dizzy for dizzyWait seconds with the
            // TIRED motion and sound, and it can take hit motions again.
            this.isHitMot = true;
            this.isDizzy = true;
            this.modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.TIRED);

            AudioManager.Instance.PlaySE("SE234", this.transform.position.x);
            waitTimer = 0.0f;
            while (waitTimer < dizzyWait)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            this.isDizzy = false;
            this.modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);

            SetTurn(this.moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]);
            while (IsTurnWait())
            {
                yield return null;
            }

            // The next act after BIG_BOM is IDLE.
            SetNextAct();
        }

        #endregion

        /// <summary>
        /// Any overlapping body whose Rigidbody2D GameObject has an IHitAttackEnemy is hit, with a
        /// direction pointing from the boss to that body.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D col)
        {
            if (col.attachedRigidbody == null)
            {
                return;
            }

            IHitAttackEnemy hit = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
            if (hit != null)
            {
                // ダメージ設定
                hit.HitEnemyAttack((Vector2)col.attachedRigidbody.transform.position - (Vector2)transform.position, DEATH_KIND.NORMAL);
            }
        }

        /// <summary>
        /// Repeats the hit on every physics step while the overlap lasts. How often that deals
        /// damage is up to the receiver.
        /// </summary>
        private void OnTriggerStay2D(Collider2D col)
        {
            if (col.attachedRigidbody == null)
            {
                return;
            }

            IHitAttackEnemy hit = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
            if (hit != null)
            {
                // ダメージ設定
                hit.HitEnemyAttack((Vector2)col.attachedRigidbody.transform.position - (Vector2)transform.position, DEATH_KIND.NORMAL);
            }
        }

        #region IPausableObject

		/// <summary>
		/// ポーズ
		/// </summary>
		void IPausableObject.Pause()
		{
			// Only sets the flag. UpdateProc returns early while it is set, but the act coroutines
			// are not stopped here.
			if (this.isPause)
			{
				return;
			}

			this.isPause = true;
		}

		/// <summary>
		/// ポーズ解除
		/// </summary>
		void IPausableObject.Resume()
		{
			// Clearing the flag lets UpdateProc run again from the state it was in.
			if (!this.isPause)
			{
				return;
			}
			
			this.isPause = false;
		}

        #endregion
    }
}
