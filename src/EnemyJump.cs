/*
 * A hopping enemy. When grounded and not mid-turn, it turns around if it is against a wall, or,
 * for JUMP_W, if its horizontal speed disagrees with its facing. Otherwise it launches with
 * JumpSpeedY, facing front when JumpSpeedX is zero. Its facing then fixes isRJump or isLJump.
 * While IsJump holds, those flags drive horizontal speed under capped gravity; a separate IsFall
 * branch drops straight down. The result goes to the rigidbody and the motion parameters.
 */
using UnityEngine;
using UniRx;
//================================================================================
//  ジャンプするくん
//  ===========================================
//  | 　　 処理　　 |　概要　　　　　　　　　　
//  |---------------|---------------------
//  | Move　　　　　| 移動処理
//  ===========================================
//================================================================================
namespace LORNEREX
{
	public class EnemyJump : EnemyObject
	{
		protected override void Move()
		{
			//接地している場合
			if(isGround)
			{
				//Turn停止
				if(!IsTurnWait())
				{
					//ジャンプ方向ワイド
					if(GetKind() == ENEMY_KIND.JUMP_W)
					{
						//進行方向と向きがあわない場合
						if(((speedX > Mathf.Epsilon) && !isLeft) || ((speedX < -Mathf.Epsilon) && isLeft))
						{
							//ターン
							SetTurn(isLeft? false: true, false, true);
							// Zeroing both speeds holds the enemy in place for this frame instead
							// of launching.
							speedX = 0;
							speedY = 0;
						}
						else
						{
							//壁に当たっている時
							if(IsWall())
							{
								SetTurn(isLeft? false: true, false, true);
								speedX = 0;
								speedY = 0;
							}
							else
							{
								//ジャンプ前振り向かない設定なら正面向かせる
								if(param.GetJumpSpeedX() == 0)
								{
									modelCtrl.SetMotionState_Face(ModelController.FACE.FRONT);
								}
								else
								{
									SetTurn(isLeft, false, true);
								}
								//本体の状態（アニメーションパラメータ）変更
								modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.JUMP);
								//ジャンプ音
								AudioManager.Instance.PlaySE("SE177", this.transform.position.x);
								//ジャンプ設定
								speedY = param.GetJumpSpeedY();
							}
						}
					}
					else
					{
						//壁に当たっている時
						if(IsWall())
						{
							//ターン
							SetTurn(isLeft? false: true, false, true);
							speedX = 0;
							speedY = 0;
						}
						else
						{
							//ジャンプ前振り向かない設定なら正面向かせる
							if(param.GetJumpSpeedX() == 0)
							{
								modelCtrl.SetMotionState_Face(ModelController.FACE.FRONT);
							}
							else
							{
								SetTurn(isLeft, false, true);
							}
							//本体の状態（アニメーションパラメータ）変更
							modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.JUMP);
							//ジャンプ音
							AudioManager.Instance.PlaySE("SE177", this.transform.position.x);
							//ジャンプ設定
							speedY = param.GetJumpSpeedY();
						}
					}

					//移動方向設定
					if(!isLeft)
					{
						// Set after every grounded, non-waiting frame, including turning frames.
						// The two flags are kept mutually exclusive, and they stay fixed through
						// the air.
						isRJump = true;
						isLJump = false;
					}
					else
					{
						isLJump = true;
						isRJump = false;
					}
				}
				else
				{
					//停止
					speedX = 0;
					speedY = 0;
				}
			}
			else
			{
				//落下中
				if(IsFall())
				{
					speedX = 0;
					//加速
					speedY -= param.GetJumpGravity() * Time.deltaTime;
					if(speedY < -param.GetJumpSpeedY())
					{
						speedY = -param.GetJumpSpeedY();
					}
				}
			}

			//ジャンプ中の処理
			if(IsJump())
			{
				//Turn停止
				if(!IsTurnWait())
				{
					// If a wall clears the flag, speedX is left unchanged for that frame; on the
					// next frame neither flag is set and speedX becomes 0.
					if(isRJump)
					{
						//壁に当たっていない時
						if(!IsWall())
						{
							speedX = param.GetJumpSpeedX();
						}
						else
						{
							//移動停止
							isRJump = false;
						}
					}
					else
					{
						if(isLJump)
						{
							//壁に当たっていない時
							if(!IsWall())
							{
								speedX = -param.GetJumpSpeedX();
							}
							else
							{
								//移動停止
								isLJump = false;
							}
						}
						else
						{
							//移動停止
							speedX = 0;
						}
					}
					//重力計算
					float gravity = param.GetJumpGravity();
					//頭ぶつけた時
					if(isCeil && speedY > 0)
					{
						// Hitting a ceiling while rising cancels the upward speed before gravity
						// is applied, so the enemy starts falling at once.
						speedY = 0;
					}
					//加速
					speedY -= gravity * Time.deltaTime;
					// Same terminal-speed cap as the falling branch: downward speed never exceeds
					// JumpSpeedY.
					if(speedY <= -param.GetJumpSpeedY())
					{
						speedY = -param.GetJumpSpeedY();
					}
				}
			}
			//速度代入
			if(rb)
			{
				rb.velocity = new Vector2(speedX, speedY);
			}
			//本体の状態（アニメーションパラメータ）変更
			SetMotionParam();
		}
	}
}
