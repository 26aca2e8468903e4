using UnityEngine;

namespace LORNEREX {
    /// <summary>
    /// A hit object that pops in from zero to full scale at 20 units per second. It counts kills
    /// through AddDeathCnt and exposes the death kind set in the inspector.
    /// </summary>
    public class BubbleAttackObj : MonoBehaviour {
		[SerializeField]
		private DEATH_KIND deathKind = DEATH_KIND.NUM;

		private float scale = 0f;

		private int deathCnt = 0;

		public DEATH_KIND GetDeathKind() {
			return deathKind;
		}

		public void AddDeathCnt() {
			deathCnt++;
		}

		public int GetDeathCnt() {
			return deathCnt;
		}

		public bool IsActive() {
			return this.gameObject.activeSelf;
		}

		public void SetActive(bool tf) {
			// The count and scale reset only when switching from inactive to active, and scale is
			// applied before activation so it appears at zero.
			if (tf && IsActive() != tf) {
				deathCnt = 0;
				scale = 0f;
			}
			this.transform.localScale = Vector3.one * scale;
			this.gameObject.SetActive(tf);
		}

		private void Update() {
			if (scale < 1f) {
				// At a 0.016 second frame this adds 0.32, reaching full size on the fourth frame.
				scale += 20f* Time.deltaTime;
				if (scale >= 1f) {
					scale = 1f;
				}
				this.transform.localScale = Vector3.one * scale;
			}
		}

	}
}
