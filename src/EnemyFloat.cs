/*
 * A flying enemy whose Move step runs a small state machine. In WAIT it drifts with a ping-pong
 * speed on the enabled axes and, when fall attacks are on, sweeps its rigidbody downward each
 * frame looking for a layer-13 body. A hit calls SetFall, which records the start position and
 * enters FALL_START; after fallStartWait the attack motion fires and FALL accelerates downward
 * until grounded. FALL_WAIT then pauses for fallWait, and UP climbs back to the recorded height
 * before WAIT resumes. Init and the bubble-capture callback both return to WAIT with cleared
 * timers.
 */
using UnityEngine;
using UniRx;
//================================================================================
//  空を飛ぶ敵
//  ===========================================
//  | 　　 処理　　 |　概要　　　　　　　　　　
//  |---------------|---------------------
//  | Move　　　　　| 移動処理
//  ===========================================
//================================================================================
namespace LORNEREX
{
	public class EnemyFloat : EnemyObject
	{
		[SerializeField] private bool isMoveH		= false;					//水平の動き
		[SerializeField] private bool isMoveV		= false;					//垂直の動き
		[SerializeField] private bool isFallAttack	= false;					//落下攻撃

		//変数
		[SerializeField] private float moveWidth	= 4;						//移動幅
		/// <summary>
		/// fallTimer is shared by two states: it counts down fallStartWait in FALL_START, then is
		/// reloaded with fallWait for FALL_WAIT.
		/// </summary>
		private float fallStartWait 	= 0.5f;									//落下開始までの時間
		private float fallTimer;												//落下時間用
		private float fallWait			= 0.5f;									//地面に刺さったまま停止する時間
		private float moveTimer;												//移動時間計測
		private float searchRange		= 200;									//索敵範囲
		/// <summary>
		/// Set by SetFall just before the drop; UP uses its y as the height at which climbing
		/// stops.
		/// </summary>
		private Vector3 fallStartPos	= Vector3.zero;							//落下開始位置

		//メンバ
		private RaycastHit2D[] hitPlayerResults = new RaycastHit2D[4];
		/// <summary>
		/// Reset to WAIT by both Init and CapturedBubbleCallProc, so a captured enemy always starts
		/// drifting again rather than resuming a fall.
		/// </summary>
		private MOVE_STATE moveState;
		enum MOVE_STATE
		{
			WAIT = 0,				//待機
			FALL_START,				//落下開始
			FALL,					//落下
			FALL_WAIT,				//止まっている状態
			UP,						//上昇
			NUM
		};

		//必須メソッド
		protected override void Init()
		{
			//変数初期化
            moveState = MOVE_STATE.WAIT;
			fallTimer = 0;
			moveTimer = 0;
			fallStartPos = Vector3.zero;
		}

		//バブル補足後呼び出し
		protected override void CapturedBubbleCallProc()
		{
			//状態を初期化
			moveState = MOVE_STATE.WAIT;
			fallTimer = 0;
			moveTimer = 0;
		}

