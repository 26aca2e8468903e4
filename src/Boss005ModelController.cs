/*
 * Drives the look of one boss model on top of the shared ModelController base. Animation events
 * can start the boss name UI or a camera radial blur. A damage flash is set by HP changes and
 * faded out each frame across every material that has the tint property. Other methods swap hard
 * or normal materials and parts, attach aura effects, and show bubble objects as HP falls. Motion
 * triggers go to the animator. Child_Awake must run before the HP method, since the HP method
 * reads the bubble arrays without checking them for null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// BOSS_UI1 : BossNameStart
/// </summary>
namespace LORNEREX
{
	///========================================
	///<summary>
	///モデルコントローラ
	///</summary>
	///========================================
	public class Boss005ModelController : ModelController
	{
		/// =========================================================== ///
		// Inspector
		/// =========================================================== ///

		[SerializeField] Material[]	_materials;
		/// <summary>
		/// Attach points the aura effects are parented to; if either is left empty in the
		/// Inspector, that effect is skipped.
		/// </summary>
		[SerializeField] GameObject	_effectBodyAttach;
		[SerializeField] GameObject	_effectTsueAttach;


		/// =========================================================== ///
		// Data
		/// =========================================================== ///
		EffectObject		_effectBody;
		/// <summary>
		/// Live aura effects, kept so the next aura change can stop them before playing new ones.
		/// </summary>
		EffectObject		_effectTsue;
		/// <summary>
		/// Materials whose tint intensity the damage flash drives; built in Child_Awake and rebuilt
		/// in Child_SetKind_Hard.
		/// </summary>
		List<Material>		_stateMaterials;
		/// <summary>
		/// Eight bubble objects per array, looked up by name; missing ones stay null and are
		/// skipped wherever they are used.
		/// </summary>
		GameObject[]		_bubbles1;
		GameObject[]		_bubbles2;

		/// <summary>
		/// Last HP ratio seen; starts at 1 so the first lower ratio counts as damage.
		/// </summary>
		float				_hp = 1.0f;
		/// <summary>
		/// Previous aura level, read by the next aura change to decide whether the small explosion
		/// plays.
		/// </summary>
		AURA				_aura;
		/// <summary>
		/// Set by the FAKE_START trigger and cleared by Child_ResetMotion; it picks the body aura
		/// variant.
		/// </summary>
		bool				_revival;
		/// <summary>
		/// Flash strength: set to 1 on damage, decayed to 0 in Child_Update.
		/// </summary>
		float				_flush;



		/// =========================================================== ///
		// Animation Listener
		/// =========================================================== ///
		protected override void Child_Listener( AnimationEvent.ActionInfo info )
		{
			// Other action types fall through with no effect.
			switch( info._actionType )
			{
				// Shows the boss name for this boss, and only while a StageUIManager instance
				// exists.
				case AnimationEvent.ACTION_TYPE.UI1:
					if( StageUIManager.Instance != null )
					{
						StageUIManager.Instance.BossNameStart( BOSS_KIND.BOSS_005 );		
					}
					break;
				// UI2 is accepted and does nothing.
				case AnimationEvent.ACTION_TYPE.UI2:
					break;
				// Both the world manager and its game camera are checked, because either may be
				// absent.
				case AnimationEvent.ACTION_TYPE.RADIALBLUR_DRUNK:
					if( WorldManager.Instance != null &&
						WorldManager.Instance.GameCamera() != null )
					{
						WorldManager.Instance.GameCamera().RadialBlurDrunk();
					}
					break;
			}
		}



		/// =========================================================== ///
		// Child Mono
		/// =========================================================== ///
		protected override void Child_Awake()
		{
			/// ステートで使用するマテリアルを取得する
			_stateMaterials = new List<Material>();
			{
				// GetComponentsInChildren skips inactive children by default, so parts hidden at
				// this point give no materials.
				Renderer[] rs = GetComponentsInChildren<Renderer>();
				for( int i0 = 0; i0 < rs.Length; i0++ )
				{
					Renderer r = rs[ i0 ];
					// Reading Renderer.materials gives this renderer its own material instances,
					// so changing a tint later affects only this model.
					for( int i1 = 0; i1 < r.materials.Length; i1++ )
					{
						Material m = r.materials[ i1 ];
						// Only materials whose shader has the tint intensity property are kept, so
						// SetFloat in Child_Update always has a target.
						if( m != null && m.HasProperty( _hashMatTintColorIntencity ) == true )
						{
							_stateMaterials.Add( m );
						}
					}
				}
			}

			// The bubble counts are fixed at 8 here and in the HP loops; both must change
			// together.
			_bubbles1 = new GameObject[ 8 ];
			for( int i = 0; i < 8; i ++ )
			{
				// The index is formatted to two digits, so i = 0 looks up "normal_bubble01" and i
				// = 7 looks up "normal_bubble08".
				_bubbles1[ i ] = gameObject.FindRecursively( "normal_bubble" + String.Format( "{0:00}", ( i + 1 ) ) );
			}
			_bubbles2 = new GameObject[ 8 ];
			for( int i = 0; i < 8; i ++ )
			{
				_bubbles2[ i ] = gameObject.FindRecursively( "deform_bubble" + String.Format( "{0:00}", ( i + 1 ) ) );
			}
		}



		/// ========================================================= ///
		//! フレーム更新
		/// ========================================================= ///
		protected override void Child_Update()
		{
			/// ダメージ
			{
				// SmoothStep eases the flash: _flush 0.5 gives 0.5, while _flush 0.25 gives
				// 3(0.0625) − 2(0.015625) = 0.15625, so the tint fades gently near the end.
				float f0 = Mathf.SmoothStep( 0f, 1f, _flush );
				for( int i = 0; i < _stateMaterials.Count; i ++ )
				{
					_stateMaterials[ i ].SetFloat( _hashMatTintColorIntencity, f0 );
				}
				// Decays at 4 per second, so a full flash of 1 reaches 0 after a quarter of a
				// second; Max keeps it from going below 0.
				_flush = Mathf.Max( _flush - ( Time.deltaTime * 4.0f ), 0f );
			}
		}



		/// =================================================================== ///
		// アセットカスタマイズ
		/// =================================================================== ///
		protected override void Child_SetKind_Hard( bool b )
		{
			// Hard uses materials 1 and 3, normal uses 0 and 2, so the array needs at least 4
			// entries for hard and 3 for normal.
			int i0 = ( b )? 1 : 0;
			int i1 = ( b )? 3 : 2;
			// If the array is too short, the method returns before swapping materials, toggling
			// parts or rebuilding the material list.
			if( _materials == null ) { return; }
			if( _materials.Length <= i0 ) { return; }
			if( _materials.Length <= i1 ) { return; }

			// The base and eye materials are swapped first, before the tint list is rebuilt below.
			this.gameObject.ReplaceMaterials( "__base_", _materials[ i0 ] );
			this.gameObject.ReplaceMaterials( "__eye_", _materials[ i1 ] );

			GameObject o;
			// Hard-only parts are shown when b is true; the cane and accessory below are shown
			// only when b is false.
			o = gameObject.FindRecursively( "horn_hard" );
			if( o != null ) { o.SetActive( b ); }
			o = gameObject.FindRecursively( "stick_hard" );
			if( o != null ) { o.SetActive( b ); }
			o = gameObject.FindRecursively( "L_shoulderpad_hard" );
			if( o != null ) { o.SetActive( b ); }
			o = gameObject.FindRecursively( "R_shoulderpad_hard" );
			if( o != null ) { o.SetActive( b ); }
			o = gameObject.FindRecursively( "D_necklace_hard" );
			if( o != null ) { o.SetActive( b ); }
			o = gameObject.FindRecursively( "U_necklace_hard" );
			if( o != null ) { o.SetActive( b ); }
			o = gameObject.FindRecursively( "tsue" );
			if( o != null ) { o.SetActive( !b ); }
			o = gameObject.FindRecursively( "m_acce" );
			if( o != null ) { o.SetActive( !b ); }

			/// ステートで使用するマテリアルを取得する
			_stateMaterials = new List<Material>();
			{
				// Rebuilt after the swap and the part toggles, so the flash drives the materials
				// now on active renderers; parts just hidden are left out.
				Renderer[] rs = GetComponentsInChildren<Renderer>();
				for( int i2 = 0; i2 < rs.Length; i2++ )
				{
					Renderer r = rs[ i2 ];
					for( int i3 = 0; i3 < r.materials.Length; i3++ )
					{
						Material m = r.materials[ i3 ];
						if( m != null && m.HasProperty( _hashMatTintColorIntencity ) == true )
						{
							_stateMaterials.Add( m );
						}
					}
				}
			}
		}



		/// =================================================================== ///
		// モーション設定
		/// =================================================================== ///
		protected override void Child_ResetMotion()
		{
			// Clears the revival flag so the next aura uses the first-phase variant, and stops any
			// flash in progress; _hp and _aura keep their values.
			_revival	= false;
			_flush		= 0f;
		}

		protected override void Child_SetMotionState_Aura( AURA aura )
		{
			// Without an effect manager nothing changes, not even _aura, so a later call still
			// compares against the older level.
			if( EffectManager.Instance != null )
			{
				/// 解除
				if( _effectBody != null )
				{
					// Old effects are stopped and cleared first, so DISABLE removes the aura and
					// each level change leaves one body effect and one cane effect.
					_effectBody.Stop( true );
					_effectBody = null;
				}
				if( _effectTsue != null )
				{
					_effectTsue.Stop( true );
					_effectTsue = null;
				}
	
				/// 効果設定
				if( aura != AURA.DISABLE )
				{
					if( _effectBodyAttach != null )
					{
						// Choice of body aura variant: LV_2 uses PLAY_ID_2 and LV_1 uses
						// PLAY_ID_3. Any other non-normal level uses PLAY_ID_3 after FAKE_START
						// has set _revival, and PLAY_ID_1 otherwise.
						EffectManager.PLAY_ID play = ( _revival )? EffectManager.PLAY_ID.PLAY_ID_3 : EffectManager.PLAY_ID.PLAY_ID_1;
						// With _revival false, LV_2 plays PLAY_ID_2, LV_1 plays PLAY_ID_3, and any
						// other level plays PLAY_ID_1.
						if( aura == AURA.LV_2 )
						{
							play = EffectManager.PLAY_ID.PLAY_ID_2;
						}
						else if( aura == AURA.LV_1 )
						{
							play = EffectManager.PLAY_ID.PLAY_ID_3;
						}
						// Played at zero position and rotation with unit scale, then parented with
						// worldPositionStays false, so it sits exactly on the attach point.
						_effectBody = EffectManager.Instance.Play(
									EffectManager.EFFECT_ID._020_DRUNK_AURA, play,
									Vector3.zero, Vector3.zero, Vector3.one, false );
						if( _effectBody != null )
						{
							_effectBody.transform.SetParent( _effectBodyAttach.transform, false );
						}
					}
					if( _effectTsueAttach != null )
					{
						_effectTsue = EffectManager.Instance.Play(
									EffectManager.EFFECT_ID._021_DRUNK_AURA_CANE, EffectManager.PLAY_ID.PLAY_ID_1,
									Vector3.zero, Vector3.zero, Vector3.one, false );
						if( _effectTsue != null )
						{
							_effectTsue.transform.SetParent( _effectTsueAttach.transform, false );
						}
					}

					// The small explosion plays only when moving from one non-normal level to a
					// higher one, comparing AURA values by their enum order. Entering an aura from
					// DISABLE does not explode.
					if(_aura != AURA.DISABLE && aura > _aura)
					{
						// The explosion is not stored, so nothing stops it on a later aura change.
						if( _effectBodyAttach != null )
						{
							EffectObject eo = EffectManager.Instance.Play(
										EffectManager.EFFECT_ID._053_DRUNK_EXPLOSION_S, EffectManager.PLAY_ID.PLAY_ID_1,
										Vector3.zero, Vector3.zero, Vector3.one, false );
							if( eo != null )
							{
								eo.transform.SetParent( _effectBodyAttach.transform, false );
							}
						}
					}
				}

				// Updated last, so the explosion check above always compares the new level against
				// the one before it.
				this._aura = aura;
			}
		}

		/// <summary>
		/// Turns HP changes into a damage flash and into bubbles: as the ratio falls, more of the
		/// eight bubbles in each set appear.
		/// </summary>
		protected override void Child_SetMotionState_HP( float ratio, bool reset )
		{
			/// 気泡
			if( reset )
			{
				// Reset hides every bubble and zeroes its scale; if the ratio is also below _hp,
				// the damage branch below still runs and can show bubbles again.
				for( int i = 0; i < 8; i ++ )
				{
					if( _bubbles1[ i ] != null ) { _bubbles1[ i ].SetActive( false ); _bubbles1[ i ].transform.localScale = new Vector3( 0f, 0f, 0f ); }
					if( _bubbles2[ i ] != null ) { _bubbles2[ i ].SetActive( false ); _bubbles2[ i ].transform.localScale = new Vector3( 0f, 0f, 0f ); }
				}
			}
			// Only a drop counts as damage; an equal or higher ratio just updates _hp, and shown
			// bubbles stay visible.
			if( ratio < _hp )
			{
				_flush = 1f;

				// At 0 HP all bubbles are hidden, but their scale is kept.
				if( ratio == 0 )
				{
					for( int i = 0; i < 8; i ++ )
					{
						if( _bubbles1[ i ] != null ) { _bubbles1[ i ].SetActive( false ); }
						if( _bubbles2[ i ] != null ) { _bubbles2[ i ].SetActive( false ); }
					}
				}
				else
				{
					for( int i = 0; i < 8; i ++ )
					{
						// A bubble appears when (1 − ratio) × 8 > i: ratio 0.7 gives 2.4, showing
						// bubbles 0 to 2; ratio 0.5 gives 4, showing 0 to 3. Bubbles already shown
						// keep their random scale.
						if( _bubbles1[ i ] != null && _bubbles1[ i ].activeSelf == false && ( 1 - ratio ) * 8 > i )
						{ _bubbles1[ i ].SetActive( true ); float f0 = UnityEngine.Random.Range( 0.65f, 1.0f ); _bubbles1[ i ].transform.localScale = new Vector3( f0, f0, f0 ); }
						if( _bubbles2[ i ] != null && _bubbles2[ i ].activeSelf == false && ( 1 - ratio ) * 8 > i )
						{ _bubbles2[ i ].SetActive( true ); float f0 = UnityEngine.Random.Range( 0.8f, 1.0f ); _bubbles2[ i ].transform.localScale = new Vector3( f0, f0, f0 ); }
					}
				}
			}

			// Stored even when it rises, so a later drop is measured from this value.
			this._hp = ratio;
		}

		protected override void Child_SetMotionState_VelocityX( float f )
		{
			// Only the speed goes to the animator; direction is handled separately through the
			// facing state.
			_animator.SetFloat( _hashVelocityXFloat, Mathf.Abs( f ) );
		}

		protected override void Child_SetMotionState_VelocityY( float f )
		{
			_animator.SetFloat( _hashVelocityYFloat, f );
		}

		protected override void Child_SetMotionState_Ground( bool b )
		{
			_animator.SetBool( _hashIsGroundBool, b );
		}
		
		protected override void Child_SetMotionState_Flying( bool b )
		{
			_animator.SetBool( _hashIsFlyingBool, b );
		}

		protected override void Child_SetMotionTrigger( MOTION_TRIGGER e )
		{
			// Each trigger goes through TriggerWithMotionWait; some first set the face to front,
			// with the second argument true or false as listed.
			if		( e == MOTION_TRIGGER.IDLE )			{ TriggerWithMotionWait( _hashIdleTrigger ); }
			else if	( e == MOTION_TRIGGER.APPEAR )			{ SetMotionState_Face( FACE.FRONT, true );	TriggerWithMotionWait( _hashAppearTrigger ); }
			else if	( e == MOTION_TRIGGER.WRAPPED )			{ SetMotionState_Face( FACE.FRONT, false ); TriggerWithMotionWait( _hashWrappedTrigger ); }
			else if	( e == MOTION_TRIGGER.ESCAPE )			{ TriggerWithMotionWait( _hashEscapeTrigger ); }
			else if	( e == MOTION_TRIGGER.ANGRY )			{ TriggerWithMotionWait( _hashAngryTrigger ); }
			else if	( e == MOTION_TRIGGER.BLOW_START )		{ TriggerWithMotionWait( _hashBlowStartTrigger ); }
			else if	( e == MOTION_TRIGGER.BLOW_BOUND )		{ TriggerWithMotionWait( _hashBlowBoundTrigger ); }
			else if	( e == MOTION_TRIGGER.SHOCK )			{ TriggerWithMotionWait( _hashShockTrigger ); }
			else if	( e == MOTION_TRIGGER.DEATH )			{ TriggerWithMotionWait( _hashDeathTrigger ); }
			else if	( e == MOTION_TRIGGER.DAMAGE )			{ TriggerWithMotionWait( _hashDamageTrigger ); }
			else if	( e == MOTION_TRIGGER.DAMAGE_TIRED )		{ TriggerWithMotionWait( _hashDamageTiredTrigger ); }
			else if	( e == MOTION_TRIGGER.DAMAGE_DIZZY )	{ TriggerWithMotionWait( _hashDamageDizzyTrigger ); }
			else if	( e == MOTION_TRIGGER.TIRED )			{ SetMotionState_Face( FACE.FRONT, false ); TriggerWithMotionWait( _hashTiredTrigger ); }
			else if	( e == MOTION_TRIGGER.DIZZY )			{ SetMotionState_Face( FACE.FRONT, false ); TriggerWithMotionWait( _hashDizzyTrigger ); }
			else if	( e == MOTION_TRIGGER.TURN_L )			{ TriggerWithMotionWait( _hashTurnRTrigger ); }
			else if	( e == MOTION_TRIGGER.TURN_R )			{ TriggerWithMotionWait( _hashTurnLTrigger ); }
			else if	( e == MOTION_TRIGGER.ATTACK1 )			{ TriggerWithMotionWait( _hashAttack1Trigger ); }
			else if	( e == MOTION_TRIGGER.PRE_ATTACK2 )		{ TriggerWithMotionWait( _hashPreAttack2Trigger ); }
			else if	( e == MOTION_TRIGGER.ATTACK2 )			{ TriggerWithMotionWait( _hashAttack2Trigger ); }
			else if	( e == MOTION_TRIGGER.POST_ATTACK2 )		{ TriggerWithMotionWait( _hashPostAttack2Trigger ); }
			else if	( e == MOTION_TRIGGER.PRE_ATTACK3 )		{ SetMotionState_Face( FACE.FRONT, false );	TriggerWithMotionWait( _hashPreAttack3Trigger ); }
			else if	( e == MOTION_TRIGGER.ATTACK3 )			{ TriggerWithMotionWait( _hashAttack3Trigger ); }
			else if	( e == MOTION_TRIGGER.POST_ATTACK3 )		{ TriggerWithMotionWait( _hashPostAttack3Trigger ); }
			else if	( e == MOTION_TRIGGER.ATTACK4 )			{ TriggerWithMotionWait( _hashAttack4Trigger ); }
			else if	( e == MOTION_TRIGGER.PRE_ATTACK5 )		{ SetMotionState_Face( FACE.FRONT, false );	TriggerWithMotionWait( _hashPreAttack5Trigger ); }
			else if	( e == MOTION_TRIGGER.ATTACK5 )			{ TriggerWithMotionWait( _hashAttack5Trigger ); }
			else if	( e == MOTION_TRIGGER.POST_ATTACK5 )		{ TriggerWithMotionWait( _hashPostAttack5Trigger ); }
			else if	( e == MOTION_TRIGGER.ATTACK6 )			{ SetMotionState_Face( FACE.FRONT, false );	TriggerWithMotionWait( _hashAttack6Trigger ); }
			else if	( e == MOTION_TRIGGER.HIT_UP )			{ TriggerWithMotionWait( _hashHitUTrigger ); }
			else if	( e == MOTION_TRIGGER.HIT_DOWN )		{ TriggerWithMotionWait( _hashHitDTrigger ); }
			else if	( e == MOTION_TRIGGER.HIT_LEFT )		{ TriggerWithMotionWait( _hashHitRTrigger ); }
			else if	( e == MOTION_TRIGGER.HIT_RIGHT )		{ TriggerWithMotionWait( _hashHitLTrigger ); }
			else if	( e == MOTION_TRIGGER.FAKE_START )		{ TriggerWithMotionWait( _hashFakeStartTrigger ); _revival = true; }
			else if	( e == MOTION_TRIGGER.FAKE_END )		{ TriggerWithMotionWait( _hashFakeEndTrigger ); }
			else if	( e == MOTION_TRIGGER.AREA_START )		{ SetMotionState_Face( FACE.FRONT, true );	TriggerWithMotionWait( _hashAreaStartTrigger ); }
			else if	( e == MOTION_TRIGGER.BOSS_START )		{ SetMotionState_Face( FACE.FRONT, true ); TriggerWithMotionWait( _hashBossStartTrigger ); }
		}



		/// =========================================================== ///
		// デバッグ操作
		/// =========================================================== ///
		protected override void Child_UpdateDebug()
		{
			/// 状態切り替え
			if( Input.GetKeyDown( KeyCode.Z ) ) { SetMotionTrigger( MOTION_TRIGGER.IDLE ); }
			// Debug input: keyboard keys and pad 1 fire triggers directly, bypassing game logic.
			if( Input.GetKeyDown( KeyCode.X ) ) { SetMotionTrigger( MOTION_TRIGGER.APPEAR ); }

			// Holding left and right together faces front and stops, before either single
			// direction is checked.
			if( InputManager.Instance.IsNpadPressKey( InputManager.KeyID.LEFT, InputManager.PadID.PAD_1, false ) == true &&
				InputManager.Instance.IsNpadPressKey( InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1, false ) == true )
			{
				SetMotionState_Face( FACE.FRONT, false );
				SetMotionState_VelocityX( 0f );
			}
			else if( InputManager.Instance.IsNpadPressKey( InputManager.KeyID.LEFT, InputManager.PadID.PAD_1, false ) == true )
			{
				SetMotionState_Face( FACE.LEFT, false );
				SetMotionState_VelocityX( -1f );
			}
			else if( InputManager.Instance.IsNpadPressKey( InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1, false ) == true )
			{
				SetMotionState_Face( FACE.RIGHT, false );
				SetMotionState_VelocityX( 1f );
			}
			else
			{
				SetMotionState_VelocityX( 0f );
			}

			// Pressing shot wraps the boss and releasing it escapes, so a press followed by a
			// release tests both motions.
			if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.SHOT, InputManager.PadID.PAD_1, false ) == true ) { SetMotionTrigger( MOTION_TRIGGER.WRAPPED ); }
			if( InputManager.Instance.IsNpadReleaseKey( InputManager.KeyID.SHOT, InputManager.PadID.PAD_1, false ) == true ) { SetMotionTrigger( MOTION_TRIGGER.ESCAPE ); }
			if( Input.GetKeyDown( KeyCode.C ) ) { SetMotionTrigger( MOTION_TRIGGER.ANGRY ); }
			if( Input.GetKeyDown( KeyCode.V ) ) { SetMotionTrigger( MOTION_TRIGGER.BLOW_START ); }
			if( Input.GetKeyDown( KeyCode.B ) ) { SetMotionTrigger( MOTION_TRIGGER.BLOW_BOUND ); }
			if( Input.GetKeyDown( KeyCode.N ) ) { SetMotionTrigger( MOTION_TRIGGER.SHOCK ); }
			if( Input.GetKeyDown( KeyCode.M ) ) { SetMotionTrigger( MOTION_TRIGGER.DEATH ); }
			if( Input.GetKeyDown( KeyCode.A ) ) { SetMotionTrigger( MOTION_TRIGGER.DAMAGE ); }
			if( Input.GetKeyDown( KeyCode.S ) ) { SetMotionTrigger( MOTION_TRIGGER.DAMAGE_TIRED ); }

			// The facing is set before the turn trigger fires; left takes priority if both buttons
			// fire in the same frame.
			if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.L1, InputManager.PadID.PAD_1, false ) == true )
			{
				SetMotionState_Face( FACE.LEFT, false );
				SetMotionTrigger( MOTION_TRIGGER.TURN_L );
			}
			else if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.R1, InputManager.PadID.PAD_1, false ) == true )
			{
				SetMotionState_Face( FACE.RIGHT, false );
				SetMotionTrigger( MOTION_TRIGGER.TURN_R );
			}

			if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.SKILL, InputManager.PadID.PAD_1, false ) == true ) { SetMotionTrigger( MOTION_TRIGGER.ATTACK1 ); }
			if( Input.GetKeyDown( KeyCode.D ) ) { SetMotionTrigger( MOTION_TRIGGER.PRE_ATTACK2 ); }
			if( Input.GetKeyDown( KeyCode.F ) ) { SetMotionTrigger( MOTION_TRIGGER.ATTACK2 ); }
			if( Input.GetKeyDown( KeyCode.G ) ) { SetMotionTrigger( MOTION_TRIGGER.POST_ATTACK2 ); }
			if( Input.GetKeyDown( KeyCode.H ) ) { SetMotionTrigger( MOTION_TRIGGER.PRE_ATTACK3 ); }
			if( Input.GetKeyDown( KeyCode.J ) ) { SetMotionTrigger( MOTION_TRIGGER.ATTACK3 ); }
			if( Input.GetKeyDown( KeyCode.K ) ) { SetMotionTrigger( MOTION_TRIGGER.POST_ATTACK3 ); }
			if( Input.GetKeyDown( KeyCode.Alpha6 ) ) { SetMotionTrigger( MOTION_TRIGGER.ATTACK4 ); }
			if( Input.GetKeyDown( KeyCode.W ) ) { SetMotionTrigger( MOTION_TRIGGER.HIT_UP ); }
			if( Input.GetKeyDown( KeyCode.E ) ) { SetMotionTrigger( MOTION_TRIGGER.HIT_DOWN ); }
			if( Input.GetKeyDown( KeyCode.T ) ) { SetMotionTrigger( MOTION_TRIGGER.HIT_LEFT ); }
			if( Input.GetKeyDown( KeyCode.Y ) ) { SetMotionTrigger( MOTION_TRIGGER.HIT_RIGHT ); }
			if( Input.GetKeyDown( KeyCode.U ) ) { SetMotionTrigger( MOTION_TRIGGER.TIRED ); }
			if( Input.GetKeyDown( KeyCode.I ) ) { SetMotionTrigger( MOTION_TRIGGER.DIZZY ); }
			if( Input.GetKeyDown( KeyCode.O ) ) { SetMotionTrigger( MOTION_TRIGGER.DAMAGE_DIZZY ); }
			// Pressing P starts the fake motion and sets the revival flag; releasing P ends it.
			// The next aura change then uses the revival variant.
			if( Input.GetKeyDown( KeyCode.P ) ) { SetMotionTrigger( MOTION_TRIGGER.FAKE_START ); }
			if( Input.GetKeyUp( KeyCode.P ) ) { SetMotionTrigger( MOTION_TRIGGER.FAKE_END ); }
			if( Input.GetKeyDown( KeyCode.Alpha1 ) ) { SetMotionTrigger( MOTION_TRIGGER.PRE_ATTACK5 ); }
			if( Input.GetKeyDown( KeyCode.Alpha2 ) ) { SetMotionTrigger( MOTION_TRIGGER.ATTACK5 ); }
			if( Input.GetKeyDown( KeyCode.Alpha3 ) ) { SetMotionTrigger( MOTION_TRIGGER.POST_ATTACK5 ); }
			if( Input.GetKeyDown( KeyCode.Alpha4 ) ) { SetMotionTrigger( MOTION_TRIGGER.ATTACK6 ); }
			if( Input.GetKeyDown( KeyCode.Alpha5 ) ) { SetMotionTrigger( MOTION_TRIGGER.AREA_START ); }
			if( Input.GetKeyDown( KeyCode.Alpha6 ) ) { SetMotionTrigger( MOTION_TRIGGER.BOSS_START ); }
		}
	}
}
