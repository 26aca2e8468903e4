/*
 * Runs the common life cycle of enemy bullets, which the other enemy shot types extend. Init hands
 * setup to ShotBase. UpdateProc ends the shot when it rises above the stage top or touches a
 * block. FixedUpdate drives the rigidbody each physics step, and OnTriggerEnter2D reports hits on
 * bodies that can take enemy attacks. isEnd, shared with ShotBase, makes ShotEnd run only once and
 * stops movement once set.
 */
using UnityEngine;

namespace LORNEREX
{
    // 敵弾親
    public class EnemyShot : ShotBase
    {
        /// <summary>
        /// Seconds the shot is held still before it moves. It counts down in FixedUpdate while
        /// positive.
        /// </summary>
        protected float moveWaitTimer;

        /// <summary>
        /// Wait length that subclasses can copy into moveWaitTimer. A value of 2.0 holds the shot
        /// for that many seconds of countdown.
        /// </summary>
        protected const float MoveWaitTime = 2.0f;

        [SerializeField] protected BULLET_KIND kind;   // 種類
        /// <summary>
        /// Reset by subclasses on Init so that a sound plays at most once per use of a pooled shot.
        /// </summary>
        protected bool callSE;                       // SE発生フラグ

        public BULLET_KIND GetKind()
        {
            return this.kind;
        }

        // 初期化
        public virtual void Init(GameObject shooter, Vector3 pos, Vector2 shotDir, BULLET_KIND _modelKind, ModelController parentModel = null, float size = 1.0f, float coliSize = 1.0f)
        {
            // size and coliSize are not forwarded, so this level applies no scaling.
            base.Init(shooter, pos, shotDir, _modelKind, parentModel);
        }

        protected override void UpdateProc()
        {
            base.UpdateProc();

            // 画面外に出たら消去(貫通、バリアチェック)
            if (this.transform.position.y > StageManager.Instance.GetStageTop() ||
                (!isPierceS && IsHitBlock()))
            {
                // Ends the shot without deactivating it. Piercing shots only end at the stage top.
                ShotEnd();
            }
        }

        public virtual void OnTriggerEnter2D(Collider2D col)
        {
            // Contacts with the firing object and with colliders that have no rigidbody are
            // ignored.
            if (col.gameObject == Shooter) return;
            if (col.attachedRigidbody == null) return;

            var hitInterface = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
            if (hitInterface != null)
            {
                // The hit direction runs from this shot to the target's rigidbody position.
                hitInterface.HitEnemyAttack(col.attachedRigidbody.transform.position - this.transform.position);
                ShotEnd();
            }
        }

        public virtual void FixedUpdate() 
        {
            if (rb.simulated)
            {
                if (moveWaitTimer > 0.0f)
                {
                    rb.velocity = Vector2.zero;
                    // In FixedUpdate, Time.deltaTime gives the fixed step length, so the countdown
                    // stays in seconds.
                    moveWaitTimer -= Time.deltaTime;

                    return;
                }

                // Velocity is scaled by the player's speed-down rate each step, and once ended the
                // shot stands still.
                rb.velocity = isEnd ? Vector2.zero : moveSpeed * PlayerManager.Instance.GetSpeedDownRate();
            }
        }

        // 弾終了
        protected override void ShotEnd()
        {
            // Guard that keeps the hit motion and collider shutdown from repeating.
            if (isEnd) return;

            if (bulletCtrl)
            {
                bulletCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.HIT);
            }
            if (coll2d)
            {
                // Only the collider's GameObject is hidden; the shot object itself stays active.
                coll2d.gameObject.SetActive(false);
            }
            isEnd = true;
        }
    }
}
