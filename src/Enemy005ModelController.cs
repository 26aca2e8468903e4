/*
 * Overrides ModelController's Child_ hooks for one enemy model: the enemy kind picks a material
 * from a serialized array, each motion state value is written to an Animator parameter, and each
 * motion trigger is fired as a hashed animator trigger through TriggerWithMotionWait.
 * Child_UpdateDebug maps keyboard and pad 1 input onto the public SetMotionTrigger and
 * SetMotionState_ calls, so each animation can be played by hand.
 */
using UnityEngine;

namespace LORNEREX
{
	public class Enemy005ModelController : ModelController
	{
		/// <summary>
		/// Materials indexed by kind: slot 0 for any kind not listed below, slot 1 for BOUND_H,
		/// slot 2 for BOUND. Leaving it null keeps the model's current materials.
		/// </summary>
		[SerializeField] Material[] _materials = null;

		// 種類をセット.
		protected override void Child_SetKind_Enemy(ENEMY_KIND e)
		{
			// Defaults to slot 0, so every kind other than BOUND_H and BOUND uses the first
			// material.
			int idx = 0;

			if(e == ENEMY_KIND.BOUND_H) { idx = 1; }
			else if(e == ENEMY_KIND.BOUND) { idx = 2; }

			// Skips the swap when the slot is missing; for example, with a 2-element array and
			// BOUND (idx 2), 2 <= 2 returns and the model is left unchanged.
			if(_materials == null || _materials.Length <= idx) return;

			// Applies the chosen material through the ReplaceMaterials extension with the
			// "__base_" key; which renderers change is decided there.
			gameObject.ReplaceMaterials("__base_", _materials[idx]);
		}

		// 移動状態を設定する (ｘ方向具合)
		protected override void Child_SetMotionState_VelocityX(float f)
		{
			// Stores the negated value, so a velocity of 1 becomes -1 in the animator. Enemy006
			// passes f as is, and Enemy007 passes its absolute value.
			this._animator.SetFloat(_hashVelocityXFloat, -f);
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

		// 移動状態を設定する (空にいるかどうか)
		protected override void Child_SetMotionState_Flying(bool b)
		{
			this._animator.SetBool(_hashIsFlyingBool, b);
		}

		// モーションのトリガーを実行する
		protected override void Child_SetMotionTrigger(MOTION_TRIGGER e)
		{
			// 待機.
			if(e == MOTION_TRIGGER.IDLE) this.TriggerWithMotionWait(_hashIdleTrigger);

			// 発生.
			else if(e == MOTION_TRIGGER.APPEAR)
			{
				// Turns the model to face front before the appear animation starts.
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

			// 被弾(上から).
			else if(e == MOTION_TRIGGER.HIT_UP) this.TriggerWithMotionWait(_hashHitUTrigger);

			// 被弾(下から).
			else if(e == MOTION_TRIGGER.HIT_DOWN) this.TriggerWithMotionWait(_hashHitDTrigger);

			// 被弾(左から).
			else if(e == MOTION_TRIGGER.HIT_LEFT) this.TriggerWithMotionWait(_hashHitRTrigger);

			// 被弾(右から).
			else if(e == MOTION_TRIGGER.HIT_RIGHT) this.TriggerWithMotionWait(_hashHitLTrigger);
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

			// Both velocities are reset to 0 every debug frame, so releasing the pad returns them
			// to 0. If UP and DOWN are both held, DOWN is checked later and wins with -1.
			this.SetMotionState_VelocityX(0);
			this.SetMotionState_VelocityY(0);

			// 左右移動.
			if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.UP, InputManager.PadID.PAD_1))
			{
				this.SetMotionState_VelocityY(1);
			}
			if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.DOWN, InputManager.PadID.PAD_1))
			{
				this.SetMotionState_VelocityY(-1);
			}
			if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.LEFT, InputManager.PadID.PAD_1))
			{
				this.SetMotionState_VelocityX(-1);
			}
			if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1))
			{
				this.SetMotionState_VelocityX(1);
			}

			// 泡包み.
			if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.SHOT, InputManager.PadID.PAD_1))
			{
				// SHOT wraps on the press frame and escapes on the release frame, so the wrapped
				// pose lasts as long as the button is held.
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

			// 被弾(上から).
			if (Input.GetKeyDown(KeyCode.A))
			{
				// Keys A, S, D and F fire the hit reactions for up, down, left and right.
				this.SetMotionTrigger(MOTION_TRIGGER.HIT_UP);
			}
			// 被弾(下から).
			if (Input.GetKeyDown(KeyCode.S))
			{
				this.SetMotionTrigger(MOTION_TRIGGER.HIT_DOWN);
			}
			// 被弾(左から).
			if (Input.GetKeyDown(KeyCode.D))
			{
				this.SetMotionTrigger(MOTION_TRIGGER.HIT_LEFT);
			}
			// 被弾(右から).
			if (Input.GetKeyDown(KeyCode.F))
			{
				this.SetMotionTrigger(MOTION_TRIGGER.HIT_RIGHT);
			}
		}
	}
}
