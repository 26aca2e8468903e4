using UnityEngine;

namespace LORNEREX {
	/// <summary>
	/// Points this transform at targetTrans every frame while active and stretches its z scale to
	/// the distance times 0.1 times length. Since AttackStart resets length to 0, the beam has zero
	/// depth until SetLength is called. For example, distance 20 and length 0.5 give z scale 1.0.
	/// targetTrans must be set while active.
	/// </summary>
	public class BossSerchBeam : MonoBehaviour {
		[SerializeField]
		private Transform targetTrans = null;

		private EffectObject beamObj = null;

		private bool isActive = false;
		private const float rate = 0.1f;
		private float length = 0f;


		// ------------------------------------------------

		public void SetObj(EffectObject obj) {
			beamObj = obj;
			Init();
		}

		public void Awake() {
			Init();
		}

		private void Init() {
			if (beamObj) {
				beamObj.Activate(false);
			}
			isActive = false;
		}

		public void AttackStart() {
			if (beamObj) {
				beamObj.Play(EffectManager.PLAY_ID.PLAY_ID_1, true);
			}
			isActive = true;
			length = 0f;
			// Applied at once so the beam is aimed and sized on the frame it starts.
			UpdateRot();
			UpdateScaleZ();
		}

		public void AttackEnd() {
			if (beamObj) {
				beamObj.Activate(false);
			}
			isActive = false;
		}

		// -------------------------------------------------
		private void Update() {
			if (!isActive) {
				return;
			}
			UpdateRot();
			UpdateScaleZ();
		}

		private void UpdateRot() {
			this.transform.LookAt(targetTrans.position);
		}

		private void UpdateScaleZ() {
			float dist = Mathf.Abs((this.transform.position - targetTrans.position).magnitude);
			this.transform.localScale = new Vector3(1f, 1f, dist * rate * length);
		}

		public void SetLength(float len) {
			length = len;
		}

	}
}
