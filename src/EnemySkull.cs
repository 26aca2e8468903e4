/*
 * Moves a flying enemy in alternating vertical and horizontal legs toward the nearest player, or
 * back to its start position when no player is active. Between legs it waits out shotTimer, then
 * picks a target clamped per axis by rangeH and rangeV, faces it, and travels along one axis at
 * walk speed until it is within 0.5 units. Its death plays a DEATH motion and counts as finished
 * once that motion stops.
 */
using LORNEREX;
using UnityEngine;

namespace LORNEREX
{
    public class EnemySkull : EnemyObject
    {
        /// <summary>
        /// isTarget is true while a leg is under way, and target stays fixed until the leg ends.
        /// </summary>
        bool isTarget;
        Vector3 target;
        /// <summary>
        /// isV picks the axis of the next leg and flips after each one.
        /// </summary>
        [SerializeField]
        bool isV = true;
        /// <summary>
        /// A value of zero or less leaves that axis unclamped.
        /// </summary>
        [SerializeField]
        float rangeV = -1f;
        [SerializeField]
        float rangeH = -1f;

        protected override void Move()
        {
            speedX = 0f;
            speedY = 0f;
            if (!isTarget)
            {
                if (shotTimer <= 0f)
                {
                    shotTimer = 0f;
                    if (PlayerManager.Instance.GetPlayerActNum() <= 0)
                    {
                        target = enemyInfo.startPos;
                    }
                    else
                    {
                        target = PlayerManager.Instance.GetNearPlayerPos(transform.position);
                    }
                    float diffX = Mathf.Abs(transform.position.x - target.x);
                    // Clamp example: at x = 0 with the player at x = 10 and rangeH = 4, the target
                    // becomes x = 4.
                    if (rangeH > 0f)
                    {
                        if (diffX > rangeH)
                        {
                            if (transform.position.x > target.x)
                            {
                                target = new Vector3(transform.position.x - rangeH, target.y, target.z);
                            }
                            else
                            {
                                target = new Vector3(transform.position.x + rangeH, target.y, target.z);
                            }
                        }
                    }
                    float diffY = Mathf.Abs(transform.position.y - target.y);
                    if (rangeV > 0f)
                    {
                        if (diffY > rangeV)
                        {
                            if (transform.position.y > target.y)
                            {
                                target = new Vector3(target.x, transform.position.y - rangeV, target.z);
                            }
                            else
                            {
                                target = new Vector3(target.x, transform.position.y + rangeV, target.z);
                            }
                        }
                    }
                    // Passes true when the target lies to the left of the enemy.
                    SetTurn(transform.position.x - target.x > 0f, true, true);
                    isTarget = true;
                }
                else
                {
                    shotTimer -= Time.deltaTime * param.speedUpRate;
                }
            }
            else if (isV)
            {
                // Only the chosen axis moves while the other speed stays zero, so each leg is a
                // straight vertical or horizontal line.
                speedY = ((transform.position.y < target.y) ? param.GetWalkSpeed() : (0f - param.GetWalkSpeed()));
                // Arriving within 0.5 units ends the leg, restarts the wait from GetShotWait and
                // switches the axis.
                if (Mathf.Abs(transform.position.y - target.y) <= 0.5f)
                {
                    shotTimer = GetShotWait();
                    isTarget = false;
                    isV = !isV;
                }
            }
            else
            {
                speedX = ((transform.position.x < target.x) ? param.GetWalkSpeed() : (0f - param.GetWalkSpeed()));
                if (Mathf.Abs(transform.position.x - target.x) <= 0.5f)
                {
                    shotTimer = GetShotWait();
                    isTarget = false;
                    isV = !isV;
                }
            }
            rb.velocity = new Vector2(speedX, speedY);
            SetMotionParam();
        }

        public override bool SetDead(Vector2 dir, DEATH_KIND deathKind = DEATH_KIND.NORMAL)
        {
            // Returns false when the enemy is already dying or dead, so the death motion is not
            // retriggered; dir and deathKind are ignored here.
            if (base.GetState() == STATE.DEAD_ACT || base.GetState() == STATE.DEAD)
            {
                return false;
            }
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.DEATH);
            base.SetState(STATE.DEAD_ACT);
            return true;
        }

        public override bool DeadAct()
        {
            // Colliders are switched off on every call while the death motion plays, and the
            // method reports done only once IsMotionWait is false.
            if ((bool)coll2dObj)
            {
                coll2dObj.SetActive(false);
            }
            if ((bool)hitCollObj)
            {
                hitCollObj.SetActive(false);
            }
            if (modelCtrl.IsMotionWait())
            {
                return false;
            }
            return true;
        }
    }

}
