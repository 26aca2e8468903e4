/*
 * Keeps an enemy fixed horizontally and only lets it fall, adding gravity each frame and clamping
 * the fall speed at the negative jump speed.
 */
using LORNEREX;
using UnityEngine;

namespace LORNEREX
{
    public class EnemyStand : EnemyObject
    {
        protected override void Move()
        {
            speedX = 0f;
            if (IsFall())
            {
                speedY -= param.GetJumpGravity(1f) * Time.deltaTime;
                if (speedY < 0f - param.GetJumpSpeedY(1f))
                {
                    speedY = 0f - param.GetJumpSpeedY(1f);
                }
            }
            rb.velocity = new Vector2(speedX, speedY);
            SetMotionParam();
        }
    }

}
