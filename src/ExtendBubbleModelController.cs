/*
 * Controls a bubble model whose variant is chosen by switching on one child object per extend
 * kind. It sets a vibrate flag on the animator and fires hashed triggers for push, hop, break and
 * disappear. Child_UpdateDebug maps pad 1 and keyboard input to these calls for manual testing.
 */
using UnityEngine;

namespace LORNEREX
{
	public class ExtendBubbleModelController : ModelController
	{
		/// <summary>
		/// Child objects indexed by the integer value of EXTEND_KIND; the entry at that index is
		/// the variant shown.
		/// </summary>
		[SerializeField] GameObject[] _extend = null;

		// 種類をセット.
		protected override void Child_SetKind_Extend(EXTEND_KIND e)
		{
			// Enables only the entry whose index equals the kind. For example, kind value 2 with
			// four entries enables index 2 and disables 0, 1 and 3. A value outside the array
			// disables all of them.
			for(int i = 0; i < _extend.Length; ++i)
			{
				if(i == (int)e)
				{
					this._extend[i].SetActive(true);
				}
				else
				{
					this._extend[i].SetActive(false);
				}
			}
		}

		// 移動状態を設定する (ふるえ)
		protected override void Child_SetMotionState_Vibrate(bool b)
		{
			this._animator.SetBool(_hashIsVibrateBool, b);
		}

		// モーションのトリガーを実行する
		protected override void Child_SetMotionTrigger(MOTION_TRIGGER e)
		{
			// 押し出し(左).
			if(e == MOTION_TRIGGER.PUSHED_LEFT) this.TriggerWithMotionWait(_hashPushRTrigger);

			// 押し出し(右).
			else if(e == MOTION_TRIGGER.PUSHED_RIGHT) this.TriggerWithMotionWait(_hashPushLTrigger);

			// ジャンプ.
			else if(e == MOTION_TRIGGER.JUMPED) this.TriggerWithMotionWait(_hashHopTrigger);

			// 破裂.
			else if(e == MOTION_TRIGGER.BREAK) this.TriggerWithMotionWait(_hashBreakTrigger);

			// 消え.
			else if(e == MOTION_TRIGGER.DISAPPEAR) this.TriggerWithMotionWait(_hashDisappearTrigger);
		}

		// デバッグ処理.
		protected override void Child_UpdateDebug()
		{
			// 押し出し(左).
			if(InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.LEFT, InputManager.PadID.PAD_1))
			{
				this.SetMotionTrigger(MOTION_TRIGGER.PUSHED_LEFT);
			}
			// 押し出し(右).
			else if(InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1))
			{
				this.SetMotionTrigger(MOTION_TRIGGER.PUSHED_RIGHT);
			}

			// ジャンプ.
			if(InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.JUMP, InputManager.PadID.PAD_1))
			{
				this.SetMotionTrigger(MOTION_TRIGGER.JUMPED);
			}

			// 振るえ.
			if(InputManager.Instance.IsNpadPressKey(InputManager.KeyID.DOWN, InputManager.PadID.PAD_1))
			{
				this.SetMotionState_Vibrate(true);
			}
			else
			{
				this.SetMotionState_Vibrate(false);
			}

			// 破裂.
			if(Input.GetKeyDown(KeyCode.Z))
			{
				this.SetMotionTrigger(MOTION_TRIGGER.BREAK);
			}
			// 消え.
			if(Input.GetKeyDown(KeyCode.C))
			{
				this.SetMotionTrigger(MOTION_TRIGGER.DISAPPEAR);
			}
		}
	}
}
