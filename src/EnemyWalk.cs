/*
 * Walks an enemy back and forth along the ground, turning at walls, and drops it straight down
 * with clamped gravity while it is airborne.
 */
using LORNEREX;
using UnityEngine;

namespace LORNEREX
{
    public class EnemyWalk : EnemyObject
    {
        protected override void Move()
        {
            if (isGround)
            {
                if (IsWall())
                {
                    SetTurn(!isLeft, false, true);
                }
                // Horizontal speed is held at zero during a turn, then set to walk speed with its
                // sign taken from the facing direction.
                speedX = (IsTurnWait() ? 0f : (param.GetWalkSpeed() * (isLeft ? -1 : 1)));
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
