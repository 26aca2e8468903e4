/*
 * Makes a falling bomb that explodes in one of three directions. Init resets it to fall at
 * fallSpeed with no direction, so SetBomDir must come after Init. Lifetime or a block hit calls
 * ShotEnd, which starts the directional hit motion. The animation's ATTACK1 event sets isBom.
 * After that, UpdateProc waits bomWait and then grows the matching blast collider over
 * bomColiWait. When the motion is done, Destroy hides the object, which frees it for the pool.
 */
using UnityEngine;

namespace LORNEREX
{
    public class EnemyShotBom : EnemyShot
    {
        // 爆発方向種別
        public enum BOM_DIR
        {
            NONE,
            UP,
            RIGHT,
            LEFT,

            NUM,
        }
        [SerializeField] private GameObject bomColiUp;
        [SerializeField] private GameObject bomColiRight;
        [SerializeField] private GameObject bomColiLeft;
        /// <summary>
        /// Chooses which blast collider and hit motion are used. NONE matches no blast collider and
        /// triggers no motion.
        /// </summary>
        private BOM_DIR bomDir;
        /// <summary>
        /// Set only by the animation event and cleared by ShotEnd. It gates the blast timing in
        /// UpdateProc.
        /// </summary>
        private bool isBom;

        private bool isColi;

        private const float bomWait = 0.05f;
        private const float bomColiWait = 0.1f;

        /// <summary>
        /// Fall speed along the shot direction, in units per second.
        /// </summary>
        private float fallSpeed = 12.0f;
        /// <summary>
        /// Time since the blast event, used to order the delay, growth and removal of the collider.
        /// </summary>
        private float bomTimer;

        // 爆発方向設定
        public void SetBomDir(BOM_DIR dir)
        {
            this.bomDir = dir;
        }

        // 初期化
        public override void Init(GameObject shooter, Vector3 pos, Vector2 shotDir, BULLET_KIND _modelKind, ModelController parentModel = null, float size = 1.0f, float coliSize = 1.0f)
        {
            callSE = false;

            base.Init(shooter, pos, shotDir, _modelKind, parentModel, 1.0f, 1.0f);
            moveWaitTimer = 0.0f;

            bulletParent.localScale = Vector3.one;

            bomDir = BOM_DIR.NONE;

            // Turns off all blast colliders left over from an earlier use of this pooled instance.
            SetCollBom(false, 0.0f);

            bomTimer = 0.0f;
            isBom = false;
            isEnd = false;
            moveSpeed = moveDir * fallSpeed;

            bulletCtrl.RemoveActionListener(ModelCtrlListener);
            // Removing before adding keeps exactly one listener registration when the same
            // instance is reused.
            bulletCtrl.AddActionListener(ModelCtrlListener);
        }

        // 破棄
        public override void Destroy()
        {
            if (bulletCtrl)
            {
                bulletCtrl.RemoveActionListener(ModelCtrlListener);
                // The model is handed back and its reference cleared, so a second Destroy call
                // skips this block.
                bulletCtrl.Return();
                bulletCtrl = null;
            }

            rb.simulated = false;
            // An inactive object counts as free to the shot manager's lookup.
            gameObject.SetActive(false);

            if (coll2d)
            {
                coll2d.gameObject.SetActive(false);
            }
        }

        protected void ModelCtrlListener(AnimationEvent.ActionInfo info)
        {
            AnimationEvent.ACTION_TYPE action = info._actionType;

            switch (action)
            {
                case AnimationEvent.ACTION_TYPE.ATTACK1:
                    // The explosion timing starts only when the animation reaches this event, not
                    // when ShotEnd runs.
                    isBom = true;
                    break;
            }
        }

        // 爆発開始
        void ActStartBom()
        {
            // NONE and NUM fall through without a motion trigger.
            switch (bomDir)
            {
                case BOM_DIR.UP:
                    bulletCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.HIT);
                    break;

                case BOM_DIR.LEFT:
                    bulletCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.HIT_LEFT);
                    break;

