/*
 * Overrides ModelController's Child_ hooks for an enemy model with kind-based materials, movement
 * and flying states, turns, and three attacks. Several triggers first set the face direction and
 * then fire a hashed animator trigger through TriggerWithMotionWait. Child_UpdateDebug turns
 * keyboard and pad 1 input into face, velocity, ground and flying states and into every trigger,
 * so each animation can be checked by hand.
 */
using UnityEngine;

namespace LORNEREX
{
	public class Enemy007ModelController : ModelController
	{
		/// <summary>
		/// Materials indexed by kind: slot 0 by default, slot 1 for DRUNK_W, slot 2 for DRUNK_B. A
		/// null or short array leaves the model's materials unchanged.
		/// </summary>
		[SerializeField] Material[] _materials = null;

		// 種類をセット.
		protected override void Child_SetKind_Enemy(ENEMY_KIND e)
		{
			int idx = 0;

			if(e == ENEMY_KIND.DRUNK_W) { idx = 1; }
			else if(e == ENEMY_KIND.DRUNK_B) { idx = 2; }

			// Returns when the slot does not exist; for example, a 1-element array with DRUNK_W
			// (idx 1) skips the swap.
			if(_materials == null || _materials.Length <= idx) return;

			gameObject.ReplaceMaterials("__base_", _materials[idx]);
		}

		// 移動状態を設定する (ｘ方向具合)
		protected override void Child_SetMotionState_VelocityX(float f)
		{
			// Only speed reaches the animator: -1 and 1 both store 1, so left or right facing must
			// be set separately through SetMotionState_Face, as the debug input does.
			this._animator.SetFloat(_hashVelocityXFloat, Mathf.Abs(f));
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
				this.SetMotionState_Face(FACE.FRONT, true);
				this.TriggerWithMotionWait(_hashAppearTrigger);
			}

			// 泡包み.
			else if(e == MOTION_TRIGGER.WRAPPED)
			{
				// Wrap, attack 1 and attack 3 face front with false as the second argument, while
				// appear and shock pass true.
				this.SetMotionState_Face(FACE.FRONT, false);
				this.TriggerWithMotionWait(_hashWrappedTrigger);
			}

			// 泡脱出.
			else if(e == MOTION_TRIGGER.ESCAPE) this.TriggerWithMotionWait(_hashEscapeTrigger);

			// 怒り.
			else if(e == MOTION_TRIGGER.ANGRY) this.TriggerWithMotionWait(_hashAngryTrigger);

			// 吹き飛び開始.
			else if(e == MOTION_TRIGGER.BLOW_START) this.TriggerWithMotionWait(_hashBlowStartTrigger);

			// 吹き飛びはね返り.
			else if(e == MOTION_TRIGGER.BLOW_BOUND) this.TriggerWithMotionWait(_hashBlowBoundTrigger);

			// 衝撃.
			else if(e == MOTION_TRIGGER.SHOCK)
			{
				this.SetMotionState_Face(FACE.FRONT, true);
				this.TriggerWithMotionWait(_hashShockTrigger);
			}

			// 死亡.
			else if(e == MOTION_TRIGGER.DEATH) this.TriggerWithMotionWait(_hashDeathTrigger);

			// 回転(左).
			else if(e == MOTION_TRIGGER.TURN_L) this.TriggerWithMotionWait(_hashTurnRTrigger);

			// 回転(右).
			else if(e == MOTION_TRIGGER.TURN_R) this.TriggerWithMotionWait(_hashTurnLTrigger);

			// 攻撃1.
			else if(e == MOTION_TRIGGER.ATTACK1)
			{
				this.SetMotionState_Face(FACE.FRONT, false);
				this.TriggerWithMotionWait(_hashAttack1Trigger);
			}

			// 攻撃2の溜め.
			else if(e == MOTION_TRIGGER.PRE_ATTACK2) this.TriggerWithMotionWait(_hashPreAttack2Trigger);

			// 攻撃2.
			else if(e == MOTION_TRIGGER.ATTACK2) this.TriggerWithMotionWait(_hashAttack2Trigger);

			// 攻撃3.
			else if(e == MOTION_TRIGGER.ATTACK3)
			{
				this.SetMotionState_Face(FACE.FRONT, false);
				this.TriggerWithMotionWait(_hashAttack3Trigger);
			}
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

			// 左右走る.
			if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.LEFT, InputManager.PadID.PAD_1) &&
				InputManager.Instance.IsNpadPressKey(InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1))
			{
				this.SetMotionState_Face(FACE.FRONT, false);
				this.SetMotionState_VelocityX(0);
			}
			else if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.LEFT, InputManager.PadID.PAD_1))
			{
				this.SetMotionState_Face(FACE.LEFT, false);
				this.SetMotionState_VelocityX(-1);
			}
			else if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1))
			{
				this.SetMotionState_Face(FACE.RIGHT, false);
				this.SetMotionState_VelocityX(1);
			}
			else
			{
				this.SetMotionState_VelocityX(0);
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

			// 飛行.
			if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.SKILL, InputManager.PadID.PAD_1))
			{
				this.SetMotionState_Flying(false);
			}
			else
			{
				this.SetMotionState_Flying(true);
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

			// 左へ回転.
			if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.L1, InputManager.PadID.PAD_1))
			{
				this.SetMotionState_Face(FACE.LEFT, false);
				this.SetMotionTrigger(MOTION_TRIGGER.TURN_L);
			}
			// 右へ回転.
			else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.R1, InputManager.PadID.PAD_1))
			{
				this.SetMotionState_Face(FACE.RIGHT, false);
				this.SetMotionTrigger(MOTION_TRIGGER.TURN_R);
			}

			// 攻撃2溜め.
			if (Input.GetKeyDown(KeyCode.A))
			{
				this.SetMotionTrigger(MOTION_TRIGGER.PRE_ATTACK2);
			}

			// 攻撃2.
			if (Input.GetKeyDown(KeyCode.S))
			{
				this.SetMotionTrigger(MOTION_TRIGGER.ATTACK2);
			}

			// 攻撃1.
			if (Input.GetKeyDown(KeyCode.D))
			{
				this.SetMotionTrigger(MOTION_TRIGGER.ATTACK1);
			}

			// 攻撃3.
			if (Input.GetKeyDown(KeyCode.F))
			{
				this.SetMotionTrigger(MOTION_TRIGGER.ATTACK3);
			}
		}
	}
}
