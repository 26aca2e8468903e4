/*
 * Leaves grounded movement to the shared WalkFloor routine. In the air it stops horizontal motion
 * and applies gravity, clamped at the negative jump speed, before writing the velocity.
 */
using LORNEREX;
using UnityEngine;

namespace LORNEREX
{
    public class EnemyWalkFloor : EnemyObject
    {
        protected override void Move()
        {
            if (isGround)
            {
                WalkFloor();
            }
            else if (IsFall())
            {
                speedX = 0f;
                speedY -= param.GetJumpGravity(1f) * Time.deltaTime;
                if (speedY < 0f - param.GetJumpSpeedY(1f))
                {
                    speedY = 0f - param.GetJumpSpeedY(1f);
                }
            }
            if ((bool)rb)
            {
                rb.velocity = new Vector2(speedX, speedY);
            }
            SetMotionParam();
        }
    }
}