                case BOM_DIR.RIGHT:
                    bulletCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.HIT_RIGHT);
                    break;
            }
        }

        // 爆発コリジョン設定
        void SetCollBom(bool tf, float rate)
        {
            isColi = tf;

            // rate is capped at 1 but not at 0. Callers pass 0 or a value that only increases.
            if (rate > 1.0f) rate = 1.0f;
            if (bomColiUp)
            {
                // Each transform is reset to identity before its stretch is applied.
                bomColiUp.transform.rotation = Quaternion.identity;
                bomColiUp.transform.localScale = Vector3.one;
                // At most one collider is active, the one matching bomDir, and only while tf is
                // true.
                bomColiUp.SetActive(tf && bomDir == BOM_DIR.UP);
                // The upward blast stretches along Y, while the side blasts stretch along X.
                bomColiUp.transform.localScale = new Vector3(1.0f, rate, 1.0f);
            }
            if (bomColiRight)
            {
                bomColiRight.transform.rotation = Quaternion.identity;
                bomColiRight.transform.localScale = Vector3.one;
                bomColiRight.SetActive(tf && bomDir == BOM_DIR.RIGHT);
                bomColiRight.transform.localScale = new Vector3(rate, 1.0f, 1.0f);
            }
            if (bomColiLeft)
            {
                bomColiLeft.transform.rotation = Quaternion.identity;
                bomColiLeft.transform.localScale = Vector3.one;
                bomColiLeft.SetActive(tf && bomDir == BOM_DIR.LEFT);
                bomColiLeft.transform.localScale = new Vector3(rate, 1.0f, 1.0f);
            }
        }

        public override void FixedUpdate()
        {
            // The block check runs here each physics step. UpdateProc does not call the base, so
            // the stage-top check of EnemyShot does not apply to bombs.
            if (!isPierceS && IsHitBlock())
            {
                ShotEnd();
            }

            if (rb.simulated)
            {
                if (moveWaitTimer > 0.0f)
                {
                    rb.velocity = Vector2.zero;
                    moveWaitTimer -= Time.deltaTime;

                    return;
                }

                rb.velocity = isEnd ? Vector2.zero : moveSpeed * PlayerManager.Instance.GetSpeedDownRate();
            }
        }

        protected override void UpdateProc()
        {
            //	破棄されていたら戻る
            if (this == null) return;

            // ライフ終了
            if (isEnd)
            {
                if (isBom)
                {
                    bomTimer += Time.deltaTime;

                    // For the first 0.05 s after the event, no blast collider is active.
                    if (bomTimer < bomWait)
                    {
                        SetCollBom(false, 0.0f);
                        return;
                    }

                    // Growth ratio. For example, bomTimer 0.1 gives (0.1 - 0.05) / 0.1 = 0.5, so
                    // the blast is at half length. At 0.15 s it reaches 1.
                    SetCollBom(true, (bomTimer - bomWait) / bomColiWait);

                    // 終了
                    if (bomTimer > bomWait + bomColiWait && 
                        (!bulletCtrl ||
                        bulletCtrl.GetMotionWaitTrigger() == ModelController.MOTION_TRIGGER.IDLE ||
                        !bulletCtrl.IsMotionWait()))
                    {
                        SetCollBom(false, 0.0f);

                        if (bulletCtrl)
                        {
                            bulletCtrl.RemoveActionListener(ModelCtrlListener);
                        }

                        Destroy();
                    }
                }
                else
                {
                    // An ended bomb that has not had its event yet keeps its colliders off and
                    // waits.
                    SetCollBom(false, 0.0f);
                }

                return;
            }

            SetCollBom(false, 0.0f);

            // ライフ
            lifeTimer += Time.deltaTime;
            // Running out of lifetime is the usual way to trigger the blast, besides hitting a
            // block.
            if (lifeTimer >= lifeTime)
            {
                ShotEnd();
                return;
            }

            if (coll2d)
            {
                // The body collider is active only while the bomb is alive.
                coll2d.gameObject.SetActive(true);
            }
        }

        // 弾終了
        protected override void ShotEnd()
        {
            if (isEnd) return;

            ActStartBom();
            isEnd = true;

            // Cleared so that the blast waits for a new ATTACK1 event from the motion just
            // triggered.
            isBom = false;
        }

        public override void OnTriggerEnter2D(Collider2D col)
        {
            if (col.gameObject == Shooter) return;
            if (col.attachedRigidbody == null) return;

            var hitInterface = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
            if (hitInterface != null)
            {
                // Unlike the base class, a contact does not end the bomb. Each contact reports a
                // hit and the bomb keeps falling.
                hitInterface.HitEnemyAttack(col.attachedRigidbody.transform.position - this.transform.position);
            }
        }
    }
}
