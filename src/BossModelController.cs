/*
 * Shared controller for several boss kinds, chosen by the serialized _kind, which decides which
 * branches of the trigger and animation-event handling run. Those branches rent child models from
 * ModelManager (a BOSS_005 model on APPEAR, bullets on pre-attack events), start and stop sounds,
 * and drive camera effects. Three decaying values, flash, burn and collision, are set by hits and
 * events, and each update turns them into material intensities and a squash of the model's scale.
 * CleanUp returns every rented child and stops the stored sound. It runs on disable, on reset and
 * on several interrupting triggers, so rented objects do not outlive the motion that rented them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace LORNEREX
{
	public class BossModelController : ModelController
	{
		/// <summary>
		/// Selects the per-kind branches below and is the kind passed to the boss name UI.
		/// </summary>
		[SerializeField] BOSS_KIND _kind = BOSS_KIND.BOSS_001;
		/// <summary>
		/// Parent for the aura and level-up explosion effects; when unset, neither effect is
		/// played.
		/// </summary>
		[SerializeField] GameObject _effectBodyAttach;
		EffectObject _effectBody;
		/// <summary>
		/// Filled in Awake with only those materials that have both the tint and the burnt
		/// intensity properties; Update writes to these.
		/// </summary>
		List<Material> _stateMaterials;
		/// <summary>
		/// Eight slots filled by name in Awake; any slot can be null, and every use checks for
		/// that.
		/// </summary>
		GameObject[] _bubbles;
		ModelController.AURA _aura;
		/// <summary>
		/// Last HP ratio received. It starts at 1, so the first lower ratio counts as a hit.
		/// </summary>
		float _hp = 1.0f;
		/// <summary>
		/// Decaying drivers: _flush falls at 4/s (0.25 s from 1), _burn at 0.15/s and _collision at
		/// 3/s, each clamped at 0.
		/// </summary>
		float _flush;
		float _burn;
		float _collision;
		/// <summary>
		/// Rented models. Each is held until CleanUp returns it; _bbom is also returned on ATTACK2,
		/// and _bullet can be handed off through Child_TakeBullet.
		/// </summary>
		ModelController _drunk;
		ModelController _bullet;
		ModelController _bbom;
		/// <summary>
		/// Handle of the last sound started by PRE_ATTACK2 or ATTACK2, kept so it can be stopped
		/// later.
		/// </summary>
		CriAtomExPlayback _playback;

		void CleanUp()
		{
			if (_drunk) {
				_drunk.Return();
				_drunk = null;
			}
			if (_bullet) {
				_bullet.Return();
				_bullet = null;
			}
			if (_bbom) {
				_bbom.Return();
				_bbom = null;
			}
			// Only these two kinds start sounds (BOSS_002 on ATTACK2, BOSS_003 on PRE_ATTACK2), so
			// only they stop the stored handle.
			if (_kind == BOSS_KIND.BOSS_002 || _kind == BOSS_KIND.BOSS_003) {
				if (AudioManager.Instance) {
					AudioManager.Instance.StopSE(_playback);
				}
			}
		}

		protected override void Child_Listener(AnimationEvent.ActionInfo info)
		{
			switch (info._actionType)
			{
				case AnimationEvent.ACTION_TYPE.UI1: {
					if (StageUIManager.Instance) {
						StageUIManager.Instance.BossNameStart(_kind);
					}
				} break;
				case AnimationEvent.ACTION_TYPE.UI2: {
				} break;
				case AnimationEvent.ACTION_TYPE.RADIALBLUR_DRUNK: {
					if (WorldManager.Instance && WorldManager.Instance.GameCamera()) {
						WorldManager.Instance.GameCamera().RadialBlurDrunk();
					}
				} break;
				case AnimationEvent.ACTION_TYPE.PRE_ATTACK1: {
					if (_kind == BOSS_KIND.BOSS_004) {
						if (ModelManager.Instance && info._transform) {
							// Rents only when nothing is held, so repeated events reuse the same
							// bullet.
							if (!_bullet) {
								_bullet = ModelManager.Instance.RentBullet(BULLET_KIND.ENEMY_CLAY);
							}
							// The local transform is reset before parenting, and SetParent with
							// worldPositionStays false keeps these local values, so the bullet
							// ends up exactly at the event transform's origin.
							_bullet.transform.localPosition = new Vector3(0, 0, 0);
							_bullet.transform.localEulerAngles = Vector3.zero;
							_bullet.transform.localScale = Vector3.one;
							_bullet.transform.SetParent(info._transform, false);
							_bullet.SetMotionTrigger(MOTION_TRIGGER.APPEAR);
						}
					}
				} break;
				// The bomb uses its own field, separate from _bullet, so a BOSS_003 bomb and
				// bullet can exist at the same time.
				case AnimationEvent.ACTION_TYPE.PRE_ATTACK2: {
					if (_kind == BOSS_KIND.BOSS_003) {
						if (ModelManager.Instance && info._transform) {
							if (!_bbom) {
								_bbom = ModelManager.Instance.RentBullet(BULLET_KIND.ENEMY_BBOM);
							}
							_bbom.transform.localPosition = new Vector3(0, 0, 0);
							_bbom.transform.localEulerAngles = Vector3.zero;
							_bbom.transform.localScale = Vector3.one;
							_bbom.transform.SetParent(info._transform, false);
							_bbom.SetMotionTrigger(MOTION_TRIGGER.APPEAR);
						}
					}
				} break;
				case AnimationEvent.ACTION_TYPE.ATTACK2: {
					if (_kind == BOSS_KIND.BOSS_003) {
						if (_bbom) {
							_bbom.Return();
							_bbom = null;
						}
						if (WorldManager.Instance && WorldManager.Instance.GameCamera()) {
							WorldManager.Instance.GameCamera().RadialBlurBomb();
						}
						// Full burn: the burnt intensity stays at 1 while _burn > 0.05, which
						// takes about (1 − 0.05) / 0.15 ≈ 6.3 s, then fades out over the last 0.33
						// s.
						_burn = 1.0f;
					}
				}break;
				case AnimationEvent.ACTION_TYPE.PRE_ATTACK3: {
					if (_kind == BOSS_KIND.BOSS_003) {
						if (ModelManager.Instance && info._transform) {
							if (!_bullet) {
								// This bullet goes into _bullet, so Child_TakeBullet can hand it
								// off.
								_bullet = ModelManager.Instance.RentBullet(BULLET_KIND.ENEMY_BOM);
							}
							_bullet.transform.localPosition = new Vector3(0, 0, 0);
							_bullet.transform.localEulerAngles = Vector3.zero;
							_bullet.transform.localScale = Vector3.one;
							_bullet.transform.SetParent(info._transform, false);
							_bullet.SetMotionTrigger(MOTION_TRIGGER.APPEAR);
						}
					}
				}break;
			}
		}

		protected override void Child_Awake()
		{
			_stateMaterials = new List<Material>();
			foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
				// Renderer.materials yields this renderer's own material instances, so intensity
				// changes affect only this model.
				foreach (Material m in r.materials) {
					if (m != null && m.HasProperty(_hashMatTintColorIntencity) && m.HasProperty(_hashMatBurntColorIntencity)) {
						_stateMaterials.Add(m);
					}
				}
			}
			_bubbles       = new GameObject[8];

			for (int i = 0; i < 8; ++i) {
				// The format pads to two digits, so i = 0 looks up "normal_bubble01" and i = 7
				// looks up "normal_bubble08".
				_bubbles[i] = gameObject.FindRecursively("normal_bubble" + string.Format("{0:00}", i + 1));

			}
		}

		protected override void Child_OnDisable()
		{
			CleanUp();
		}

		protected override void Child_Update()
		{
			// SmoothStep eases the tint, so a hit flashes at full strength and fades out smoothly
			// over 0.25 s.
			float v = Mathf.SmoothStep(0.0f, 1.0f, _flush);
			foreach (Material m in _stateMaterials) {
				m.SetFloat(_hashMatTintColorIntencity, v);
			}
			_flush = Mathf.Max(_flush - Time.deltaTime * 4.0f, 0.0f);

			// Burn only updates and decays when there is no stage or the stage is not paused, so
			// it holds during a pause while the flash and squash keep running.
			if (StageManager.IsExist() == false || StageManager.Instance.IsPause() == false) {
				// Below 0.05 the value is remapped to 0..1 and eased; for example, _burn = 0.025
				// gives SmoothStep(0, 1, 0.5) = 0.5.
				float b = _burn > 0.05f ? 1.0f : Mathf.SmoothStep(0.0f, 1.0f, _burn / 0.05f);
				foreach (Material m in _stateMaterials) {
					m.SetFloat(_hashMatBurntColorIntencity, b);
				}
				_burn = Mathf.Max(_burn - Time.deltaTime * 0.15f, 0.0f);
			}

			// Cubic squash: collision 1 gives scale 0.75, and 0.5 gives 1 − 0.125 × 0.25 =
			// 0.96875. This overwrites localScale every frame.
			float s = 1f - _collision * _collision * _collision * 0.25f;
			transform.localScale = new Vector3(s, s, s);
			_collision = Mathf.Max(_collision - Time.deltaTime * 3.0f, 0.0f);
		}

		protected override bool Child_CheckTakeBullet()
		{
			return _bullet != null;
		}

		/// <summary>
		/// Hands ownership to the caller. The field is cleared so CleanUp no longer returns the
		/// bullet, and it is unparented while keeping its world position.
		/// </summary>
		protected override ModelController Child_TakeBullet()
		{
			ModelController ret = _bullet;
			if (ret) {
				_bullet = null;
				ret.transform.SetParent(null, true);
			}
			return ret;
		}

		/// <summary>
		/// Clears the decaying values and returns rented children; _hp and _aura keep their values.
		/// </summary>
		protected override void Child_ResetMotion()
		{
			_flush     = 0.0f;
			_burn      = 0.0f;
			_collision = 0.0f;
			CleanUp();
		}

		/// <summary>
		/// The float is forwarded as an HP ratio to the held bomb, without reset.
		/// </summary>
		protected override void Child_SetMotionState_Any(float f)
		{
			if (_bbom) {
				_bbom.SetMotionState_HP(f, false);
			}
		}

		protected override void Child_SetMotionState_Aura(ModelController.AURA aura)
		{
			if (EffectManager.Instance) {
				// The old aura effect is always stopped first, so at most one aura effect plays at
				// a time; DISABLE leaves none.
				if (_effectBody != null) {
					_effectBody.Stop(true);
					_effectBody = null;
				}
				if (aura != AURA.DISABLE) {
					if (_effectBodyAttach) {
						// Level mapping: LV_2 uses PLAY_ID_2, LV_1 uses PLAY_ID_3, and any other
						// enabled level uses PLAY_ID_1.
						EffectManager.PLAY_ID play_uid = EffectManager.PLAY_ID.PLAY_ID_1;
						if (aura == AURA.LV_2) {
							play_uid = EffectManager.PLAY_ID.PLAY_ID_2;
						}
						else if (aura == AURA.LV_1) {
							play_uid = EffectManager.PLAY_ID.PLAY_ID_3;
						}
						_effectBody = EffectManager.Instance.Play(EffectManager.EFFECT_ID._092_BOSS_AURA, play_uid, Vector3.zero, Vector3.zero, Vector3.one);
						if (_effectBody != null) {
							_effectBody.transform.SetParent(_effectBodyAttach.transform, false);
						}
					}
					// The explosion plays only when moving from an enabled level to a higher one,
					// not when the aura is first switched on from DISABLE.
					if (_aura != AURA.DISABLE && aura > _aura) {
						if (_effectBodyAttach) {
							EffectObject eff = EffectManager.Instance.Play(EffectManager.EFFECT_ID._053_DRUNK_EXPLOSION_S, EffectManager.PLAY_ID.PLAY_ID_1, Vector3.zero, Vector3.zero, Vector3.one);
							if (eff != null) {
								eff.transform.SetParent(_effectBodyAttach.transform, false);
							}
						}
					}
				}
				// The stored level is updated only when EffectManager exists.
				_aura = aura;
			}
		}

		protected override void Child_SetMotionState_HP(float ratio, bool reset)
		{
			// Reset hides every bubble and zeroes its scale.
			if (reset) {
				for (int i = 0; i < 8; i++) {
					if (_bubbles[i] != null) {
						_bubbles[i].SetActive(false);
						_bubbles[i].transform.localScale = new Vector3(0f, 0f, 0f);
					}
				}
			}
			// Only a drop in HP flashes and adds bubbles; a rise is just recorded.
			if (ratio < _hp) {
				_flush = 1.0f;
				if (ratio == 0.0) {
					for (int i = 0; i < 8; i++) {
						if (_bubbles[i] != null) {
							_bubbles[i].SetActive(false);
						}
					}
				}
				else {
					for (int i = 0; i < 8; i++) {
						// Bubble i shows once (1 − ratio) × 8 > i. For example, ratio 0.7 gives
						// 2.4, so bubbles 0 to 2 show. Bubbles that are already active keep their
						// scale.
						if (_bubbles[i] != null && !_bubbles[i].activeSelf && (1 - ratio) * 8 > i) {
							_bubbles[i].SetActive(true);
							float scale = UnityEngine.Random.Range(0.65f, 0.7f);
							_bubbles[i].transform.localScale = new Vector3(scale, scale, scale);
						}
					}
				}
			}
			_hp = ratio;
		}

		protected override void Child_SetMotionState_VelocityX(float f)
		{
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
			// Any trigger except APPEAR returns the rented BOSS_005 model.
			if (e != MOTION_TRIGGER.APPEAR) {
				if (_drunk) {
					_drunk.Return();
					_drunk = null;
				}
			}
			switch (e)
			{
				case MOTION_TRIGGER.IDLE: {
					TriggerWithMotionWait(_hashIdleTrigger);
					// Caps the burn at 0.05, so it fades out in about 0.33 s instead of holding at
					// full.
					if (_burn > 0.05f) {
						_burn = 0.05f;
					}
					CleanUp();
				} break;
				case MOTION_TRIGGER.APPEAR: {
					SetMotionState_Face(FACE.FRONT, true);
					TriggerWithMotionWait(_hashAppearTrigger);
					// Rents the BOSS_005 model (in hard mode when GlobalData reports it), places
					// it at this model's origin and starts it with BOSS_START. A repeated APPEAR
					// reuses the model already held.
					if (ModelManager.Instance) {
						if (!_drunk) {
							_drunk = ModelManager.Instance.RentBoss(BOSS_KIND.BOSS_005, GlobalData.Instance && GlobalData.Instance.IsHardMode());
						}
						_drunk.transform.localPosition = new Vector3(0, 0, 0);
						_drunk.transform.localEulerAngles = Vector3.zero;
						_drunk.transform.localScale = Vector3.one;
						_drunk.transform.SetParent(transform, false);
						_drunk.SetMotionTrigger(MOTION_TRIGGER.BOSS_START);
					}
				} break;
				case MOTION_TRIGGER.WRAPPED: {
					SetMotionState_Face(FACE.FRONT, false);
					TriggerWithMotionWait(_hashWrappedTrigger);
					CleanUp();
				} break;
				case MOTION_TRIGGER.ESCAPE: {
					TriggerWithMotionWait(_hashEscapeTrigger);
				} break;
				case MOTION_TRIGGER.ANGRY: {
					TriggerWithMotionWait(_hashAngryTrigger);
				} break;
				case MOTION_TRIGGER.BLOW_START: {
					TriggerWithMotionWait(_hashBlowStartTrigger);
				} break;
				// No animator trigger here; the bounce shakes the camera and starts the scale
				// squash.
				case MOTION_TRIGGER.BLOW_BOUND: {
					if (WorldManager.Instance && WorldManager.Instance.GameCamera()) {
						WorldManager.Instance.GameCamera().Shake(GameCamera.ShakeLV.Strong);
					}
					_collision = 1.0f;
				} break;
				case MOTION_TRIGGER.SHOCK: {
					TriggerWithMotionWait(_hashDamageTrigger);
					CleanUp();
				} break;
				case MOTION_TRIGGER.DEATH: {
					TriggerWithMotionWait(_hashDeathTrigger);
				} break;
				case MOTION_TRIGGER.DAMAGE: {
					TriggerWithMotionWait(_hashDamageTrigger);
					CleanUp();
				} break;
				case MOTION_TRIGGER.DAMAGE_TIRED: {
					TriggerWithMotionWait(_hashDamageTiredTrigger);
					CleanUp();
				} break;
				case MOTION_TRIGGER.TIRED: {
					SetMotionState_Face(FACE.FRONT, false);
					TriggerWithMotionWait(_hashTiredTrigger);
				} break;
				case MOTION_TRIGGER.PRE_ATTACK1: {
					TriggerWithMotionWait(_hashPreAttack1Trigger);
				} break;
				case MOTION_TRIGGER.ATTACK1: {
					TriggerWithMotionWait(_hashAttack1Trigger);
				} break;
				case MOTION_TRIGGER.POST_ATTACK1: {
					TriggerWithMotionWait(_hashPostAttack1Trigger);
				} break;
				case MOTION_TRIGGER.PRE_ATTACK2: {
					TriggerWithMotionWait(_hashPreAttack2Trigger);
					if (_kind == BOSS_KIND.BOSS_003 && AudioManager.Instance) {
						// Overwrites any older handle, so only the latest sound can be stopped
						// later.
						_playback = AudioManager.Instance.PlaySE("SE269", transform.position.x);
					}
				} break;
				case MOTION_TRIGGER.ATTACK2: {
					TriggerWithMotionWait(_hashAttack2Trigger);
					if (_kind == BOSS_KIND.BOSS_002 && AudioManager.Instance) {
						_playback = AudioManager.Instance.PlaySE("SE214", transform.position.x);
					}
				} break;
				case MOTION_TRIGGER.POST_ATTACK2: {
					TriggerWithMotionWait(_hashPostAttack2Trigger);
					if ((_kind == BOSS_KIND.BOSS_002 || _kind == BOSS_KIND.BOSS_003) && AudioManager.Instance) {
						AudioManager.Instance.StopSE(_playback);
					}
				} break;
				case MOTION_TRIGGER.POST_ATTACK4: {
					TriggerWithMotionWait(_hashPostAttack4Trigger);
				} break;
				case MOTION_TRIGGER.POST_ATTACK5: {
					TriggerWithMotionWait(_hashPostAttack5Trigger);
				} break;
				case MOTION_TRIGGER.ATTACK3: {
					TriggerWithMotionWait(_hashAttack3Trigger);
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

			// Holding left and right together faces the boss front with zero velocity.
			if (InputManager.Instance.IsNpadPressKey(
				InputManager.KeyID.LEFT, InputManager.PadID.PAD_1, false) && InputManager.Instance.IsNpadPressKey(
				InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1, false)) {
				SetMotionState_Face(FACE.FRONT, false);
				SetMotionState_VelocityX(0.0f);
			}
			else if (InputManager.Instance.IsNpadPressKey(
				InputManager.KeyID.LEFT, InputManager.PadID.PAD_1, false)) {
				SetMotionState_Face(FACE.LEFT, false);
				SetMotionState_VelocityX(-1.0f);
			}
			else if (InputManager.Instance.IsNpadPressKey(
				InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1, false)) {
				SetMotionState_Face(FACE.RIGHT, false);
				SetMotionState_VelocityX(1.0f);
			}
			else {
				SetMotionState_VelocityX(0.0f);
			}

			// Pressing SHOT wraps the boss and releasing it triggers the escape.
			if (InputManager.Instance.IsNpadTriggerKey(
				InputManager.KeyID.SHOT, InputManager.PadID.PAD_1, false)) {
				SetMotionTrigger(MOTION_TRIGGER.WRAPPED);
			}
			if (InputManager.Instance.IsNpadReleaseKey(
				InputManager.KeyID.SHOT, InputManager.PadID.PAD_1, false)) {
				SetMotionTrigger(MOTION_TRIGGER.ESCAPE);
			}
			if (Input.GetKeyDown(KeyCode.C)) {
				SetMotionTrigger(MOTION_TRIGGER.ANGRY);
			}

			if (Input.GetKeyDown(KeyCode.V)) {
				SetMotionTrigger(MOTION_TRIGGER.BLOW_START);
			}
			if (Input.GetKeyDown(KeyCode.B)) {
				SetMotionTrigger(MOTION_TRIGGER.BLOW_BOUND);
			}

			if (Input.GetKeyDown(KeyCode.N)) {
				SetMotionTrigger(MOTION_TRIGGER.SHOCK);
			}
			if (Input.GetKeyDown(KeyCode.M)) {
				SetMotionTrigger(MOTION_TRIGGER.DEATH);
			}

			if (Input.GetKeyDown(KeyCode.A)) {
				SetMotionTrigger(MOTION_TRIGGER.DAMAGE);
			}
			if (Input.GetKeyDown(KeyCode.S)) {
				SetMotionTrigger(MOTION_TRIGGER.DAMAGE_TIRED);
			}

			if (Input.GetKeyDown(KeyCode.D)) {
				SetMotionTrigger(MOTION_TRIGGER.TIRED);
			}

			if (Input.GetKeyDown(KeyCode.F)) {
				SetMotionTrigger(MOTION_TRIGGER.PRE_ATTACK1);
			}
			if (Input.GetKeyDown(KeyCode.G)) {
				SetMotionTrigger(MOTION_TRIGGER.ATTACK1);
			}
			if (Input.GetKeyDown(KeyCode.H)) {
				SetMotionTrigger(MOTION_TRIGGER.POST_ATTACK1);
			}

			if (Input.GetKeyDown(KeyCode.J)) {
				SetMotionTrigger(MOTION_TRIGGER.PRE_ATTACK2);
			}
			if (Input.GetKeyDown(KeyCode.K)) {
				SetMotionTrigger(MOTION_TRIGGER.ATTACK2);
			}
			if (Input.GetKeyDown(KeyCode.L)) {
				SetMotionTrigger(MOTION_TRIGGER.POST_ATTACK2);
			}
			if (Input.GetKeyDown(KeyCode.W)) {
				SetMotionTrigger(MOTION_TRIGGER.POST_ATTACK4);
			}
			if (Input.GetKeyDown(KeyCode.E)) {
				SetMotionTrigger(MOTION_TRIGGER.POST_ATTACK5);
			}
			if (InputManager.Instance.IsNpadTriggerKey(
				InputManager.KeyID.SKILL, InputManager.PadID.PAD_1, false)) {
				SetMotionTrigger(MOTION_TRIGGER.ATTACK3);
			}
		}
	}
}