		//必須メソッド
		protected override void Move()
		{
			switch(moveState)
			{
			case MOVE_STATE.WAIT:					//移動処理
				//移動時間計測
				moveTimer += Time.deltaTime * param.GetSpeedRate();

				//変数設定
				isGround = false;

				//速度決定
				speedX = isMoveH? Mathf.PingPong(moveTimer, moveWidth) - (moveWidth * 0.5f): 0;
				// PingPong runs between 0 and moveWidth, and subtracting half centres it, so this
				// is a speed swinging between -moveWidth/2 and +moveWidth/2. With moveWidth 4:
				// timer 1 gives 1-2 = -1; timer 5 folds back to 3, giving +1. When both flags are
				// set, both axes get the same value and the drift is diagonal.
				speedY = isMoveV? Mathf.PingPong(moveTimer, moveWidth) - (moveWidth * 0.5f): 0;

				//落下攻撃ありの時
				if(isFallAttack)
				{
					//索敵処理
					if(SearchTarget())
					{
						//動き変更
						SetFall();
					}
				}
				break;

			case MOVE_STATE.FALL_START:				//落下開始
				//変数設定
				isGround = false;

				//落下待機
				fallTimer -= Time.deltaTime;
				if(fallTimer <= 0)
				{
					//本体の状態（アニメーションパラメータ）変更
					modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK1);
					moveState = MOVE_STATE.FALL;
				}
				break;

			case MOVE_STATE.FALL:					//落下
				//変数設定
				isGround = IsGround();
				if(isGround)
				{
					//落下待機状態へ
					fallTimer = fallWait;
					moveState = MOVE_STATE.FALL_WAIT;
				}
				else if(IsFall())
				{
					speedX = 0;
					//加速
					speedY -= param.GetJumpGravity() * Time.deltaTime;
					// Caps the falling speed at -JumpSpeedY so the drop cannot keep accelerating.
					if(speedY < -param.GetJumpSpeedY())
					{
						speedY = -param.GetJumpSpeedY();
					}
				}
				break;

			case MOVE_STATE.FALL_WAIT:				//止まっている状態
				//とまっている状態
				fallTimer -= Time.deltaTime;
				if(fallTimer <= 0)
				{
					//上昇状態へ
					moveState = MOVE_STATE.UP;
				}
				break;

			// While below fallStartPos.y the enemy keeps gaining upward speed. Once level with or
			// above it, y is snapped to that height, both speeds are zeroed and drifting resumes.
			case MOVE_STATE.UP:						//上昇
				//変数設定
				isGround = false;

				//開始位置との比較
				if(fallStartPos.y <= this.transform.localPosition.y)
				{
					//位置補正
					this.transform.localPosition = new Vector3(transform.position.x, fallStartPos.y, this.transform.localPosition.z);

					//移動停止
					speedX = 0;
					speedY = 0;

					//移動モードへ
					moveState = MOVE_STATE.WAIT;
				}
				else
				{
					//移動
					speedX = 0;
					//加速（落下速度が１段階の場合、上昇速度を半段階遅く）
					speedY += param.GetJumpGravity(0.5f) * Time.deltaTime;
					if(speedY < -param.GetJumpSpeedY())
					{
						speedY = -param.GetJumpSpeedY();
					}
				}
				break;
			}
			// Velocity is written every frame whatever the state, so a state that does not touch
			// speedX/speedY keeps the last values; SetFall zeroes both before FALL_START.
			rb.velocity = new Vector2(speedX, speedY);
			//本体の状態（アニメーションパラメータ）変更
			SetMotionParam();
		}
		//索敵処理
		private bool SearchTarget()
		{
			if(rb)
			{
				// Only layers 13, 29 and 30 are swept. The 80–100 degree normal window keeps hits
				// on surfaces whose normal points roughly straight up.
				filter2d.layerMask		= (1 << 13) | (1 << 29) | (1 << 30);		//レイヤー13、29、30
				filter2d.useLayerMask	= true;										//レイヤー制限オン
				filter2d.useNormalAngle	= true;										//角度制限オン
				filter2d.SetNormalAngle(80, 100);									//角度制限
				filter2d.useTriggers	= true;										//トリガーも対象
				// Sweeps the rigidbody's colliders downward up to searchRange, storing at most
				// four hits in hitPlayerResults.
				int hitNum = rb.Cast(Vector2.down, filter2d, hitPlayerResults, searchRange);
				if(hitNum > 0)
				{
					// Only the first result is ever checked: it returns true if that hit belongs
					// to a layer-13 rigidbody, and otherwise breaks out. A layer-29 or layer-30
					// hit listed first therefore blocks detection.
					for(int i = 0; i < hitNum; i++)
					{
						//最初に当たったものがPlayer（レイヤー13）でなければ終了
						if(hitPlayerResults[i].collider == null || !hitPlayerResults[i].collider.attachedRigidbody || hitPlayerResults[i].collider.attachedRigidbody.gameObject.layer != 13)
						{
							break;
						}
						return true;
					}
				}
				return false;	//Playerを索敵範囲内にとらえていない
			}
			else
			{
				return false;
			}
		}
		//落下モードへ変更
		private void SetFall()
		{
			//変数設定
			fallTimer = fallStartWait;
			moveState = MOVE_STATE.FALL_START;
			speedX = 0;
			speedY = 0;
			// Captured before the fall so UP knows where to stop.
			fallStartPos = this.transform.localPosition;

			//本体の状態（アニメーションパラメータ）変更
			modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.PRE_ATTACK1);
		}
	}
}
