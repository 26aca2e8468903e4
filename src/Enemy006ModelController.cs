/*
 * Overrides ModelController's Child_ hooks for an enemy model that only has X and Y velocity and
 * ground state. It fires hashed animator triggers for idle, appear, bubble wrap and escape, anger,
 * blow-away, shock and death. Child_UpdateDebug drives those states and triggers from keyboard and
 * pad 1 input for manual testing.
 */
using UnityEngine;

namespace LORNEREX
{
	public class Enemy006ModelController : ModelController
	{
		// 移動状態を設定する (ｘ方向具合)
		protected override void Child_SetMotionState_VelocityX(float f)
		{
			// Passes X velocity unchanged, unlike the negated or absolute value used by the other
			// enemy controllers.
			this._animator.SetFloat(_hashVelocityXFloat, f);
		}
		// 移動状態を設定する (ｙ方向具合)
		protected override void Child_SetMotionState_VelocityY(float f)
		{
			this._animator.SetFloat(_hashVelocityYFloat, f);
		}

		// 移動状態を設定する (地上に立っているかどうか)
		protected override void Child_SetMotionState_Ground(bool b)
		{
			this._animator.SetBool(_hashIsGroundBool, b);
		}

		// モーションのトリガーを実行する
		protected override void Child_SetMotionTrigger(MOTION_TRIGGER e)
		{
			// 待機.
			if(e == MOTION_TRIGGER.IDLE) this.TriggerWithMotionWait(_hashIdleTrigger);

			// 発生.
			else if(e == MOTION_TRIGGER.APPEAR)
			{
				// Faces the model front before the appear animation starts.
				this.SetMotionState_Face(FACE.FRONT, true);
				this.TriggerWithMotionWait(_hashAppearTrigger);
			}

			// 泡包み.
			else if(e == MOTION_TRIGGER.WRAPPED) this.TriggerWithMotionWait(_hashWrappedTrigger);

			// 泡脱出.
			else if(e == MOTION_TRIGGER.ESCAPE) this.TriggerWithMotionWait(_hashEscapeTrigger);

			// 怒り.
			else if(e == MOTION_TRIGGER.ANGRY) this.TriggerWithMotionWait(_hashAngryTrigger);

			// 吹き飛び開始.
			else if(e == MOTION_TRIGGER.BLOW_START) this.TriggerWithMotionWait(_hashBlowStartTrigger);

			// 吹き飛びはね返り.
			else if(e == MOTION_TRIGGER.BLOW_BOUND) this.TriggerWithMotionWait(_hashBlowBoundTrigger);

			// 衝撃.
			else if(e == MOTION_TRIGGER.SHOCK) this.TriggerWithMotionWait(_hashShockTrigger);

			// 死亡.
			else if(e == MOTION_TRIGGER.DEATH) this.TriggerWithMotionWait(_hashDeathTrigger);
		}

		// デバッグ処理.
		protected override void Child_UpdateDebug()
		{
			// 待機.
			if (Input.GetKeyDown(KeyCode.Z))
			{
				this.SetMotionTrigger(MOTION_TRIGGER.IDLE);
			}

			// 発生.
			if (Input.GetKeyDown(KeyCode.X))
			{
				this.SetMotionTrigger(MOTION_TRIGGER.APPEAR);
			}


			// ジャンプ.
			if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.JUMP, InputManager.PadID.PAD_1))
			{
				this.SetMotionState_Ground(false);
			}
			else
			{
				this.SetMotionState_Ground(true);
			}

			// 泡包み.
			if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.SHOT, InputManager.PadID.PAD_1))
			{
				this.SetMotionTrigger(MOTION_TRIGGER.WRAPPED);
			}
			// 泡脱出.
			if (InputManager.Instance.IsNpadReleaseKey(InputManager.KeyID.SHOT, InputManager.PadID.PAD_1))
			{
				this.SetMotionTrigger(MOTION_TRIGGER.ESCAPE);
			}

			// 怒り.
			if (Input.GetKeyDown(KeyCode.C))
			{
				this.SetMotionTrigger(MOTION_TRIGGER.ANGRY);
			}

			// 吹き飛び開始.
			if (Input.GetKeyDown(KeyCode.V))
			{
				this.SetMotionTrigger(MOTION_TRIGGER.BLOW_START);
			}

			// 吹き飛びはね返り.
			if (Input.GetKeyDown(KeyCode.B))
			{
				this.SetMotionTrigger(MOTION_TRIGGER.BLOW_BOUND);
			}

			// 衝撃.
			if (Input.GetKeyDown(KeyCode.N))
			{
				this.SetMotionTrigger(MOTION_TRIGGER.SHOCK);
			}

			// 死亡.
			if (Input.GetKeyDown(KeyCode.M))
			{
				this.SetMotionTrigger(MOTION_TRIGGER.DEATH);
			}
		}
	}
}
