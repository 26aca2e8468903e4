/*
 * A monster that reverses direction at walls, walks at WalkSpeed toward its facing, and bounces
 * vertically: moving down into ground sends it up, and moving up into a ceiling sends it down. The
 * serialized flags only mask each axis when velocity is written, so speedY keeps bouncing
 * internally even when vertical movement is off.
 */
using UnityEngine;
//================================================================================
//  モンスター
//  ===========================================
//  | 　　 処理　　 |　概要　　　　　　　　　　
//  |---------------|---------------------
//  | Move　　　　　| 移動処理
//  ===========================================
//================================================================================
namespace LORNEREX
{
	public class EnemyMonsuta : EnemyObject
	{
		[SerializeField] private bool isMoveV = true;						//垂直に移動
		[SerializeField] private bool isMoveH = true;						//水平に移動

		//必須メソッド
		protected override void Move()
		{
			//変数設定
			SetFace();

			//壁に当たっている場合
			if(IsWall())
			{
				//方向転換
				SetTurn(isLeft? false: true, true, true);
				//本体の状態（アニメーションパラメータ）変更
				modelCtrl.SetMotionTrigger(isLeft? ModelController.MOTION_TRIGGER.TURN_R: ModelController.MOTION_TRIGGER.TURN_L);	//isLeftの方向を切り替えるのでtrue→TURN_L、false→TURN_Rの順番が正しい
			}
			//速度決定
			speedX = param.GetWalkSpeed() * (isLeft? -1: 1);
			//加速
			if((speedY < -Mathf.Epsilon) && IsGround())
			{
				// With WalkSpeed 2, a speedY of -2 on the ground flips to +2 and plays the
				// downward-hit motion.
				speedY = param.GetWalkSpeed();
				//本体の状態（アニメーションパラメータ）変更
				modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.HIT_DOWN);
			}
			else if((speedY > Mathf.Epsilon) && IsCeil())
			{
				speedY = -param.GetWalkSpeed();
				//本体の状態（アニメーションパラメータ）変更
				modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.HIT_UP);
			}
			else if(Mathf.Abs(speedY) < Mathf.Epsilon)
			{
				// A speed of zero, as before any bounce, starts the enemy moving upward.
				speedY = param.GetWalkSpeed();
			}
			//速度の移換
			rb.velocity = new Vector2(isMoveH? speedX: 0, isMoveV? speedY: 0);
			//本体の状態（アニメーションパラメータ）変更
			SetMotionParam();
		}
	}
}
