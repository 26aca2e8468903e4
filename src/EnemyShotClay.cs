/*
 * Makes a shot that flies to a boss's summon point and calls up an enemy there. Init aims it from
 * the firing position toward info.pos. FixedUpdate moves it and checks the squared distance to the
 * target. When that distance is within endSqr, it snaps onto the point, plays the hit motion, and
 * creates the enemy once the motion finishes. Contacts report hits without ending the shot.
 */
using UnityEngine;

namespace LORNEREX
{
    public class EnemyShotClay : EnemyShot
    {
        Vector3 summonEffPos = new Vector3(0, 1.0f /*ブロック上*/, 2.0f /*表示用前面*/);
        /// <summary>
        /// Squared arrival radius. A value of 1.0 means arrival within one unit.
        /// </summary>
        public float endSqr = 1.0f;
        private const float summonEnemyWait = 0.0f;

        private bool isSummon;
        private BossObject.SummonInfo summonInfo;

        /// <summary>
        /// Public per-step values that can be read from outside: distance to target, speed and
        /// velocity.
        /// </summary>
        public float lenSqr;
        public float velSqr;
        public Vector2 vel;

        public void Init(GameObject shooter, Vector3 pos, BossObject.SummonInfo info, BULLET_KIND _modelKind, ModelController parentModel, float size = 1.0f)
        {
            // A unit vector from the start position toward the summon point.
            Vector3 dir = (info.pos - pos).normalized;

            callSE = false;

            base.Init(shooter, pos, dir, _modelKind, parentModel, 1.0f, 1.0f);
            moveWaitTimer = 0.0f;

            bulletParent.localScale = Vector3.one;

            // The summon details are kept so the enemy can be created on arrival.
            summonInfo = info;
            isSummon = false;
        }

        public override void OnTriggerEnter2D(Collider2D col)
        {
            if (col.gameObject == Shooter) return;
            if (col.attachedRigidbody == null) return;

            var hitInterface = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
            if (hitInterface != null)
            {
                hitInterface.HitEnemyAttack(col.attachedRigidbody.transform.position - this.transform.position);
            }
        }

        public override void FixedUpdate()
        {
            if (rb.simulated)
            {
                rb.velocity = isEnd ? Vector2.zero : moveSpeed * PlayerManager.Instance.GetSpeedDownRate();
            }

            vel = rb.velocity;
            velSqr = vel.sqrMagnitude;
            // Measured in 2D, so depth is ignored. For example, at (3, 0.5) with target (3, 0),
            // lenSqr is 0.25, which is at most 1, so the shot arrives.
            lenSqr = ((Vector2)summonInfo.pos - (Vector2)transform.position).sqrMagnitude;

            if (lenSqr <= endSqr)
            {
                transform.position = summonInfo.pos;

                // Once the summon has finished or the shot has ended, the shot stays pinned to the
                // point and does nothing more.
                if (isEnd) return;

                if (!isSummon)
                {
                    if (bulletCtrl)
                    {
                        bulletCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.HIT);
                    }
                    // Set on the first arrival step so that the hit motion is triggered only once.
                    isSummon = true;
                }

                if (isSummon && bulletCtrl && !bulletCtrl.IsMotionWait())
                {
                    // Runs on the first step the model is no longer waiting on a motion. The enemy
                    // appears at the target with the stored kind and facing.
                    EnemyObject obj = EnemyManager.Instance.CreateEnemy(summonInfo.pos, summonInfo.kind, summonInfo.isLeft, 0.0f);
                    if (obj)
                    {
                        obj.SetIsSummon(true);
                        obj.SetStart(summonEnemyWait);
                    }
                    isSummon = false;
                }
                if (!isSummon)
                {
                    // Ending here makes the next FixedUpdate zero the velocity.
                    isEnd = true;
                }
            }
            else if (!isPierceS && IsHitBlock())
            {
                // A block can stop the shot only before it reaches the summon point.
                ShotEnd();
            }
        }

        protected override void ShotEnd()
        {
            if (isEnd) return;

            if (bulletCtrl)
            {
                bulletCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.HIT);
            }
            if (coll2d)
            {
                coll2d.gameObject.SetActive(false);
            }
            isEnd = true;
        }
    }
}
