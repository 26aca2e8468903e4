/*
 * Drives a ground enemy that shoots tooth bullets on a timer cycle. Act runs Shot before Move each
 * frame, so Move sees the wait flags that Shot just updated and stays put while a shot is pending,
 * winding up or ending. Shot fires the PRE_ATTACK1 and ATTACK1 motion triggers. The bullets
 * themselves are spawned from the ATTACK1 animation event in ModelCtrlListener, which then starts
 * the post-shot waits. All countdowns are scaled by param.speedUpRate.
 */
using LORNEREX;
using UnityEngine;

namespace LORNEREX
{
    /// <summary>
    /// Shoots from the ground when the model's face is not FRONT; isWalk switches idle behaviour
    /// from turning toward the player to floor walking.
    /// </summary>
    public class EnemyShooter : EnemyObject
    {
        [SerializeField]
        bool isWalk;
        [SerializeField]
        bool is3Way;

        /// <summary>
        /// Bullets spawn relative to the transform carried by the animation event, not the enemy's
        /// own position.
        /// </summary>
        protected override void ModelCtrlListener(AnimationEvent.ActionInfo info)
        {
            switch (info._actionType)
            {
                case AnimationEvent.ACTION_TYPE.ATTACK1:
                    if (IsEnableShot())
                    {
                        EnemyShotTooth tooth = EnemyShotManager.Instance.ShotCreateTooth();
                        if (tooth)
                        {
                            // The forward tooth starts 0.4 units below that transform and flies
                            // straight in the facing direction.
                            Vector3 offset = Vector3.down * 0.4f;
                            tooth.Init(hitCollObj, info._transform.position + offset, isLeft ? Vector2.left : Vector2.right, BULLET_KIND.ENEMY_TOOTH);
                        }
                        if (is3Way)
                        {
                            // The two diagonal teeth are skipped when IsWall(3f) is true. They
                            // start 2 units ahead and fly at 45 degrees up and down; for example,
                            // (1,1) normalised is about (0.707, 0.707) when facing right.
                            if (!IsWall(3f))
                            {
                                tooth = EnemyShotManager.Instance.ShotCreateTooth();
                                Vector3 offset2 = isLeft ? Vector3.left * 2f : Vector3.right * 2f;
                                if (tooth)
                                {
                                    tooth.Init(hitCollObj, info._transform.position + offset2, isLeft ? new Vector2(-1f, 1f).normalized : new Vector2(1f, 1f).normalized, BULLET_KIND.ENEMY_TOOTH);
                                }
                                tooth = EnemyShotManager.Instance.ShotCreateTooth();
                                if (tooth)
                                {
                                    tooth.Init(hitCollObj, info._transform.position + offset2, isLeft ? new Vector2(-1f, -1f).normalized : new Vector2(1f, -1f).normalized, BULLET_KIND.ENEMY_TOOTH);
                                }
                            }
                        }
                    }
                    // The end and shot waits are restarted even when IsEnableShot refused the
                    // shot, so the cycle continues without firing.
                    SetShotEndWait();
                    SetShotWait();
                    break;
            }
        }

        protected override void Act()
        {
            Shot();
            Move();
        }

        protected override void Move()
        {
            // speedX is zeroed first so any frame that skips the turning or walking branch has no
            // horizontal speed.
            speedX = 0f;
            if (isGround)
            {
                speedX = 0f;
                if (!IsShotEndWait() && !IsShotWait() && !IsShotPreWait())
                {
                    if (modelCtrl.GetFace() != ModelController.FACE.FRONT)
                    {
                        if (!isWalk)
                        {
                            TurnNearPlayer(true);
                        }
                        else
                        {
                            WalkFloor();
                        }
                    }
                }
            }
            // While falling, speed drops by gravity times frame time and is clamped at the
            // negative jump speed, which acts as a terminal fall speed.
            if (IsFall())
            {
                speedY -= param.GetJumpGravity(1f) * Time.deltaTime;
                if (speedY < -param.GetJumpSpeedY(1f))
                {
                    speedY = -param.GetJumpSpeedY(1f);
                }
            }
            rb.velocity = new Vector2(speedX, speedY);
            SetMotionParam();
        }

        protected override void Shot()
        {
            // With a FRONT face the enemy never shoots; a walking shooter turns only when no turn
            // is in progress.
            if (modelCtrl.GetFace() == ModelController.FACE.FRONT)
            {
                if (!isWalk || !IsTurnWait())
                {
                    TurnNearPlayer(true);
                }
                return;
            }
            // The end wait is decremented and rechecked in the same frame, so on the frame it
            // expires the cycle can move on at once.
            if (IsShotEndWait())
            {
                shotEndTimer -= Time.deltaTime * param.speedUpRate;
                if (IsShotEndWait())
                {
                    return;
                }
            }
            if (shotTimer > 0f)
            {
                // The interval timer is frozen while a wind-up is in progress.
                if (!IsShotPreWait())
                {
                    shotTimer -= Time.deltaTime * param.speedUpRate;
                }
                if (shotTimer <= 0f)
                {
                    shotTimer = 0f;
                }
                else
                {
                    return;
                }
            }
            if (IsTurnWait())
            {
                return;
            }
            // This runs in two phases. With no wind-up pending, it triggers PRE_ATTACK1 and starts
            // the wind-up; once the wind-up timer runs out, it triggers ATTACK1, clears the flag
            // and starts the shot wait.
            if (IsShotPreWait())
            {
                shotPreTimer -= Time.deltaTime * param.speedUpRate;
                if (shotPreTimer <= 0f)
                {
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK1);
                    shotPreTimer = 0f;
                    isShotPreWait = false;
                    SetShotWait();
                }
            }
            else
            {
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.PRE_ATTACK1);
                SetShotPreWait();
            }
        }
    }

}
