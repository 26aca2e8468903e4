/*
 * Maps one boss model's motion requests and animation events onto its Animator and a few scene
 * effects. Animation events arrive in Child_Listener and start the boss name UI or a camera blur.
 * The Child_ overrides turn motion states and triggers into animator parameters and triggers. A
 * 0–1 ramp rises while the first attack is being wound up and falls back after it;
 * Child_ResetMotion clears it. The debug update feeds keyboard and pad input into the same public
 * SetMotionState_ and SetMotionTrigger calls.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LORNEREX
{
	public class Boss006ModelController : ModelController
	{
		List<Material> _stateMaterials;
		bool _isFlush;
		/// <summary>
		/// Ramp held in 0..1. It rises at 0.5 per second while _isFlush is set, so it takes 2 s to
		/// reach 1, and falls at 5 per second, so it takes 0.2 s to drop from 1 to 0.
		/// </summary>
		float _flush;

		protected override void Child_Listener(AnimationEvent.ActionInfo info)
		{
			switch (info._actionType)
			{
				// The boss kind shown is fixed to BOSS_006 here, not taken from a field.
				case AnimationEvent.ACTION_TYPE.UI1: {
					if (StageUIManager.Instance) {
						StageUIManager.Instance.BossNameStart(BOSS_KIND.BOSS_006);
					}
				} break;
				// UI2, and any event type not listed, is deliberately a no-op.
				case AnimationEvent.ACTION_TYPE.UI2: {
				} break;
				case AnimationEvent.ACTION_TYPE.RADIALBLUR_DRUNK: {
					// Both singletons are checked, so the event does nothing when there is no
					// world or camera.
					if (WorldManager.Instance && WorldManager.Instance.GameCamera()) {
						WorldManager.Instance.GameCamera().RadialBlurDrunk();
					}
				} break;
			}
		}

		protected override void Child_Awake()
		{
		}

		protected override void Child_Update()
		{
			if (_isFlush) {
				// Example at 60 fps: deltaTime ≈ 0.0167 adds about 0.0083 per frame, and Min
				// clamps the result at 1.
				_flush = Mathf.Min(_flush + Time.deltaTime * 0.5f, 1.0f);
			}
			else {
				_flush = Mathf.Max(_flush - Time.deltaTime * 5.0f, 0.0f);
			}
		}

		protected override void Child_ResetMotion()
		{
			_isFlush = false;
			_flush   = 0.0f;
		}

		protected override void Child_SetMotionState_Any(int i)
		{
			// The int argument is written to the damage integer parameter.
			_animator.SetInteger(_hashDamageInt, i);
		}

		protected override void Child_SetMotionState_VelocityX(float f)
		{
			// Only the magnitude reaches the animator, so -1 and 1 give the same value; the debug
			// input sets left or right through facing instead.
			_animator.SetFloat(_hashVelocityXFloat, Mathf.Abs(f));
		}

		protected override void Child_SetMotionState_VelocityY(float f)
		{
			_animator.SetFloat(_hashVelocityYFloat, f);
		}

		protected override void Child_SetMotionState_Ground(bool b)
		{
			_animator.SetBool(_hashIsGroundBool, b);
		}

		protected override void Child_SetMotionState_Flying(bool b)
		{
			_animator.SetBool(_hashIsFlyingBool, b);
		}

		protected override void Child_SetMotionTrigger(MOTION_TRIGGER e)
		{
			switch (e)
			{
				case MOTION_TRIGGER.IDLE: {
					TriggerWithMotionWait(_hashIdleTrigger);
				} break;
				case MOTION_TRIGGER.APPEAR: {
					SetMotionState_Face(FACE.RIGHT, true);
					TriggerWithMotionWait(_hashAppearTrigger);
				} break;
				case MOTION_TRIGGER.DEATH: {
					// The clip is picked from the facing before it changes: a left-facing boss is
					// turned right and plays the left-death trigger, and any other facing plays
					// the right-death trigger.
					if (GetFace() == FACE.LEFT) {
						SetMotionState_Face(FACE.RIGHT, true);
						TriggerWithMotionWait(_hashDeathLTrigger);
					}
					else {
						TriggerWithMotionWait(_hashDeathRTrigger);
					}
				} break;
				case MOTION_TRIGGER.TURN_L: {
					TriggerWithMotionWait(_hashTurnLTrigger);
				} break;
				case MOTION_TRIGGER.TURN_R: {
					TriggerWithMotionWait(_hashTurnRTrigger);
				} break;
				case MOTION_TRIGGER.PRE_ATTACK1: {
					// PRE_ATTACK1 starts the ramp and POST_ATTACK1 stops it; ATTACK1 fires no
					// animator trigger.
					_isFlush = true;
					TriggerWithMotionWait(_hashPreAttack1Trigger);
				} break;
				case MOTION_TRIGGER.ATTACK1: {
				} break;
				case MOTION_TRIGGER.POST_ATTACK1: {
					_isFlush = false;
					TriggerWithMotionWait(_hashPostAttack1Trigger);
				} break;
			}
		}

		protected override void Child_UpdateDebug()
		{
			if (Input.GetKeyDown(KeyCode.Z)) {
				SetMotionTrigger(MOTION_TRIGGER.IDLE);
			}
			if (Input.GetKeyDown(KeyCode.X)) {
				SetMotionTrigger(MOTION_TRIGGER.APPEAR);
			}

			// Directions are checked in the order up, down, left, right, and only the first
			// pressed one applies; with none pressed, both velocities go to zero.
			if (InputManager.Instance.IsNpadPressKey(
				InputManager.KeyID.UP, InputManager.PadID.PAD_1, false)) {
				SetMotionState_VelocityX(0.0f);
				SetMotionState_VelocityY(1.0f);
			}
			else if (InputManager.Instance.IsNpadPressKey(
				InputManager.KeyID.DOWN, InputManager.PadID.PAD_1, false)) {
				SetMotionState_VelocityX(0.0f);
				SetMotionState_VelocityY(-1.0f);
			}
			else if (InputManager.Instance.IsNpadPressKey(
				InputManager.KeyID.LEFT, InputManager.PadID.PAD_1, false)) {
				SetMotionState_Face(FACE.LEFT, true);
				SetMotionState_VelocityY(0.0f);
				SetMotionState_VelocityX(-1.0f);
			}
			else if (InputManager.Instance.IsNpadPressKey(
				InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1, false)) {
				SetMotionState_Face(FACE.RIGHT, true);
				SetMotionState_VelocityY(0.0f);
				SetMotionState_VelocityX(1.0f);
			}
			else {
				SetMotionState_VelocityX(0.0f);
				SetMotionState_VelocityY(0.0f);
			}

			if (Input.GetKeyDown(KeyCode.C)) {
				SetMotionTrigger(MOTION_TRIGGER.DEATH);
			}
			// L1 wins over R1 when both fire in the same frame.
			if (InputManager.Instance.IsNpadTriggerKey(
				InputManager.KeyID.L1, InputManager.PadID.PAD_1, false)) {
				SetMotionTrigger(MOTION_TRIGGER.TURN_L);
			}
			else if (InputManager.Instance.IsNpadTriggerKey(
				InputManager.KeyID.R1, InputManager.PadID.PAD_1, false)) {
				SetMotionTrigger(MOTION_TRIGGER.TURN_R);
			}

			if (Input.GetKeyDown(KeyCode.V)) {
				SetMotionTrigger(MOTION_TRIGGER.PRE_ATTACK1);
			}
			if (Input.GetKeyDown(KeyCode.B)) {
				SetMotionTrigger(MOTION_TRIGGER.ATTACK1);
			}
			if (Input.GetKeyDown(KeyCode.N)) {
				SetMotionTrigger(MOTION_TRIGGER.POST_ATTACK1);
			}
		}
	}
}
