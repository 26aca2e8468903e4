/*
 * A boss attack area that grows from zero to sizeRate scale over wakeUpTime after AttackStart,
 * turning its collider on only once fully grown. After AttackEnd it shrinks back to zero over the
 * same time, then turns the collider and the beam effect off. AttackEndFast skips the shrink and
 * hides everything at once. While the collider is on, both trigger callbacks hit each
 * IHitAttackEnemy with THUNDER, so an overlapping target is hit on every physics step it stays
 * inside.
 */
using UnityEngine;

namespace LORNEREX {
	public class BossSerchAttack : MonoBehaviour {
		[SerializeField]
		private Collider2D coll = null;
		[SerializeField]
		private float sizeRate = 1f;

		private EffectObject beamObj = null;

		private const float wakeUpTime = 0.3f;
		private float wakeUpTimer = 0f;

		private bool isAttack = false;
		private bool isWakeUp = false;

		// ------------------------------------------------

		public void SetObj(EffectObject obj) {
			beamObj = obj;
			Init();
		}

		public void Awake() {
			Init();
		}

		private void Init() {
			isAttack = false;
			isWakeUp = false;
			if (coll) {
				coll.enabled = false;
			}
			if (beamObj) {
				beamObj.Activate(false);
			}
		}

		public void SetPos(Vector3 pos) {
			this.transform.position = pos;
		}

		public void AttackStart(Vector3 pos) {
			this.transform.position = pos;
			this.transform.localScale = Vector3.zero;
			wakeUpTimer = wakeUpTime;
			if (coll) {
				coll.enabled = false;
			}
			if (beamObj) {
				beamObj.Play(EffectManager.PLAY_ID.PLAY_ID_1, true);
			}
			isAttack = true;
		}

		public void AttackEnd() {
			if (coll) {
				coll.enabled = false;
			}
			isAttack = false;
		}

		public bool IsWakeUp() {
			return isWakeUp;
		}

		public void AttackEndFast() {
			this.transform.localScale = Vector3.zero;
			wakeUpTimer = wakeUpTime;
			if (coll) {
				coll.enabled = false;
			}
			if (beamObj) {
				beamObj.Activate(false);
			}
			isAttack = false;
			isWakeUp = false;
		}

		// -------------------------------------------------
		private void Update() {
			if (!isAttack) {
				if (wakeUpTimer < wakeUpTime) {
					// The timer counts up from where growing left it, so the scale falls from full
					// to zero; at 0.15 seconds it is half of sizeRate.
					this.transform.localScale = Vector3.one * (1f - wakeUpTimer / wakeUpTime) * sizeRate;
					wakeUpTimer += Time.deltaTime;
				} else {
					this.transform.localScale = Vector3.zero;
					wakeUpTimer = wakeUpTime;
					if (coll) {
						coll.enabled = false;
					}
					if (beamObj) {
						beamObj.Activate(false);
					}
					isWakeUp = false;
				}
			} else {
				// While attacking, the timer counts down from 0.3, so scale rises; at 0.15 left it
				// is 0.5 times sizeRate.
				if (wakeUpTimer > 0f) {
					this.transform.localScale = Vector3.one * (1f - wakeUpTimer / wakeUpTime) * sizeRate;
					wakeUpTimer -= Time.deltaTime;
				} else {
					if (coll) {
						coll.enabled = true;
					}
					this.transform.localScale = Vector3.one * sizeRate;
					wakeUpTimer = 0f;
					// Read by IsWakeUp, which is true only while the area is fully grown and the
					// collider is on.
					isWakeUp = true;
				}
			}
		}

		// ---------------------------------------------------
		private void OnTriggerEnter2D(Collider2D col) {
			if (col.attachedRigidbody == null) {
				return;
			}
			IHitAttackEnemy hitEnemyObj = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
			if (hitEnemyObj != null) {
				hitEnemyObj.HitEnemyAttack(col.attachedRigidbody.transform.position - this.transform.position, DEATH_KIND.THUNDER);
			}
		}

		private void OnTriggerStay2D(Collider2D col) {
			if (col.attachedRigidbody == null) {
				return;
			}
			IHitAttackEnemy hitEnemyObj = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
			if (hitEnemyObj != null) {
				hitEnemyObj.HitEnemyAttack(col.attachedRigidbody.transform.position - this.transform.position, DEATH_KIND.THUNDER);
			}
		}

		private void OnDestroy() {
		}
	}
}
