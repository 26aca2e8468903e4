/*
 * Swaps a model's materials between two sets according to a hard flag. When flagged as a board, it
 * also fires a per-area or boss animator trigger for the stage. It forwards appear and disappear
 * motions to the animator, and instances flagged _challenge ignore both kind changes.
 */
using UnityEngine;
using DG.Tweening;

namespace LORNEREX
{
	public class BlockModelController : ModelController
	{
		[SerializeField]
		private bool _board;

		[SerializeField]
		private bool _challenge;

    	protected override void Child_SetKind_Hard(bool b)
		{
			if (_challenge) { return; }

			if (ModelManager.Instance != null)
			{
				var m = ModelManager.Instance.GetBlockMaterials();
                // True picks the odd slots 1, 3, 5 and 7, and false picks the even slots 0, 2, 4
                // and 6, one slot per named material.
                int lo = (b ? 1 : 0);
                int dah = (b ? 3 : 2);
                int msg = (b ? 5 : 4);
                int msg2 = (b ? 7 : 6);

				// The array must reach the largest slot chosen, so it needs at least eight
				// materials for true and seven for false; otherwise no material is replaced.
				if (m == null || m.Length <= lo || m.Length <= dah || m.Length <= msg || m.Length <= msg2)
                    return;

				gameObject.ReplaceMaterials("block_1__", m[lo]);
                gameObject.ReplaceMaterials("damage_1__", m[dah]);
                gameObject.ReplaceMaterials("signboard_1__", m[msg]);
                gameObject.ReplaceMaterials("signboard_2__", m[msg2]);
			}
		}

        protected override void Child_SetKind_Stage(StageData stageData, int stageNo)
        {
			if (_challenge) { return; }

			if (!_board) { return; }

			if (stageData.GetBossKind() != BOSS_KIND.NONE)
			{
				_animator.SetTrigger("areaBossTrigger");
			}
			else
			{
				// Stage numbers are zero-based here: stageNo 0 gives area01Trigger, stageNo 12
				// still gives area09Trigger, and negative values give area01Trigger.
				int areaNo = Mathf.Clamp(stageNo + 1, 1, 9);
				_animator.SetTrigger("area" + string.Format("{0:00}", areaNo) + "Trigger");
			}
		}

		protected override void Child_SetMotionTrigger(MOTION_TRIGGER e){

			// Only appear and disappear are handled; other triggers, or a missing animator, do
			// nothing.
			switch (e)
			{
				case MOTION_TRIGGER.APPEAR:
					if (_animator)
					{
						TriggerWithMotionWait(_hashAppearTrigger);
					}
					break;
				case MOTION_TRIGGER.DISAPPEAR:
					if (_animator)
					{
						TriggerWithMotionWait(_hashDisappearTrigger);
					}
					break;
			}
		}
		protected override void Child_UpdateDebug()
		{
			if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.LEFT, InputManager.PadID.PAD_1))
			{
				SetMotionTrigger(MOTION_TRIGGER.APPEAR);
			}
			if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1))
			{
				SetMotionTrigger(MOTION_TRIGGER.DISAPPEAR);
			}
		}
	}
}
