/*
 * Bubble whose break switches on an attack object that hurts players, with a trigger effect.
 * Initialization hides that object so a reused bubble starts harmless. When a player attack enters
 * its trigger, the bubble breaks, taking its direction from the attacker and their relative
 * positions. While its attack is active, any player hit interface entering the trigger gets the
 * hit with a contact point.
 */
using UnityEngine;
namespace LORNEREX
{
    /////////////////////////// <summary>
    /// 雷バブル
    /// </summary>
    public class ThunderBubble : BubbleBase
    {
        /////////////////////////// <summary>
        /// 初期化
        /// </summary>
        public override void Init(Vector3 pos, bool isSpowner, bool isWrapped = false, float _lifeTime = 10f, EXTEND_KIND _exKind = EXTEND_KIND.E_0)
        {
            // Hidden before base Init, so a recycled bubble never starts with a live attack.
            if (attackObj)
            {
                attackObj.SetActive(false);
            }
            base.Init(pos, isSpowner, isWrapped, _lifeTime, _exKind);
        }

        /////////////////////////// <summary>
        /// ブレイク時の攻撃
        /// </summary>
        protected override void BreakAttack(bool isLeft)
        {
            if (attackObj)
            {
                // The effect plays only when attackObj reports not active, so repeated BreakAttack
                // calls don't replay it.
                if (!attackObj.IsActive())
                {
                    EffectManager.Instance.Play(EffectManager.EFFECT_ID._003_THUNDER_TRIGGER, EffectManager.PLAY_ID.PLAY_ID_1, transform.position);
                }
                attackObj.SetActive(true);
            }
        }

        /// <summary>
        /// Reused buffer; GetContacts fills at most its length and returns the count written.
        /// </summary>
        private ContactPoint2D[] contacts = new ContactPoint2D[(int)CONFIG.MAX_CONTACT_NUM];

        /////////////////////////// <summary>
        /// トリガー接触時
        /// </summary>
        private void OnTriggerEnter2D(Collider2D col)
        {
            // バブルに攻撃が来たとき
            if (col.gameObject.layer == (int)LAYER_MASK.AttackPlayerSword
                || col.gameObject.layer == (int)LAYER_MASK.AttackPlayer)
            {
                var bubble = col.attachedRigidbody.gameObject.GetComponent<IBreakBubble>();

                if (bubble != null)
                {
                    // Break side is the opposite of the side the attacker reports.
                    isBreakLeft = !bubble.IsBreakBubbleLeft();
                }

                Vector3 rand = col.gameObject.transform.position - transform.position;
                // Range(0, 100) gives 0 to 99, so 51 of 100 values give +1 and 49 give -1.
                float rand2 = Random.Range(0, 100) > 50 ? -1 : 1;

                // Axis-aligned hits get a random diagonal: (2, 0) becomes (2, ±2), and (0, 3)
                // becomes (±3, 3) with y kept positive.
                if (Mathf.Abs(rand.y) < 0.01f)
                {
                    rand = new Vector3(rand.x, (rand2 * Mathf.Abs(rand.x)), 0);
                }
                else if (Mathf.Abs(rand.x) < 0.01f)
                {
                    rand = new Vector3((rand2 * Mathf.Abs(rand.y)), Mathf.Abs(rand.y), 0);
                }

                BreakBubble(rand, true, false);
            }

            // バブルが攻撃を発生させているとき
            if (attackObj
                && attackObj.IsActive()
                && col.attachedRigidbody)
            {
                var player = col.attachedRigidbody.gameObject.GetComponent<IHitAttackPlayer>();
                if (player != null)
                {
                    // Uses the contact point on the entering rigidbody when one exists, otherwise
                    // the collider's transform position.
                    int contactCnt = rb.GetContacts(contacts);
                    Vector3 hitPos = col.transform.position;
                    if (contactCnt > 0)
                    {
                        for (int i = 0; i < contactCnt; i++)
                        {
                            if (contacts[i].rigidbody == col.attachedRigidbody)
                            {
                                hitPos = contacts[i].point;
                                break;
                            }
                        }
                    }
                    // Direction runs from the bubble to the player's rigidbody, and the hit
                    // position drops z.
                    player.HitBubbleAttack(attackObj, col.attachedRigidbody.transform.position - transform.position, new Vector3(hitPos.x, hitPos.y));
                }
            }
        }
    }
}
