/*
 * A bubble that counts its remaining life down in whole seconds on a text label and breaks itself
 * when that life runs out or when something on layer 16 or 18 touches it. Breaking enables the
 * inherited attack object through BreakAttack. While that object is active, each collider whose
 * rigidbody carries IHitAttackPlayer that enters this trigger is hit by it.
 */
using System;
using UnityEngine;
using TMPro;

namespace LORNEREX {
	public class BombBubble : BubbleBase {
		[SerializeField]
		private TextMeshPro cntTxt = null;

		private int dispTime = 10;

		public override void Init(Vector3 pos,bool isSpowner, bool isWrapped = false, float _lifeTime = 10.0f, EXTEND_KIND _exKind = EXTEND_KIND.E_0) {
			if (attackObj) {
				attackObj.SetActive(false);
			}
			base.Init(pos, isSpowner, isWrapped, _lifeTime, _exKind);
			// Computed after base.Init so it reads the lifetime values that call leaves; with
			// lifeTime 10 and lifeTimer 0 the count is 10 and the label sits at z 1.0.
			dispTime = Mathf.CeilToInt(this.lifeTime - lifeTimer);
			SetCntTxtPosZ(dispTime * 0.1f);
		}

		protected override void ActProc() {
			base.ActProc();
			if (cntTxt) {
				// Rounds up, so 2.7 seconds left shows 3; past the end the value goes negative and
				// is clamped to 0.
				int txt = Mathf.CeilToInt(this.lifeTime - lifeTimer);
				if (txt < 0) {
					txt = 0;
				}
				// The sound and the z shift happen only on the frame the shown count drops, not
				// every frame.
				if (dispTime > txt) {
					AudioManager.Instance.PlaySE("SE159");
					SetCntTxtPosZ(txt * 0.1f);
				}
				cntTxt.SetCharNonAlloc(txt);
				dispTime = txt;
			}
		}

		protected void SetCntTxtPosZ(float z) {
			if (cntTxt) {
				Vector3 pos = new Vector3(cntTxt.transform.localPosition.x, cntTxt.transform.localPosition.y, z);
				cntTxt.transform.localPosition = pos;
			}
		}

		protected override void LifeEnd() {
			BreakBubble(Vector2.up, true, false);
		}

		protected override void BreakAttack(bool isLeft) {
			if (attackObj) {
				// The effect plays only when the attack object goes from inactive to active, so
				// repeated breaks do not replay it.
				if (attackObj.IsActive() == false) {
					EffectManager.Instance.Play(EffectManager.EFFECT_ID._039_SKILL_BOMB,
						EffectManager.PLAY_ID.PLAY_ID_1, this.transform.position, Vector3.zero, Vector3.one, false);
				}
				attackObj.SetActive(true);
			}
		}

		private void OnTriggerEnter2D(Collider2D col) {
			if (col.gameObject.layer == 16 ||
				col.gameObject.layer == 18) {
				IBreakBubble breakObj = col.attachedRigidbody.gameObject.GetComponent<IBreakBubble>();
				if (breakObj != null) {
					// The bubble breaks toward the side opposite to the one the other object
					// reports.
					isBreakLeft = !breakObj.IsBreakBubbleLeft();
				}

				Vector3 vec = col.gameObject.transform.position - this.transform.position;
				// Range(0, 100) gives 0 to 99, so -1 comes from 51 to 99 (49 values) and 1 from 0
				// to 50 (51 values).
				float dir = UnityEngine.Random.Range(0, 100) > 50 ? -1 : 1;
				// A near-horizontal or near-vertical hit is turned into a 45 degree diagonal; for
				// example, (3, 0) becomes (3, 3) or (3, -3).
				if (Mathf.Abs(vec.y) < 0.01f) {
					vec = new Vector3(vec.x, dir * Mathf.Abs(vec.x), 0f);
				} else if (Mathf.Abs(vec.x) < 0.01f) {
					vec = new Vector3(dir * Mathf.Abs(vec.y), Mathf.Abs(vec.y), 0f);
				}
				this.BreakBubble(vec, true, false);
			}

			if (attackObj && attackObj.IsActive() && col.attachedRigidbody) {
				IHitAttackPlayer hitPlayerObj = col.attachedRigidbody.gameObject.GetComponent<IHitAttackPlayer>();
				if (hitPlayerObj != null) {
					hitPlayerObj.HitBubbleAttack(attackObj, col.attachedRigidbody.transform.position - this.transform.position,
						 new Vector3(col.transform.position.x, this.transform.position.y));
				}
			}
		}
	}
}
