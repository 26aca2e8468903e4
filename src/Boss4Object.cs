/*
 * Drives a flying boss enemy that alternates between idling, summoning minions and raising a wind,
 * using a per-frame state machine plus one action coroutine at a time. Start builds a grid of move
 * targets and summon spawn points from the stage bounds, then subscribes UpdateProc to Update
 * through UniRx. UpdateProc dispatches on the base-class STATE: entrance wait, normal action,
 * bubble capture and release, and the bouncing death sequence. Each action coroutine ends by
 * calling SetNextAct, which runs StopAct and starts the coroutine for the action GetNextAct picks.
 * Animation events arriving in ModelCtrlListener feed back into the running coroutine through the
 * isSummon and windStop flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace LORNEREX{
/// <summary>
/// Implements IPausableObject so outside code can set isPause, which makes UpdateProc return early
/// each frame.
/// </summary>
public class Boss4Object : BossObject, IPausableObject {
	/// <summary>
	/// Actions chosen by GetNextAct; StopAct sets NONE while switching between actions.
	/// </summary>
	private enum ACT_STATE {
		NONE = 0,	// アクションなし
		IDLE,		// 待機
		SUMMON,		// 召喚
		WIND,		// 風
		NUM,
	}
	/// <summary>
	/// Indices into moveTargetPos, a 3x3 grid of positions. The aliases after NUM reuse grid
	/// values, so the array sized by NUM keeps nine slots.
	/// </summary>
	private enum MOVE_TARGET {
		LEFT_DOWN = 0,	// 左下
		LEFT_MIDDLE,	// 左中
		LEFT_UP,		// 左上
		CENTER_DOWN,	// 中下
		CENTER_MIDDLE,	// 中中
		CENTER_UP,		// 中上
		RIGHT_DOWN,		// 右下
		RIGHT_MIDDLE,	// 右中
		RIGHT_UP,		// 右上
		NUM,
			
		IDLE		= CENTER_UP,
		START		= CENTER_MIDDLE,
		SUMMON		= CENTER_UP,
		WIND		= CENTER_UP,
	}
	/// <summary>
	/// The first nine entries mirror the move grid; POS_0 to POS_3 are fixed spawn points. NUM (13)
	/// sizes summonPos.
	/// </summary>
	private enum SUMMON_TARGET {
		LEFT_DOWN = 0,	// 左下
		LEFT_MIDDLE,	// 左中
		LEFT_UP,		// 左上
		CENTER_DOWN,	// 中下
		CENTER_MIDDLE,	// 中中
		CENTER_UP,		// 中上
		RIGHT_DOWN,		// 右下
		RIGHT_MIDDLE,	// 右中
		RIGHT_UP,		// 右上
		POS_0,
		POS_1,
		POS_2,
		POS_3,
		NUM,
	}
	
	/// <summary>
	/// Enemy count ceiling checked against EnemyManager.GetEnemyNum; once it is reached a summon
	/// does nothing and GetNextAct switches to WIND.
	/// </summary>
	private const	int		SUMMON_MAX		= 12;
	
	private const	float	windWait		= 5.0f;		// 風準備待機時間
	private const	float	windCtrlTime	= 10.0f;	// 風時間
	/// <summary>
	/// Passed to SetWindPowerUpRate for windCtrlTime seconds once windStop turns true; StopAct and
	/// the end of the wind action both reset the stage rate.
	/// </summary>
	private const	float	windPower		= -20.0f;	// 風力補正率

	/// <summary>
	/// Starts as IDLE; GetNextAct reads it to pick the action that follows.
	/// </summary>
	private ACT_STATE actState = ACT_STATE.IDLE;
	
	/// <summary>
	/// WindActCoroutine clears this before firing POST_ATTACK2, and the ATTACK2 animation event
	/// sets it; the wind is applied only after it becomes true.
	/// </summary>
	private bool windStop;	// 吸い込みを止めるか
	/// <summary>
	/// Length in seconds of every short pause in the action coroutines and of the charge before
	/// each summon shot.
	/// </summary>
	private const float shotChargeWait = 0.5f;
	private float shotChargeTimer;
	
	/// <summary>
	/// Filled once by InitMoveTarget; also used as the final homing point of the death sequence.
	/// </summary>
	private Vector3[]			moveTargetPos	= new Vector3[(int)MOVE_TARGET.NUM];
	/// <summary>
	/// Route for the current action, rebuilt by each action coroutine before it moves.
	/// </summary>
	private List<Vector3>		moveTargetList	= new List<Vector3>();
	private Vector3[]			summonPos		= new Vector3[(int)SUMMON_TARGET.NUM];
	/// <summary>
	/// Rebuilt on every summon from the pattern selected by summonListCnt.
	/// </summary>
	private List<SummonInfo>	summonList		= new List<SummonInfo>();
	/// <summary>
	/// Entry currently being summoned; ModelCtrlListener hands it to the clay bullet on the ATTACK1
	/// event.
	/// </summary>
	private SummonInfo			summonInfo;
	/// <summary>
	/// Selects the summon pattern (0 to 4) and is incremented after each pattern is built;
	/// GetNextAct resets it to 0 once it exceeds 4.
	/// </summary>
	private int					summonListCnt;
	/// <summary>
	/// Index of the next entry in summonList to spawn.
	/// </summary>
	private int					summonID;

	//当たり判定サイズ（地面当たり判定用）
	private const	float	size_x = 3.0f;
	/// <summary>
	/// Subtracted from the stage top in InitMoveTarget so upper targets leave room for the boss
	/// body.
	/// </summary>
	private const	float	size_y = 6.0f;
	
	
	// 無効・有功切り替え時
	private void OnDisable(){
		// Only stops the tracked coroutines and keeps them in actCoroutineList, so OnEnable can
		// restart the same IEnumerator objects, which continue from the point where they last
		// yielded.
		PauseActCoroutine();	// コルーチンを止める
	}
	private void OnEnable(){
		ResumeActCoroutine();	// コルーチンを再開する
	}
	// コルーチンを止める
	private void PauseActCoroutine(){
		// Iterates over a copy of the list.
		IEnumerator[] coroutineList = actCoroutineList.ToArray();
		foreach( IEnumerator i_coroutine in coroutineList ){
			StopCoroutine( i_coroutine );
		}
	}
	// コルーチンを再開する
	private void ResumeActCoroutine(){
		IEnumerator[] coroutineList = actCoroutineList.ToArray();
		foreach( IEnumerator i_coroutine in coroutineList ){
			StartCoroutine( i_coroutine );
		}
	}
	
	// Use this for initialization
	void Start () {
		// InitSummonTarget reads the moveRange values set by InitMoveTarget, so it must run after
		// it.
		InitMoveTarget();
		InitSummonTarget();
		Init();
		// UpdateProc runs every frame; AddTo ends the subscription when the GameObject is
		// destroyed.
		this.UpdateAsObservable()
		.Subscribe(_ => {
			UpdateProc();
		})
		.AddTo(this.gameObject);
	}
	
	void OnDestroy() {
		// StopAct also resets the stage wind rate, so wind does not outlive the boss.
		ReturnModel();
		StopAct();
	}
	
	/// <summary>
	/// Animation events from the model: ATTACK1 spawns the summon bullet for the current
	/// summonInfo, and ATTACK2 signals that the wind may start.
	/// </summary>
	protected override void ModelCtrlListener( AnimationEvent.ActionInfo info ){
		switch( info._actionType ){
		case AnimationEvent.ACTION_TYPE.ATTACK1:
			// When the model cannot take a bullet, isSummon stays false and the summon loops wait
			// for the motion to end instead.
			if( !modelCtrl || !modelCtrl.CheckTakeBullet() ){
				return;
			}
			if( IsEnableShot() ){
				Vector3 shotDir;
				if(isLeft){
					shotDir = Vector3.left;
				} else {
					shotDir = Vector3.right;
				}
				EnemyShotClay bullet = EnemyShotManager.Instance.ShotCreateClay();
				if(bullet){
					// The bullet starts at the event transform's position and carries summonInfo,
					// the entry the summon loop set just before triggering the motion.
					bullet.Init(hitCollObj, info._transform.position, summonInfo, BULLET_KIND.ENEMY_CLAY, modelCtrl, 1.0f);
					bullet.SetPierceS(true);
				}
				// Set even when the pool returns no bullet, so the waiting summon loop still moves
				// to its next entry.
				isSummon = true;
			}
			break;
		case AnimationEvent.ACTION_TYPE.ATTACK2:
			if( IsEnableShot() ){
				windStop = true;
			}
			break;
		default:
			break;
		}
	}
	
	// 移動目標pos作成
	private void InitMoveTarget(){
		// Example with stageMinX 0, stageMaxX 50, stageMaxY 30: left 3, right 47, bottom 1, top
		// 30-6-3 = 21, so centerX 25, centerY 11, and CENTER_UP is (25, 13) after the 8-unit drop.
		moveRangeLeft	= StageManager.Instance.stageMinX + 3.0f;
		moveRangeRight	= StageManager.Instance.stageMaxX - 3.0f;
		moveRangeBottom	= 1.0f;
		moveRangeTop	= StageManager.Instance.stageMaxY - size_y - 3.0f;
		
		float centerX = ( moveRangeLeft + moveRangeRight ) * 0.5f;
		float centerY = ( moveRangeBottom + moveRangeTop ) * 0.5f;
		
		moveTargetPos[(int)MOVE_TARGET.LEFT_DOWN]		= new Vector3( moveRangeLeft, moveRangeBottom );
		moveTargetPos[(int)MOVE_TARGET.LEFT_MIDDLE]		= new Vector3( moveRangeLeft + 4.0f, centerY );
		moveTargetPos[(int)MOVE_TARGET.LEFT_UP]			= new Vector3( moveRangeLeft + 4.0f, moveRangeTop - 8.0f );
		moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]		= new Vector3( centerX, moveRangeBottom );
		moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE]	= new Vector3( centerX, centerY );
		moveTargetPos[(int)MOVE_TARGET.CENTER_UP]		= new Vector3( centerX, moveRangeTop - 8.0f );
		moveTargetPos[(int)MOVE_TARGET.RIGHT_DOWN]		= new Vector3( moveRangeRight, moveRangeBottom );
		moveTargetPos[(int)MOVE_TARGET.RIGHT_MIDDLE]	= new Vector3( moveRangeRight - 4.0f, centerY );
		moveTargetPos[(int)MOVE_TARGET.RIGHT_UP]		= new Vector3( moveRangeRight - 4.0f, moveRangeTop - 8.0f );
		
		// The boss begins at the grid centre, the value that MOVE_TARGET.START aliases.
		transform.localPosition = moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE];
	}
	
	// 召喚target pos作成
	private void InitSummonTarget(){
		// Same grid as moveTargetPos except that the bottom corners are also inset by 4 units;
		// POS_0 to POS_3 are absolute coordinates that do not depend on the stage bounds.
		float centerX = ( moveRangeLeft + moveRangeRight ) * 0.5f;
		float centerY = ( moveRangeBottom + moveRangeTop ) * 0.5f;
		
		summonPos[(int)SUMMON_TARGET.LEFT_DOWN]		= new Vector3( moveRangeLeft + 4.0f, moveRangeBottom );
		summonPos[(int)SUMMON_TARGET.LEFT_MIDDLE]	= new Vector3( moveRangeLeft + 4.0f, centerY );
		summonPos[(int)SUMMON_TARGET.LEFT_UP]		= new Vector3( moveRangeLeft + 4.0f, moveRangeTop - 8.0f );
		summonPos[(int)SUMMON_TARGET.CENTER_DOWN]	= new Vector3( centerX, moveRangeBottom );
		summonPos[(int)SUMMON_TARGET.CENTER_MIDDLE]	= new Vector3( centerX, centerY );
		summonPos[(int)SUMMON_TARGET.CENTER_UP]		= new Vector3( centerX, moveRangeTop - 8.0f );
		summonPos[(int)SUMMON_TARGET.RIGHT_DOWN]	= new Vector3( moveRangeRight - 4.0f, moveRangeBottom );
		summonPos[(int)SUMMON_TARGET.RIGHT_MIDDLE]	= new Vector3( moveRangeRight - 4.0f, centerY );
		summonPos[(int)SUMMON_TARGET.RIGHT_UP]		= new Vector3( moveRangeRight - 4.0f, moveRangeTop - 8.0f );
		summonPos[(int)SUMMON_TARGET.POS_0]			= new Vector3( 8.0f, 18.0f );
		summonPos[(int)SUMMON_TARGET.POS_1]			= new Vector3( 19.0f, windCtrlTime );
		summonPos[(int)SUMMON_TARGET.POS_2]			= new Vector3( 31.0f, windCtrlTime );
		summonPos[(int)SUMMON_TARGET.POS_3]			= new Vector3( 42.0f, 18.0f );
		
	}
	
	// 更新処理
	private void UpdateProc(){
		// Unity's overloaded equality reports a destroyed object as null, so a callback arriving
		// after destruction exits here.
		if( this == null ){
			return;
		}
		if( isPause ){
			return;
		}
		// ゲーム終了時にSEを止める
		if( StageManager.Instance.GetState() != StageManager.FSM_STATE.GAME
			&& moveZSE.status != CriAtomExPlayback.Status.Removed ){
			AudioManager.Instance.StopSE( moveZSE );
		}
		switch( GetState() ){
		// After the entrance motion, waitTimer counts down; when it has run out and a player is
		// ready, the IDLE action starts. The colliders are enabled and SetBossReady is called on
		// every frame spent in this state.
		case STATE.ACT_WAIT:
			// 登場モーション中
			if( IsMotionWait() ){ return; }
			// オーラエフェクト更新
			UpdateAuraEffect();
			// 通常モード待機
			if( waitTimer > 0 ){
				waitTimer -= Time.deltaTime;
			} else if( PlayerManager.Instance.IsReady() ){
				SetAct( ACT_STATE.IDLE );
				isHitMot = true;
				SetState( STATE.ACT );
			}
			if( coll2dObj != null ){
				coll2dObj.SetActive(true);	// 地面とぶつかる用コライダー
			}
			if( hitCollObj != null ){
				hitCollObj.SetActive(true);	// ダメージを与える用コライダー
			}
			
			SetBossReady();
			break;
		case STATE.ACT:
			// 待機・移動
			ActUpdateBase();
			if( !isCapturedBubble ){
				isGround = IsGround();
				isCeil = IsCeil();
				SetMotionParam();
			} else {
				// リセット
				transform.localPosition = Vector3.zero;
				transform.localScale = Vector3.one;
				transform.localRotation = Quaternion.identity;
				isGround = false;
				isCeil = false;
			}
			
			break;
		case STATE.CAPTURE:				// 泡に包まれている演出
			// StopAct runs every frame here, which keeps any action coroutine and the wind from
			// running during capture.
			StopAct();
			// 包まれるモーション中 
			if( IsMotionWait() ){ return; }
			SetState( STATE.CAPTURE_WAIT );
			break;
		case STATE.RELEASE:				// 泡が割れる演出開始
			StopAct();
			// 割れるモーション中 
			if( IsMotionWait() ){ return; }
			// On release, the angry motion is set to the current anger level before the boss
			// resumes with IDLE in RELEASE_WAIT.
			modelCtrl.SetMotionState_Angry( GetAngryLv() );
			modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ANGRY);
			SetState( STATE.RELEASE_WAIT );
			break;
		case STATE.RELEASE_WAIT:		// アクション設定待機
			// 割れるモーション中 
			if( IsMotionWait() ){ return; }
			SetAct( ACT_STATE.IDLE );
			SetState( STATE.ACT );
			break;
		// DeadAct moves the body each frame; when it returns true, the BGM stops, the death motion
		// plays, and DEAD waits for that motion to finish before Dead runs.
		case STATE.DEAD_ACT:			// 撃破アクション中
			StopAct();
			// オーラエフェクト更新
			UpdateAuraEffect();
			// 移動速度増加率をデフォルトにもどす
			SetSpeedDownRate( 1.0f );
			if( coll2dObj != null ){
				coll2dObj.SetActive(false);	// 地面とぶつかる用コライダー
			}
			if( hitCollObj != null ){
				hitCollObj.SetActive(false);	// ダメージを与える用コライダー
			}
			
			if( DeadAct() ){
			
				// BGMを消す
				AudioManager.Instance.StopBGM();
				
				// モーション　撃破
				modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.DEATH);
						
				SetState( STATE.DEAD );
				break;
			}
			break;
		case STATE.DEAD:				// 撃破演出
			if( !IsMotionWait() ){
				Dead();
			}
			break;
		default:
			break;
		}
	}
	
	// 死亡時の動き
	protected override bool DeadAct(){
		if( coll2dObj != null ){
			coll2dObj.SetActive(false);	// 地面とぶつかる用コライダー
		}
		if( hitCollObj != null ){
			hitCollObj.SetActive(false);	// ダメージを与える用コライダー
		}
		
		bool isXBounds = false;
		bool isYBounds = false;
		
		if( deadDir.x < 0 &&
		   transform.position.x < StageManager.Instance.stageMinX ){
			isXBounds = true;
			// モーション　撃破2
			modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);
			transform.position = new Vector3(
				StageManager.Instance.stageMinX,
				transform.position.y,
				transform.position.z);
			deadDir.x = 1.0f;
			// エフェクト
			Vector3 effectPos = transform.position + Vector3.left * 2.5f;
			EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, effectPos, Vector3.zero, Vector3.one);
			// SE
			AudioManager.Instance.PlaySE("SE231", transform.position.x);
		}
		else if( deadDir.x > 0 &&
		   transform.position.x > StageManager.Instance.stageMaxX ){
			isXBounds = true;
			// モーション　撃破2
			modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);
			transform.position = new Vector3(
				StageManager.Instance.stageMaxX,
				transform.position.y,
				transform.position.z);
			deadDir.x = -1.0f;
			// エフェクト
			Vector3 effectPos = transform.position + Vector3.right * 2.5f;
			EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, effectPos, Vector3.zero, Vector3.one);
			// SE
			AudioManager.Instance.PlaySE("SE231", transform.position.x);
		}

		if( deadDir.y < 0 &&
		   transform.position.y < StageManager.Instance.stageMinY + 1.0f ){
			isYBounds = true;
			// モーション　撃破2
			modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);
			transform.position = new Vector3(
				transform.position.x,
				StageManager.Instance.stageMinY + 3.0f,
				transform.position.z);
			deadDir.y = 1.0f;
			// エフェクト
			Vector3 effectPos = transform.position;
			EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, effectPos, Vector3.zero, Vector3.one);
			// SE
			AudioManager.Instance.PlaySE("SE231", transform.position.x);
		}
		else if( deadDir.y > 0 &&
		   transform.position.y > StageManager.Instance.stageMaxY - 1.0f ){
			isYBounds = true;
			// モーション　撃破2
			modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);
			transform.position = new Vector3(
				transform.position.x,
				StageManager.Instance.stageMaxY - 1.0f,
				transform.position.z);
			deadDir.y = -1.0f;
			// エフェクト
			Vector3 effectPos = transform.position + Vector3.up * 5.0f;
			EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, effectPos, Vector3.zero, Vector3.one);
			// SE
			AudioManager.Instance.PlaySE("SE231", transform.position.x);
		}
		
		// The count is checked before this frame's bounces are added, and a frame that bounces on
		// both axes adds only one.
		if( deadBoundsCnt >= 5 ){
			deadPos = moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE];
			deadDir = (Vector2)(deadPos - transform.position);
			float distance = Vector3.Distance( deadPos, transform.position );
			// Caps speed so that one frame's step cannot pass the target: with distance 2 and
			// deltaTime 0.02 the cap is 100, so a deadActSpeed of 30 stays 30.
			deadActSpeed = deadActSpeed > (distance / Time.deltaTime)?	// 最後の動き
									(distance / Time.deltaTime) :			// 目的地に刺さらない程度のスピードに下げる
									deadActSpeed;
			
			if( distance <= 1.0f ){
				rb.velocity = Vector2.zero;
				return true;
			}
		}
		
		if( isXBounds || isYBounds ){
			deadBoundsCnt++;
		}

		if( rb ){
			rb.velocity = deadDir.normalized * deadActSpeed;
		}
		return false;
	}
	
	// モーションパラメータ設定
	protected override void SetMotionParam(){
		modelCtrl.SetMotionState_VelocityX( rb.velocity.x );
		modelCtrl.SetMotionState_VelocityY( rb.velocity.y );
		modelCtrl.SetMotionState_Ground( false );	// 移動速度は必ず地面

		modelCtrl.SetMotionState_Flying( true );
		
		float hpRate = GetHPRate();
		if( motionHpRate != hpRate ){
			motionHpRate = hpRate;
			modelCtrl.SetMotionState_HP( motionHpRate );
		}
	}
	
	// 行動状態の設定
	private ACT_STATE GetNextAct(){
		switch( actState ){
		case ACT_STATE.IDLE:	return ACT_STATE.SUMMON;
		case ACT_STATE.SUMMON:
			if( summonListCnt > 4 ){
				summonListCnt = 0;
				return ACT_STATE.WIND;
			}
			if( EnemyManager.Instance.GetEnemyNum() < SUMMON_MAX ){
				return ACT_STATE.SUMMON;
			} else {
				return ACT_STATE.WIND;
			}
		case ACT_STATE.WIND:	return ACT_STATE.IDLE;
		default:				return ACT_STATE.IDLE;
		}
	}
	
	private void SetNextAct(){
		SetAct(GetNextAct());
	}
	
	// アクションのストップ
	private void StopAct(){
		actState			= ACT_STATE.NONE;
		modelParent.localRotation	= Quaternion.identity;
		modelParent.localScale		= Vector3.one;
		IEnumerator[] coroutineList = actCoroutineList.ToArray();
		foreach( IEnumerator i_coroutine in coroutineList ){
			StopCoroutine( i_coroutine );
		}
		actCoroutineList.Clear();
		
		isShotMot		= false;
		windStop		= false;
		StageManager.Instance.ResetWindPowerUpRate();
		
		// 包むモードから外れるときは実行しない 
		if( !isCapturedBubble ){
			if( coll2dObj != null ){
				coll2dObj.SetActive(true);	// 地面とぶつかる用コライダー
			}
			if( hitCollObj != null ){
				hitCollObj.SetActive(true);	// ダメージを与える用コライダー
			}
		} else {
			if( coll2dObj != null ){
				coll2dObj.SetActive(false);	// 地面とぶつかる用コライダー
			}
			if( hitCollObj != null ){
				hitCollObj.SetActive(false);	// ダメージを与える用コライダー
			}
		}
		
		isTired			= false;
		isDizzy			= false;
		isSummon		= false;
		isShotMot		= false;
		
		AudioManager.Instance.StopSE( moveZSE );
	}
	
	// 移動しながら行動
	private void SetAct( ACT_STATE _actState ){
		StopAct();
		actState = _actState;
		// とりあえず待機アニメにしておく
		modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);
		// アクション設定
		switch( actState ){
		case ACT_STATE.IDLE:
			AddActCoroutine( IdleActCoroutine() );
			break;
		case ACT_STATE.SUMMON:
			AddActCoroutine( SummonActCoroutine() );
			break;
		case ACT_STATE.WIND:
			AddActCoroutine( WindActCoroutine() );
			break;
		}
	}
	
	// コルーチン追加
	private void AddActCoroutine( IEnumerator coMethod ){
		StartCoroutine( coMethod );
		actCoroutineList.Add( coMethod );
	}
	
	// コルーチン削除
	private void SubActCoroutine( IEnumerator coMethod ){
		StopCoroutine( coMethod );
		actCoroutineList.Remove( coMethod );
	}
	
	// 待機
	private IEnumerator IdleActCoroutine(){
		// 被ダメモーション
		isHitMot = true;
		while( IsMotionWait() ){ yield return null; }
		
		// 飛び上がる
		Vector3 targetpos = moveTargetPos[(int)MOVE_TARGET.CENTER_UP];
		SetTurn( targetpos );
		while( IsTurnWait() ){ yield return null; }
		while( !MoveTarget( targetpos, param.GetWalkSpeed() * GetAngrySpeedRate() ) ){ yield return null; }
		
		SetTurn( moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN] );
		while( IsTurnWait() ){ yield return null; }
		
		SetNextAct();
	}
	
	// 召喚
	private IEnumerator SummonActCoroutine(){
		if( moveTargetPos.Length == 0 ){
			yield return null;
			SetNextAct();
			yield break;
		}
		float waitTimer = 0;
		
		moveTargetList.Clear();
		moveTargetList.Add( moveTargetPos[(int)MOVE_TARGET.CENTER_UP] );
		
		int targetID = 0;
		if( moveTargetList.Count <= targetID ){
			yield return null;
			SetNextAct();
			yield break;
		}
		// ターンの指定があるなら待つ
		while( IsTurnWait() || isShotMot ){
			yield return null;
		}
		SetTurn( moveTargetList[targetID] );
		// ターン終了まで待つ
		while( IsTurnWait() || isShotMot ){
			yield return null;
		}
		
		// 移動ループ
		bool move = true;
		while( move ){
			if( moveTargetList.Count <= targetID ){
				move = false;
				yield return null;
				continue;
			}
			//ターゲット地点に移動
			if( !MoveTarget( moveTargetList[targetID], param.GetWalkSpeed() * GetAngrySpeedRate() ) ){
				// ターゲットに到着していない
				yield return null;
				continue;
			}
			
			// ターゲットに到着した
			targetID++;
			
			// 全部のターゲットを回りきったら終了
			if( targetID >= moveTargetList.Count ){
				move = false;
				continue;
			}
			
			// x座標無条件fで落ちてくるSUMMON系はスルー
			if( !object.Equals(moveTargetList[targetID].x, 0.0f ) ){
				// 今の方向と違かったら振り向く
				if( TargetIsLeft(moveTargetList[targetID]) != isLeft ){
					// ターンの指定があるなら待つ
					while( isShotMot ){
						yield return null;
					}
					// 振り向き
					if( SetTurn(moveTargetList[targetID]) ){
						// ターン終了まで待つ
						while( IsTurnWait() || isShotMot ){
							yield return null;
						}
						if( targetID > 0 ){
							// 一拍待つ
							waitTimer = 0;
							while( waitTimer < shotChargeWait ){
								waitTimer += Time.deltaTime;
								yield return null;
							}
						}
					}
				}
			}
		} // while( move ){
	
		// プレイヤー方向を向く
		Vector3 playerDir = PlayerManager.Instance.GetNearPlayerDir(transform.position);
		SetTurn( playerDir.x < 0 );
		while( IsTurnWait() ){
			yield return null;
		}
		// モーション　正面に
		modelCtrl.SetMotionState_Face(ModelController.FACE.FRONT);
		// 一拍待つ
		waitTimer = 0;
		while( waitTimer < shotChargeWait ){
			waitTimer += Time.deltaTime;
			yield return null;
		}
		
		while( IsMotionWait() ){
			yield return null;
		}
		
		// MAXだったら何もしない
		if( EnemyManager.Instance.GetEnemyNum() >= SUMMON_MAX ){
			SetNextAct();
			yield break;
		}
		
		// 召喚List設定
		isSummon = false;
		summonList.Clear();
		// summonListCnt picks the pattern, and default shares the two floor walkers of case 0. The
		// bool argument is passed to SummonInfo unchanged.
		switch( summonListCnt ){
		case 0:
		default:
			summonList.Add( new SummonInfo( ENEMY_KIND.WALK_FLOOR, summonPos[ (int)SUMMON_TARGET.POS_1 ], true ) );
			summonList.Add( new SummonInfo( ENEMY_KIND.WALK_FLOOR, summonPos[ (int)SUMMON_TARGET.POS_2 ], false ) );
			break;
		case 1:
			summonList.Add( new SummonInfo( ENEMY_KIND.BOUND_V, summonPos[ (int)SUMMON_TARGET.POS_1 ], true ) );
			summonList.Add( new SummonInfo( ENEMY_KIND.BOUND_V, summonPos[ (int)SUMMON_TARGET.POS_2 ], false ) );
			break;
		case 2:
			summonList.Add( new SummonInfo( ENEMY_KIND.SHOOTER, summonPos[ (int)SUMMON_TARGET.POS_0 ], false ) );
			summonList.Add( new SummonInfo( ENEMY_KIND.SHOOTER, summonPos[ (int)SUMMON_TARGET.POS_3 ], true ) );
			break;
		case 3:
			summonList.Add( new SummonInfo( ENEMY_KIND.WALK_FLOOR, summonPos[ (int)SUMMON_TARGET.POS_1 ], false ) );
			summonList.Add( new SummonInfo( ENEMY_KIND.WALK_FLOOR, summonPos[ (int)SUMMON_TARGET.POS_2 ], true ) );
			break;
		case 4:
			summonList.Add( new SummonInfo( ENEMY_KIND.WALK, summonPos[ (int)SUMMON_TARGET.POS_0 ], true ) );
			summonList.Add( new SummonInfo( ENEMY_KIND.BOUND_H, summonPos[ (int)SUMMON_TARGET.POS_1 ], false ) );
			summonList.Add( new SummonInfo( ENEMY_KIND.BOUND_H, summonPos[ (int)SUMMON_TARGET.POS_2 ], true ) );
			summonList.Add( new SummonInfo( ENEMY_KIND.WALK, summonPos[ (int)SUMMON_TARGET.POS_3 ], false ) );
			break;
		}
		summonListCnt++;	// 次回用
		
		summonID = 0;
		// The burst branches need room for every entry. Example: with a four-entry pattern and 9
		// enemies, 12-9 = 3 < 4, and the Count == 2 test also fails, so the fallback branch spawns
		// only summonList[0].
		if( summonList.Count == 4
			&& SUMMON_MAX - EnemyManager.Instance.GetEnemyNum() >= 4 ){		// 4体同時なら
			// モーション　攻撃1 準備
			modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK1);
			// 一拍待つ
			shotChargeTimer = shotChargeWait;
			while( shotChargeTimer > 0 ){
				shotChargeTimer -= Time.deltaTime;
				yield return null;
			}
			
			// モーション　攻撃5 撃つ
			modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK5);
			yield return null;
			
			// 4体出現ループ
			bool summon = true;
			// For each entry: mark the shot motion, face the spawn side, then wait until the
			// ATTACK1 event sets isSummon or the motion ends before moving to the next entry.
			while( summon ){
				if( summonList.Count <= summonID ){
					// 全部生成
					summon = false;
					yield return null;
				} else if( EnemyManager.Instance.GetEnemyNum() > SUMMON_MAX ){
					// もう上限を超えている
					summon = false;
					yield return null;
				} else {
					isShotMot = true;
					isSummon = false;
					summonInfo = summonList[summonID];
					// モーション　撃つ2
					modelCtrl.SetMotionState_Face(summonInfo.pos.x < transform.position.x ? ModelController.FACE.LEFT : ModelController.FACE.RIGHT);
					yield return null;
					
					while( !isSummon &&
							modelCtrl.IsMotionWait() ){
						yield return null;
					}
					
					summonID++;
					
					if( summonID >= summonList.Count ){
						// 終了
						summon = false;
					}
				}
				yield return null;
			} // while( summon ){
			
		} else if( summonList.Count == 2
			&& SUMMON_MAX - EnemyManager.Instance.GetEnemyNum() >= 2 ){		// 2体同時なら
			// モーション　攻撃1 準備
			modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK1);
			// 一拍待つ
			shotChargeTimer = shotChargeWait;
			while( shotChargeTimer > 0 ){
				shotChargeTimer -= Time.deltaTime;
				yield return null;
			}
			// モーション　攻撃4 撃つ
			modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK4);
			
			// 2体出現ループ
			bool summon = true;
			while( summon ){
				if( summonList.Count <= summonID ){
					// 全部生成
					summon = false;
					yield return null;
				} else if( EnemyManager.Instance.GetEnemyNum() > SUMMON_MAX ){
					// もう上限を超えている
					summon = false;
					yield return null;
				} else {
					isShotMot = true;
					isSummon = false;
					summonInfo = summonList[summonID];
					// モーション　撃つ2
					modelCtrl.SetMotionState_Face(summonInfo.pos.x < transform.position.x ? ModelController.FACE.LEFT : ModelController.FACE.RIGHT);
					yield return null;
					
					while( !isSummon &&
							modelCtrl.IsMotionWait() ){
						yield return null;
					}
					
					summonID++;
					
					if( summonID >= summonList.Count ){
						// 終了
						summon = false;
					}
				}
				yield return null;
			} // while( summon ){
		
		} else if( summonList.Count > 1
			&& SUMMON_MAX - EnemyManager.Instance.GetEnemyNum() >= 1 ){		// 2体以上の時
			bool summon = true;
			while( summon ){
				if( summonList.Count <= summonID ){
					// 全部生成
					summon = false;
					yield return null;
				} else if( EnemyManager.Instance.GetEnemyNum() > SUMMON_MAX ){
					// もう上限を超えている
					summon = false;
					yield return null;
				} else {
					// モーション　攻撃1 準備
					modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK1);
					// 一拍待つ
					shotChargeTimer = shotChargeWait;
					while( shotChargeTimer > 0 ){
						shotChargeTimer -= Time.deltaTime;
						yield return null;
					}
					
					isShotMot		= true;
					isSummon		= false;
					summonInfo		= summonList[summonID];
					// モーション　撃つ1
					modelCtrl.SetMotionTriggerWithFace(ModelController.MOTION_TRIGGER.POST_ATTACK1, summonInfo.pos.x < transform.position.x ? ModelController.FACE.LEFT : ModelController.FACE.RIGHT);
					yield return null;
					
					while( !isSummon &&
							modelCtrl.IsMotionWait() ){
						yield return null;
					}
						
					summonID++;
					
					while( IsMotionWait() ){
						yield return null;
					}
					
					// 終了
					summon = false;
				}
				yield return null;
			} // while( summon ){
		}
		
		// 弾が出きるのを待つ
		while( IsMotionWait() ){
			yield return null;
		}
		
		// 挙動終了
		isShotMot = false;
		
		// 一拍待つ
		waitTimer = 0;
		while( waitTimer < shotChargeWait ){
			waitTimer += Time.deltaTime;
			yield return null;
		}
		
		SetNextAct();
	}
	
	// 風
	private IEnumerator WindActCoroutine(){
		if( moveTargetPos.Length == 0 ){
			yield return null;
			SetNextAct();
			yield break;
		}
		float waitTimer = 0;
		
		moveTargetList.Clear();
		// センター上へ
		moveTargetList.Add( moveTargetPos[(int)MOVE_TARGET.CENTER_UP] );
		
		int targetID = 0;
		if( moveTargetList.Count <= targetID ){
			yield return null;
			SetNextAct();
			yield break;
		}
		// ターンの指定があるなら待つ
		while( IsTurnWait() || isShotMot ){
			yield return null;
		}
		SetTurn( moveTargetList[targetID] );
		// ターン終了まで待つ
		while( IsTurnWait() || isShotMot ){
			yield return null;
		}
		
		// 移動ループ
		bool move = true;
		while( move ){
			if( moveTargetList.Count <= targetID ){
				move = false;
				yield return null;
				continue;
			}
			//ターゲット地点に移動
			if( !MoveTarget( moveTargetList[targetID], param.GetWalkSpeed() * GetAngrySpeedRate() ) ){
				// ターゲットに到着していない
				yield return null;
				continue;
			}
			
			// ターゲットに到着した
			targetID++;
			
			// 全部のターゲットを回りきったら終了
			if( targetID >= moveTargetList.Count ){
				move = false;
				continue;
			}
			
			// x座標無条件fで落ちてくるSUMMON系はスルー
			if( !object.Equals(moveTargetList[targetID].x, 0.0f ) ){
				// 今の方向と違かったら振り向く
				if( TargetIsLeft(moveTargetList[targetID]) != isLeft ){
					// ターンの指定があるなら待つ
					while( isShotMot ){
						yield return null;
					}
					// 振り向き
					if( SetTurn(moveTargetList[targetID]) ){
						// ターン終了まで待つ
						while( IsTurnWait() || isShotMot ){
							yield return null;
						}
						if( targetID > 0 ){
							// 一拍待つ
							waitTimer = 0;
							while( waitTimer < shotChargeWait ){
								waitTimer += Time.deltaTime;
								yield return null;
							}
						}
					}
				}
			}
		} // while( move ){
	
		// プレイヤー方向を向く
		Vector3 playerDir = PlayerManager.Instance.GetNearPlayerDir(transform.position);
		SetTurn( playerDir.x < 0 );
		while( IsTurnWait() ){
			yield return null;
		}
		// モーション　正面に
		modelCtrl.SetMotionState_Face(ModelController.FACE.FRONT);
		// 一拍待つ
		waitTimer = 0;
		while( waitTimer < shotChargeWait ){
			waitTimer += Time.deltaTime;
			yield return null;
		}
		
		while( IsMotionWait() ){
			yield return null;
		}
		
		// モーション　攻撃2　前準備
		modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK2);
		// 待つ
		waitTimer = 0;
		while( waitTimer < windWait ){
			waitTimer += Time.deltaTime;
			yield return null;
		}
		
		while( IsMotionWait() ){
			yield return null;
		}
		// 弾を撃てる状態にする
		windStop = false;
		
		// モーション　攻撃2　撃つ
		modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK2);
		while( IsMotionWait() ){
			yield return null;
		}
		
		// Stays here until the ATTACK2 animation event arrives while IsEnableShot is true.
		while( !windStop ){
			yield return null;
		}

		// 強風
		StageManager.Instance.SetWindPowerUpRate( windPower );
		
		// 風吹き続ける
		waitTimer = 0;
		while( waitTimer < windCtrlTime ){
			waitTimer += Time.deltaTime;
			yield return null;
		}
		
		// 風終了
		StageManager.Instance.ResetWindPowerUpRate();
		
		SetNextAct();
	}
	
	// ぶつかっている間処理(1ループに1回呼ばれる)
	void OnTriggerEnter2D( Collider2D col ){
		if (col.attachedRigidbody == null) {
			return;
		}
		IHitAttackEnemy iHitAttackEnemy = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
		if( iHitAttackEnemy != null ){
			iHitAttackEnemy.HitEnemyAttack( col.attachedRigidbody.transform.position - transform.position, DEATH_KIND.NORMAL );
		}
	}
	void OnTriggerStay2D( Collider2D col ){
		if (col.attachedRigidbody == null) {
			return;
		}
		IHitAttackEnemy iHitAttackEnemy = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
		if( iHitAttackEnemy != null ){
			iHitAttackEnemy.HitEnemyAttack( col.attachedRigidbody.transform.position - transform.position, DEATH_KIND.NORMAL );
		}
	}
	
	//リズムに合わせて動かすかどうか設定
	void IPausableObject.Pause(){
		// Repeated calls have no effect; in this class only UpdateProc reads isPause.
		if(isPause){ return; }
		isPause = true;
	}
	void IPausableObject.Resume(){
		if(!isPause){ return; }
		isPause = false;
	}
}
}
