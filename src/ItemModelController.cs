/*
 * Animates a pickup item: appear, disappear and get are animator triggers, and ground and vibrate
 * are animator bools. A script-side spin about Y is also kept in _rotate. The appear trigger
 * starts the spin, while vibrating or a motion reset stops it. Child_Update advances the spin each
 * frame unless a StageManager exists and reports pause.
 */
using UnityEngine;

namespace LORNEREX
{
	public class ItemModelController : ModelController
	{
		/// <summary>
		/// Spin flag: it is set only by APPEAR and cleared by Child_ResetMotion or by vibrate
		/// turning on.
		/// </summary>
		bool _rotate = false;

		// 更新(固有).
		protected override void Child_Update()
		{
			// ポーズ中以外は処理を行う.
			if(!Singleton<StageManager>.IsExist() || !Singleton<StageManager>.Instance.IsPause())
			{
				if(this._rotate)
				{
					// 回転。
					this.transform.eulerAngles += new Vector3(0, 1, 0) * (float)130 * Time.deltaTime;
				}
			}
		}

		// モーションの状態をリセット(固有).
		protected override void Child_ResetMotion()
		{
			this._rotate = false;
		}

		// 移動状態を設定する (地上に立っているかどうか)
		protected override void Child_SetMotionState_Ground(bool b)
		{
			this._animator.SetBool(_hashIsGroundBool, b);
		}

		// 移動状態を設定する (ふるえ)
		protected override void Child_SetMotionState_Vibrate(bool b)
		{
			this._animator.SetBool(_hashIsVibrateBool, b);

			// Turning vibrate off does not restart the spin; only another APPEAR sets _rotate
			// again.
			if(b) this._rotate = false;
		}

		// モーションのトリガーを実行する
		protected override void Child_SetMotionTrigger(MOTION_TRIGGER e)
		{
			// 出現.
			if(e == MOTION_TRIGGER.APPEAR)
			{
				this.TriggerWithMotionWait(_hashAppearTrigger);
				// Starts the spin after the appear trigger, and it continues until vibrate or a
				// motion reset clears it.
				this._rotate = true;
			}

			// 消え.
			else if(e == MOTION_TRIGGER.DISAPPEAR) this.TriggerWithMotionWait(_hashDisappearTrigger);

			// 獲得.
			else if(e == MOTION_TRIGGER.GET) this.TriggerWithMotionWait(_hashGetTrigger);
		}

		// デバッグ処理.
		protected override void Child_UpdateDebug()
		{
			// 出現.
			if(InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.LEFT, InputManager.PadID.PAD_1))
			{
				this.SetMotionTrigger(MOTION_TRIGGER.APPEAR);
			}
			// 消え.
			if(InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1))
			{
				this.SetMotionTrigger(MOTION_TRIGGER.DISAPPEAR);
			}
			// 獲得.
			if(InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.UP, InputManager.PadID.PAD_1))
			{
				this.SetMotionTrigger(MOTION_TRIGGER.GET);
			}

			// ジャンプ.
			if(InputManager.Instance.IsNpadPressKey(InputManager.KeyID.DOWN, InputManager.PadID.PAD_1))
			{
				this.SetMotionState_Ground(true);
			}
			else
			{
				this.SetMotionState_Ground(false);
			}

			// ふるえ.
			if(InputManager.Instance.IsNpadPressKey(InputManager.KeyID.SHOT, InputManager.PadID.PAD_1))
			{
				this.SetMotionState_Vibrate(true);
			}
			else
			{
				this.SetMotionState_Vibrate(false);
			}
		}
	}
}
