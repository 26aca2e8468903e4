/*
 * Gives a boss attack a timed hit zone and plays its effect. AttackStart with a positive time
 * turns the collider on, plays one effect and arms a countdown that Update uses to turn the
 * collider off again; a zero or negative time plays a different effect with the collider off.
 * While the collider is on, the triggers send a THUNDER hit to any body carrying IHitAttackEnemy.
 */
using UnityEngine;

namespace LORNEREX
{
    public class BossBoundAttack : MonoBehaviour
    {
        [SerializeField]
        private Collider2D coll;

        // あたり判定発生してる時間
        private const float attackTime = 0.2f;

        private float timer = 0.0f;
        private bool isAttack = false;

        /// <summary>
        /// Starts with the collider off, so nothing is hit before AttackStart.
        /// </summary>
        public void Awake()
        {
            isAttack = false;
            if (coll)
            {
                coll.enabled = false;
            }
        }

        /// <summary>
        /// 攻撃開始。エフェクトを返す
        /// </summary>
        /// <returns></returns>
        public EffectObject AttackStart(float atkTime = 0.0f)
        {
            // A positive atkTime is the countdown length; the collider stays on until it falls to
            // attackTime (0.2 s), so 1.0 gives about 0.8 s of hits and anything at or below 0.2 is
            // turned off on the first Update.
            if (atkTime > 0.0f)
            {
                if (coll)
                {
                    coll.enabled = true;
                }
                EffectObject bossBoundEffect = EffectManager.Instance.Play(
                    EffectManager.EFFECT_ID._074_BOSS2_BOUND,
                    EffectManager.PLAY_ID.PLAY_ID_1,
                    transform.position,
                    new Vector3(0.0f, 0.0f, 0.0f),
                    Vector3.one,
                    false);
                timer = atkTime;
                isAttack = true;
                return bossBoundEffect;
            }
            else
            {
                if (coll)
                {
                    coll.enabled = false;
                }
                EffectObject bossBoundEffect = EffectManager.Instance.Play(
                    EffectManager.EFFECT_ID._115_BOSS2_BOUND_N,
                    EffectManager.PLAY_ID.PLAY_ID_1,
                    transform.position,
                    new Vector3(0.0f, 0.0f, 0.0f),
                    Vector3.one,
                    false);
                return bossBoundEffect;
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        private void Update()
        {
            // Nothing counts down until an attack has started.
            if (!isAttack)
            {
                return;
            }
            timer -= Time.deltaTime;
            // Turns the collider off once the remaining time reaches attackTime; the check repeats
            // every frame after that.
            if (timer <= attackTime && coll)
            {
                coll.enabled = false;
            }
        }

        /// <summary>
        /// あたり判定発生
        /// </summary>
        /// <param name="col"></param>
        private void OnTriggerEnter2D(Collider2D col)
        {
            if (col.attachedRigidbody == null)
            {
                return;
            }
            var enemy = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
            if (enemy != null)
            {
                // The hit direction runs from this object to the body's rigidbody, with death kind
                // THUNDER; OnTriggerStay2D repeats it each physics step while the overlap lasts.
                enemy.HitEnemyAttack((col.attachedRigidbody.transform.position - transform.position), DEATH_KIND.THUNDER);
            }
        }
        private void OnTriggerStay2D(Collider2D col)
        {
            if (col.attachedRigidbody == null)
            {
                return;
            }
            var enemy = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
            if (enemy != null)
            {
                enemy.HitEnemyAttack((col.attachedRigidbody.transform.position - transform.position), DEATH_KIND.THUNDER);
            }
        }
    }
}
