/*
 * Runs a flying boss that repeats three actions. The first glides to a top-centre point. The
 * second zigzags along the upper row of a 3x3 grid of points while dropping bombs on a timer. The
 * third sweeps the bottom row, sets off a large blast and then leaves a dizzy window. Start builds
 * the grid from the stage bounds and hooks UpdateProc to every frame. UpdateProc is a state
 * machine (wait, act, capture, release, death) that decides when actions start and stop. Each
 * action's coroutines are kept in a shared list, so StopAct and the enable handlers can stop or
 * restart them together. Animation events come back through ModelCtrlListener. That listener
 * spawns bombs, clears isShotMot and raises isBomber, and the coroutines wait on both flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;

namespace LORNEREX
{
	/// <summary>
	/// Pausing through IPausableObject only flips isPause, which makes UpdateProc skip its work.
	/// </summary>
	public class Boss3Object : BossObject, IPausableObject
	{
		//インスペクターで設定するもの
		[SerializeField]
		protected GameObject boundHitCollObj;
		[SerializeField]
		protected GameObject bomColi;

		/// <summary>
		/// Extra multiplier on walk speed during the bombing sweep. For example, a walk speed of 5
		/// becomes 3 before the anger rate is applied.
		/// </summary>
		private float bigBombWalkSpeedRate = 0.6f;

		/// <summary>
		/// Becomes NONE after every StopAct, and SetAct assigns the real value.
		/// </summary>
		private ACT_STATE actState = ACT_STATE.IDLE;
		/// <summary>
		/// Indexed by MOVE_TARGET and filled by InitMoveTarget before Init runs.
		/// </summary>
		private Vector3[] moveTargetPos = new Vector3[(int)MOVE_TARGET.NUM];
		/// <summary>
		/// MoveActCoroutine and BigBomAttackActCoroutine both rebuild this list. That only works
		/// because SetAct starts just one of those actions at a time.
		/// </summary>
		private List<Vector3> moveTargetList = new List<Vector3>();
		/// <summary>
		/// GetNextAct steps through IDLE, MOVE_BOM and BIG_BOM in that order.
		/// </summary>
		private enum ACT_STATE {
			NONE = 0,
			IDLE,
			MOVE_BOM,
			BIG_BOM,
			NUM,
		}
		/// <summary>
		/// The nine grid slots come first, and NUM sizes the array. The aliases after NUM reuse
		/// existing slots, so they add no entries.
		/// </summary>
		private enum MOVE_TARGET {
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
			IDLE = CENTER_UP,
			START = CENTER_MIDDLE,
			BIG_BOM = CENTER_DOWN,
		}
		private const float shotWait = 1f;
		private const float bomWait = 2f;
		/// <summary>
		/// One thirtieth of a second. Because the wait loop yields after each frame, the blast
		/// collider stays active for at least one frame.
		/// </summary>
		private const float bomAttackWait = 0.033333335f;
		/// <summary>
		/// Length in seconds of the TIRED window after the big blast.
		/// </summary>
		private const float dizzyWait = 4f;
		/// <summary>
		/// A nearest player within this horizontal distance makes bombs roll sideways; otherwise
		/// they go up.
		/// </summary>
		private const float BOM_LENGTH = 10f;
		private const float size_x = 3f;
		private const float size_y = 6f;

		/// <summary>
		/// Set by the ATTACK2 animation event. BigBomAttackActCoroutine clears it and then waits
		/// for the event to set it again.
		/// </summary>
		private bool isBomber = false;

		/// <summary>
		/// Stops the action coroutines but leaves them in the list. OnEnable then restarts the same
		/// enumerators, and Unity resumes them from where they were suspended.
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
			foreach(var coMethod in actCoroutineList.ToArray()){
				StopCoroutine(coMethod);
			}
		}
		private void ResumeActCoroutine()
		{
			foreach(var coMethod in actCoroutineList.ToArray()){
				StartCoroutine(coMethod);
			}
		}

		private void Start()
		{
			if(boundHitCollObj){
				boundHitCollObj.SetActive(false);
			}
			if(bomColi){
				bomColi.SetActive(false);
			}
			InitMoveTarget();
			Init();
			this.UpdateAsObservable()
				.Subscribe(_ => {
					UpdateProc();
				}).AddTo(gameObject);
		}
		private void OnDestroy()
		{
			ReturnModel();
			StopAct();
		}

		/// <summary>
		/// Example: with the boss at x=0, a player at x=-4 is within 10, so the result is LEFT. A
		/// player at x=12, or no player at all, gives UP.
		/// </summary>
		private EnemyShotBom.BOM_DIR GetBomDir()
		{
			PlayerObject nearPlayer = PlayerManager.Instance.GetNearPlayer(transform.position);
			if(nearPlayer && Mathf.Abs(nearPlayer.transform.position.x - transform.position.x) < BOM_LENGTH){
				return nearPlayer.transform.position.x < transform.position.x ? EnemyShotBom.BOM_DIR.LEFT : EnemyShotBom.BOM_DIR.RIGHT;
			}else{
				return EnemyShotBom.BOM_DIR.UP;
			}
		}

		/// <summary>
		/// Animation events arrive here from the model.
		/// </summary>
		protected override void ModelCtrlListener(AnimationEvent.ActionInfo info)
		{
			switch(info._actionType){
				// Only raises isBomber, which releases the wait after POST_ATTACK2 in
				// BigBomAttackActCoroutine. If IsEnableShot is false the flag stays down.
				case AnimationEvent.ACTION_TYPE.ATTACK2:
					if(IsEnableShot()){
						isBomber = true;
					}
					break;
				// Drops one bomb straight down from the event's transform, with its roll direction
				// taken from GetBomDir.
				case AnimationEvent.ACTION_TYPE.ATTACK3:
					if(!modelCtrl || !modelCtrl.CheckTakeBullet()){
						break;
					}
					if(IsEnableShot()){
						Vector3 shotDir = Vector3.down;
						EnemyShotBom shot = EnemyShotManager.Instance.ShotCreateBom();
						if(shot){
							shot.Init(hitCollObj, info._transform.position, shotDir, BULLET_KIND.ENEMY_BOM, modelCtrl, 1f, 1f);
							shot.SetPierceS(false); //貫通不可
							shot.SetBomDir(GetBomDir());
						}

						// Clearing the flag here lets turns and the next shot continue without
						// waiting for the rest of the motion.
						isShotMot = false;
					}
					break;
			}
		}

		/// <summary>
		/// Example: with stageMinX -20, stageMaxX 20 and stageMaxY 30, the range is x -17..17 and y
		/// 1..21. The columns fall at x=-15, 0 and 15, and the rows at y=1, 11 and 13. The top row
		/// is moveRangeTop minus 8.
		/// </summary>
		private void InitMoveTarget()
		{
			moveRangeLeft = StageManager.Instance.stageMinX + 3f;
			moveRangeRight = StageManager.Instance.stageMaxX - 3f;
			moveRangeBottom = 1f;
			moveRangeTop = StageManager.Instance.stageMaxY - 6f - 3f;
			float centerX = (moveRangeLeft + moveRangeRight) * 0.5f;
			float centerY = (moveRangeBottom + moveRangeTop) * 0.5f;
			moveTargetPos[(int)MOVE_TARGET.LEFT_DOWN] = new Vector3(moveRangeLeft + 2f, moveRangeBottom);
			moveTargetPos[(int)MOVE_TARGET.LEFT_MIDDLE] = new Vector3(moveRangeLeft + 2f, centerY);
			moveTargetPos[(int)MOVE_TARGET.LEFT_UP] = new Vector3(moveRangeLeft + 2f, moveRangeTop - 8f);
			moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN] = new Vector3(centerX, moveRangeBottom);
			moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE] = new Vector3(centerX, centerY);
			moveTargetPos[(int)MOVE_TARGET.CENTER_UP] = new Vector3(centerX, moveRangeTop - 8f);
			moveTargetPos[(int)MOVE_TARGET.RIGHT_DOWN] = new Vector3(moveRangeRight - 2f, moveRangeBottom);
			moveTargetPos[(int)MOVE_TARGET.RIGHT_MIDDLE] = new Vector3(moveRangeRight - 2f, centerY);
			moveTargetPos[(int)MOVE_TARGET.RIGHT_UP] = new Vector3(moveRangeRight - 2f, moveRangeTop - 8f);
			// The boss is placed on CENTER_MIDDLE in local space.
			transform.localPosition = moveTargetPos[(int)MOVE_TARGET.START];
		}
		private void UpdateProc()
		{
			// Unity's overloaded null check reports a destroyed object even though the C#
			// reference still exists.
			if(this == null){
				return;
			}
			if(isPause){
				return;
			}
			//ゲーム中以外に移行した場合SE強制終了
			if(StageManager.Instance.GetState() != StageManager.FSM_STATE.GAME && moveZSE.status != CriAtomExPlayback.Status.Removed){
				AudioManager.Instance.StopSE(moveZSE);
			}

			switch (GetState())
			{
				// Counts waitTimer down, then waits for players to be ready before starting the
				// IDLE action. Colliders are switched on every frame of this state.
				case STATE.ACT_WAIT:
					if(IsMotionWait()){
						break;
					}
					UpdateAuraEffect();
					if(waitTimer > 0){
						waitTimer -= Time.deltaTime;
					}
					else if(PlayerManager.Instance.IsReady()){
						SetAct(ACT_STATE.IDLE);
						isHitMot = true;
						SetState(STATE.ACT);
					}
					if(coll2dObj){
						coll2dObj.SetActive(true);
					}
					if(hitCollObj){
						hitCollObj.SetActive(true);
					}
					SetBossReady();
					break;
				// The action coroutines do the movement. While the boss is captured in a bubble,
				// its transform is pinned to its parent's origin each frame instead.
				case STATE.ACT:
					ActUpdateBase();
					if(!isCapturedBubble){
						isGround = IsGround();
						isCeil = IsCeil();
						SetMotionParam();
					}
					else{
						transform.localPosition = Vector3.zero;
						transform.localScale = Vector3.one;
						transform.localRotation = Quaternion.identity;
						isGround = false;
						isCeil = false;
					}

					break;
				// StopAct runs every frame until the capture motion ends, and then the state moves
				// on to CAPTURE_WAIT.
				case STATE.CAPTURE:
					StopAct();
					if(IsMotionWait()){
						break;
					}
					SetState(STATE.CAPTURE_WAIT);
					break;
				// Once the release motion finishes, plays the angry motion at the current anger
				// level. RELEASE_WAIT then restarts the cycle from IDLE.
				case STATE.RELEASE:
					StopAct();
					if(IsMotionWait()){
						break;
					}
					modelCtrl.SetMotionState_Angry(GetAngryLv());
					modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ANGRY);
					SetState(STATE.RELEASE_WAIT);
					break;
				case STATE.RELEASE_WAIT:
					if(IsMotionWait()){
						break;
					}
					SetAct(ACT_STATE.IDLE);
					SetState(STATE.ACT);
					break;
				// The boss bounces around until DeadAct reports that it has reached the centre.
				// Only then do the BGM stop and the death motion start.
				case STATE.DEAD_ACT:
					StopAct();
					UpdateAuraEffect();
					SetSpeedDownRate(1f);
					if(coll2dObj){
						coll2dObj.SetActive(false);
					}
					if(hitCollObj){
						hitCollObj.SetActive(false);
					}
					if(DeadAct()){
						AudioManager.Instance.StopBGM();

						modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.DEATH);
						SetState(STATE.DEAD);
					}
					break;
				case STATE.DEAD:
					if(!IsMotionWait()){
						Dead();
					}
					break;
				case STATE.CAPTURE_WAIT:
				case STATE.IDLE:
					break;
			}
		}

		/// <summary>
		/// Reflects deadDir off each stage edge. Example: moving left past stageMinX clamps x to
		/// the edge, flips dir.x to 1 and plays the hit effect 2.5 units further left. The bottom
		/// edge triggers 1 unit above stageMinY but places the boss at 3 above it.
		/// </summary>
		protected override bool DeadAct()
		{
			if(coll2dObj){
				coll2dObj.SetActive(false);
			}
			if(hitCollObj){
				hitCollObj.SetActive(false);
			}
			bool isCollX = false;
			bool isCollY = false;
			if(deadDir.x < 0f && transform.position.x < StageManager.Instance.stageMinX){
				isCollX = true;
				modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);
				transform.position = new Vector3(StageManager.Instance.stageMinX, transform.position.y, transform.position.z);
				deadDir.x = 1f;
				Vector3 effectPos = transform.position + Vector3.left * 2.5f;
				EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, effectPos, Vector3.zero, Vector3.one, false);
				AudioManager.Instance.PlaySE("SE231", transform.position.x);
			}
			else if(deadDir.x > 0f && transform.position.x > StageManager.Instance.stageMaxX){
				isCollX = true;
				modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);
				transform.position = new Vector3(StageManager.Instance.stageMaxX, transform.position.y, transform.position.z);
				deadDir.x = -1f;
				Vector3 effectPos = transform.position + Vector3.right * 2.5f;
				EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, effectPos, Vector3.zero, Vector3.one, false);
				AudioManager.Instance.PlaySE("SE231", transform.position.x);
			}
			if(deadDir.y < 0f && transform.position.y < StageManager.Instance.stageMinY + 1f){
				isCollY = true;
				modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);
				transform.position = new Vector3(transform.position.x, StageManager.Instance.stageMinY + 3f, transform.position.z);
				deadDir.y = 1f;
				Vector3 effectPos = transform.position;
				EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, effectPos, Vector3.zero, Vector3.one, false);
				AudioManager.Instance.PlaySE("SE231", transform.position.x);
			}
			else if(deadDir.y > 0f && transform.position.y > StageManager.Instance.stageMaxY - 1f){
				isCollY = true;
				modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);
				transform.position = new Vector3(transform.position.x, StageManager.Instance.stageMaxY - 1f, transform.position.z);
				deadDir.y = -1f;
				Vector3 effectPos = transform.position + Vector3.up * 5f;
				EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, effectPos, Vector3.zero, Vector3.one, false);
				AudioManager.Instance.PlaySE("SE231", transform.position.x);
			}
			// Example: with deadActSpeed 30, distance 0.4 and deltaTime 0.02, the cap is 20. The
			// next frame then moves exactly 0.4 units instead of overshooting. The lowered speed
			// is kept for later frames.
			if(deadBoundsCnt >= 5){ //5回以上跳ねた場合は中央の位置で停止
				deadPos = moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE];
				deadDir = (Vector2)(deadPos - transform.position);
				float distance = Vector3.Distance(deadPos, transform.position);
				deadActSpeed = deadActSpeed > (distance / Time.deltaTime) ? distance / Time.deltaTime : deadActSpeed;
				if(distance <= 1f){
					rb.velocity = Vector2.zero;
					return true;
				}
			}
			// A corner hit that flips both axes still counts as one bounce.
			if(isCollX || isCollY){
				deadBoundsCnt++;
			}
			if(rb){
				rb.velocity = deadDir.normalized * deadActSpeed;
			}
			return false;
		}

		/// <summary>
		/// The boss is always reported as flying and off the ground. HP is sent to the model only
		/// when the rate changes.
		/// </summary>
		protected override void SetMotionParam()
		{
			modelCtrl.SetMotionState_VelocityX(rb.velocity.x);
			modelCtrl.SetMotionState_VelocityY(rb.velocity.y);
			modelCtrl.SetMotionState_Ground(false);
			modelCtrl.SetMotionState_Flying(true);
			float motHpParam = GetHPRate();
			if(motionHpRate != motHpParam){
				motionHpRate = motHpParam;
				modelCtrl.SetMotionState_HP(motionHpRate, false);
			}
		}

		//次のアクション状態の取得
		private ACT_STATE GetNextAct()
		{
			// NONE, and any other value, falls back to IDLE.
			switch(actState){
				case ACT_STATE.IDLE:
					return ACT_STATE.MOVE_BOM;
				case ACT_STATE.MOVE_BOM:
					return ACT_STATE.BIG_BOM;
				case ACT_STATE.BIG_BOM:
					return ACT_STATE.IDLE;
				default:
					return ACT_STATE.IDLE;
			}
		}
		//次のアクション状態へ移行
		private void SetNextAct()
		{
			SetAct(GetNextAct());
		}

		/// <summary>
		/// Stops every action coroutine and empties the list. Whether the body and hit colliders
		/// come back on depends on isCapturedBubble. The bound and blast colliders are always
		/// switched off.
		/// </summary>
		private void StopAct()
		{
			actState = ACT_STATE.NONE;
			modelParent.localRotation = Quaternion.identity;
			modelParent.localScale = Vector3.one;
			foreach(var coMethod in actCoroutineList){
				StopCoroutine(coMethod);
			}
			actCoroutineList.Clear();
			isShotMot = false;
			if(!isCapturedBubble){
				if(coll2dObj){
					coll2dObj.SetActive(true);
				}
				if(hitCollObj){
					hitCollObj.SetActive(true);
				}
			}else{
				if(coll2dObj){
					coll2dObj.SetActive(false);
				}
				if(hitCollObj){
					hitCollObj.SetActive(false);
				}
			}
			if(boundHitCollObj){
				boundHitCollObj.SetActive(false);
			}
			if(bomColi){
				bomColi.SetActive(false);
			}
			//各判定とフラグリセット
			isTired = false;
			isDizzy = false;
			isSummon = false;
			isShotMot = false;
			// Also stops the moving sound effect tied to moveZSE.
			AudioManager.Instance.StopSE(moveZSE);
		}
		/// <summary>
		/// Every action starts from a cleared state. MOVE_BOM runs its move and shot coroutines
		/// side by side.
		/// </summary>
		private void SetAct(ACT_STATE _actState)
		{
			StopAct();
			actState = _actState;
			//どの行動でもアイドルに戻るまでは触れた相手にダメージ
			modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);
			switch(actState){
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
		/// <summary>
		/// The stored enumerator is what StopAct and PauseActCoroutine later pass to StopCoroutine.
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

		/// <summary>
		/// Waits for the current motion to end, then turns and flies to CENTER_UP. It turns to face
		/// CENTER_DOWN before handing off to MOVE_BOM.
		/// </summary>
		private IEnumerator IdleActCoroutine()
		{
			isHitMot = true;
			while(IsMotionWait()){
				yield return null;
			}
			Vector3 targetpos = moveTargetPos[(int)MOVE_TARGET.IDLE];
			SetTurn(targetpos);
			while(IsTurnWait()){
				yield return null;
			}
			while(!MoveTarget(targetpos, param.GetWalkSpeed() * GetAngrySpeedRate())){
				yield return null;
			}
			SetTurn(moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]);
			while(IsTurnWait()){
				yield return null;
			}
			SetNextAct();
		}
		/// <summary>
		/// Builds a three-leg zigzag along the top row. If the nearest-player direction has a
		/// positive x the path is left, right, left; otherwise it is right, left, right. The
		/// coroutine ends by moving to BIG_BOM, which also stops the shot coroutine.
		/// </summary>
		private IEnumerator MoveActCoroutine()
		{
			if(moveTargetPos.Length == 0){
				yield return null;
				SetNextAct();
				yield break;
			}
			moveTargetList.Clear();
			if(PlayerManager.Instance.GetNearPlayerDir(transform.position).x > 0f){
				moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.LEFT_UP]);
				moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.RIGHT_UP]);
				moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.LEFT_UP]);
			}else{
				moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.RIGHT_UP]);
				moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.LEFT_UP]);
				moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.RIGHT_UP]);
			}

			bool move = true;
			int targetID = 0;
			if(moveTargetList.Count <= targetID){
				yield return null;
				SetNextAct();
				yield break;
			}
			// Lets any turn or bomb motion already in progress finish before the first turn.
			while(IsTurnWait() || isShotMot){
				yield return null;
			}
			SetTurn(moveTargetList[targetID]);
			while(IsTurnWait() || isShotMot){
				yield return null;
			}
			while(move){
				if(moveTargetList.Count <= targetID){
					yield return null;
					SetNextAct();
					yield break;
				}
				if(MoveTarget(moveTargetList[targetID], param.GetWalkSpeed() * GetAngrySpeedRate())){
					targetID++;
					if(targetID >= moveTargetList.Count){
						move = false;
					}
					else if(moveTargetList[targetID].x != 0f && TargetIsLeft(moveTargetList[targetID]) != isLeft){
						while(isShotMot){
							yield return null;
						}
						if(SetTurn(moveTargetList[targetID])){
							while(IsTurnWait() || isShotMot){
								yield return null;
							}
							if(targetID > 0){
								float waitTimer = 0;
								while(waitTimer < 0.5f){
									waitTimer += Time.deltaTime;
									yield return null;
								}
							}
						}
					}
				}else{
					yield return null;
				}
			}
			// Waits for a bomb motion still in flight so that SetNextAct does not cut it off.
			while(isShotMot){
				yield return null;
			}
			SetNextAct();
		}

		/// <summary>
		/// Fires ATTACK3 every interval seconds until StopAct stops it. If a shot motion is still
		/// running when the interval ends, a full new interval is waited. The bomb itself is
		/// spawned by the ATTACK3 event.
		/// </summary>
		private IEnumerator ShotActCoroutine(float interval)
		{
			bool act = true;
			float waitTimer = 0;
			while(act){
				waitTimer = 0;
				while(waitTimer < interval){
					waitTimer += Time.deltaTime;
					yield return null;
				}
				while(IsTurnWait() || isShotMot){
					if(isShotMot){
						waitTimer = 0;
						while(waitTimer < interval){
							waitTimer += Time.deltaTime;
							yield return null;
						}
					}
					else{
						yield return null;
					}
				}
				isShotMot = true;
				modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK3);
				while(IsMotionWait()){
					yield return null;
				}
				isShotMot = false;
				yield return null;
			}
		}

		/// <summary>
		/// Moves to a bottom corner, then sweeps corner to corner and ends at CENTER_DOWN. Bombs
		/// are dropped through the locked ATTACK2 motion during the sweep. It finishes with the
		/// blast and the dizzy window, then passes control back to IDLE.
		/// </summary>
		private IEnumerator BigBomAttackActCoroutine()
		{
			while(isShotMot){
				yield return null;
			}
			//プレイヤーに近い側の対角の座標に移動
			Vector3 targetpos = TargetIsLeft(moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]) ? moveTargetPos[(int)MOVE_TARGET.RIGHT_DOWN] : moveTargetPos[(int)MOVE_TARGET.LEFT_DOWN];
			SetTurn(targetpos);
			while(IsTurnWait()){
				yield return null;
			}
			while(!MoveTarget(targetpos, param.GetWalkSpeed() * GetAngrySpeedRate())){
				yield return null;
			}

			//対象に向かって移動、ボムを落とす
			SetTurn(moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]);
			while(IsTurnWait()){
				yield return null;
			}
			moveTargetList.Clear();
			if(!TargetIsLeft(moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN])){
				moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.RIGHT_DOWN]);
				moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.LEFT_DOWN]);
				moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]);
			}else{
				moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.LEFT_DOWN]);
				moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.RIGHT_DOWN]);
				moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]);
			}
			isHitMot = false; //モーションの種類で被ダメージ判定が変わるので

			isBomber = true;
			modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.PRE_ATTACK2);

			float waitTimer = 0; //モーションの終了待ちなので特別タイマー処理
			while(IsMotionWait()){
				yield return null;
			}
			modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK2);

			float attackRate = 1f;
			// attackRate is passed to the model and used to vary the firing interval.
			modelCtrl.SetMotionState_Any(attackRate); //ボム発射モーションを暫くロックさせる

			if(coll2dObj){
				coll2dObj.SetActive(true);
			}
			if(hitCollObj){
				// The bound collider replaces it for the rest of the sweep.
				hitCollObj.SetActive(false); //この状態の間は当たり判定を消して当たらないように
			}
			if(boundHitCollObj){
				boundHitCollObj.SetActive(true);
			}
			bool move = true;
			int targetID = 0;
			if(moveTargetList.Count <= targetID){
				yield return null;
				SetNextAct();
				yield break;
			}
			while(IsTurnWait() || isShotMot){
				yield return null;
			}
			SetTurn(moveTargetList[targetID]);
			while(IsTurnWait() || isShotMot){
				yield return null;
			}
			while(move){
				if(moveTargetList.Count <= targetID){
					yield return null;
					SetNextAct();
					yield break;
				}
				if(MoveTarget(moveTargetList[targetID], param.GetWalkSpeed() * bigBombWalkSpeedRate * GetAngrySpeedRate())){
					targetID++;
					// Example with three points: after the first point (targetID 1) two remain,
					// giving 0.5. After the second, one remains, giving 0. The rate 1 therefore
					// holds only during the first leg.
					if(moveTargetList.Count - targetID < 2){
						attackRate = 0f;
					}
					else if(moveTargetList.Count - targetID < 3){
						attackRate = 0.5f;
					}
					else{
						attackRate = 1f;
					}
					modelCtrl.SetMotionState_Any(attackRate); //射撃間隔を変える
					if(targetID >= moveTargetList.Count){
						move = false;
					}
					else if(moveTargetList[targetID].x != 0f && TargetIsLeft(moveTargetList[targetID]) != isLeft){
						while(isShotMot){
							yield return null;
						}
						SetTurn(moveTargetList[targetID]);
						while(IsTurnWait()){
							yield return null;
						}
						while(IsTurnWait() || isShotMot){
							yield return null;
						}
						if(targetID > 0){
							waitTimer = 0;
							while(waitTimer < 0.5f){ //間のpauseには特にMotionの制御はなし
								waitTimer += Time.deltaTime;
								yield return null;
							}
						}
					}
				}else{
					yield return null;
				}
			}
			// After the sweep the boss faces front and holds for bomWait seconds before the blast.
			modelCtrl.SetMotionState_Face(ModelController.FACE.FRONT, false);

			waitTimer = bomWait;
			while(waitTimer > 0f){
				waitTimer -= Time.deltaTime;
				yield return null;
			}
			if(coll2dObj){
				coll2dObj.SetActive(true);
			}
			if(hitCollObj){
				hitCollObj.SetActive(true);
			}
			if(boundHitCollObj){
				boundHitCollObj.SetActive(false);
			}
			// Clears the flag so that the ATTACK2 event during POST_ATTACK2 marks the moment of
			// the blast.
			isBomber = false;
			modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK2);
			while(!isBomber){
				yield return null;
			}
			if(bomColi){
				bomColi.SetActive(true);
				Vector3 shotPos = transform.position;
				EffectManager.Instance.Play(EffectManager.EFFECT_ID._072_BOSS3_BOMB_BIG, EffectManager.PLAY_ID.PLAY_ID_1, shotPos, Vector3.zero, Vector3.one, false);
			}
			waitTimer = 0;
			// The blast collider is active for this short window only.
			while(waitTimer < bomAttackWait){
				waitTimer += Time.deltaTime;
				yield return null;
			}
			if(bomColi){
				bomColi.SetActive(false);
			}
			while(IsMotionWait()){
				waitTimer += Time.deltaTime;
				yield return null;
			}

			//後隙
			isHitMot = true;
			isDizzy = true;
			modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.TIRED);
			AudioManager.Instance.PlaySE("SE234", transform.position.x); //技使用SE

			waitTimer = 0;
			while(waitTimer < dizzyWait){
				waitTimer += Time.deltaTime;
				yield return null;
			}
			isDizzy = false;

			modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);
			SetTurn(moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]);
			while(IsTurnWait()){
				yield return null;
			}
			SetNextAct();
		}

		//プレイヤーとの衝突
		private void OnTriggerEnter2D(Collider2D col)
		{
			if(col.attachedRigidbody == null){
				return ;
			}
			IHitAttackEnemy hit = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
			if(hit != null){
				hit.HitEnemyAttack(col.attachedRigidbody.transform.position - transform.position, DEATH_KIND.NORMAL);
			}
		}
		private void OnTriggerStay2D(Collider2D col)
		{
			if(col.attachedRigidbody == null){
				return ;
			}
			IHitAttackEnemy hit = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
			if(hit != null){
				hit.HitEnemyAttack(col.attachedRigidbody.transform.position - transform.position, DEATH_KIND.NORMAL);
			}
		}

		void IPausableObject.Pause()
		{
			// Repeat calls have no effect, and only the flag that UpdateProc checks is set.
			if (isPause)
			{
				return;
			}
			isPause = true;
		}

		//ポーズ復帰
		void IPausableObject.Resume()
		{
			if (!isPause)
			{
				return;
			}
			isPause = false;
		}
	}
}
