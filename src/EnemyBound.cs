/*
 * Enemy that travels diagonally at walk speed, reversing horizontally at walls and vertically at
 * floor and ceiling, with a hit motion at each bounce. Either axis of motion can be switched off.
 */
using UnityEngine;

namespace LORNEREX
{
    /////////////////////////// <summary>
    /// 弾む敵のクラス
    /// </summary>
    public class EnemyBound : EnemyObject
    {
        [SerializeField]
        private bool isMoveV = true;
        [SerializeField]
        private bool isMoveH = true;

        /////////////////////////// <summary>
        /// 移動
        /// </summary>
        protected override void Move()
        {
            // On hitting a wall within 0.5 the enemy flips direction and plays the hit motion for
            // the wall it hit.
            if (IsWall(0.5f))
            {
                SetTurn(isLeft ? false : true, true, true);
                modelCtrl.SetMotionTrigger(isLeft ? ModelController.MOTION_TRIGGER.HIT_RIGHT : ModelController.MOTION_TRIGGER.HIT_LEFT);
            }

            // Rebuilt each frame from walk speed, with the sign taken from facing.
            speedX = param.GetWalkSpeed() * (isLeft ? -1 : 1);

            // Bounces only when moving into the surface; the epsilon checks keep tiny speeds from
            // counting as motion. The vertical speed magnitude is also walk speed.
            if (speedY < -Mathf.Epsilon && IsGround())
            {
                speedY = param.GetWalkSpeed();
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.HIT_DOWN);
            }
            else if (speedY > Mathf.Epsilon && IsCeil())
            {
                speedY = -param.GetWalkSpeed();
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.HIT_UP);
            }
            else if (Mathf.Abs(speedY) < Mathf.Epsilon)
            {
                // Zero vertical speed, as on the first frame, starts the enemy moving upward.
                speedY = param.GetWalkSpeed();
            }

            // A disabled axis gets zero velocity, but speedX and speedY are still tracked.
            rb.velocity = new Vector2((isMoveH ? speedX : 0), (isMoveV ? speedY : 0));

            SetMotionParam();
        }
    }
}
