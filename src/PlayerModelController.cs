using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX
{
	/// <summary>
	/// Model controller for the player characters. It passes the movement state to the animator,
	/// fires the player's triggers, shows the equipped skill's parts and drives the invincible and
	/// revival blink through the material flags.
	/// </summary>
	public class PlayerModelController : ModelController
	{
		/// <summary>
		/// Parts shown only while the matching skill is equipped, indexed by SKILL_KIND. Missing
		/// entries are skipped.
		/// </summary>
		[SerializeField]
		private GameObject[] _skillObjects;

		private List<Material> _stateMaterials;

		private bool _immortal = false;
		private bool _restitution = false;

		protected override void Child_Awake()
		{
			// Renderer.materials gives per-renderer instances, so the flags below change only this
			// model. Only materials that have both flags are kept.
			_stateMaterials = new List<Material>();
			foreach( Renderer r in GetComponentsInChildren<Renderer>( true ) )
			{
				foreach( Material m in r.materials )
				{
					if( m != null && m.HasProperty( _hashMatIfImmortal ) && m.HasProperty( _hashMatIfReturnImmortal ) )
					{
						_stateMaterials.Add( m );
					}
				}
			}
		}

		protected override void Child_ResetMotion()
		{
			_immortal = false;
			_restitution = false;
			UpdateStateMaterials();
		}

		//kind
		protected override void Child_SetKind_Skill( SKILL_KIND e )
		{
			if( _skillObjects == null )
			{
				return;
			}
			for( int i = 0; i < _skillObjects.Length; i++ )
			{
				if( _skillObjects[ i ] != null )
				{
					_skillObjects[ i ].SetActive( i == ( int )e );
				}
			}
		}

		//immortal
		protected override void Child_SetMotionState_Immortal( bool b )
		{
			_immortal = b;
			UpdateStateMaterials();
		}

		//restitution (invincible time after a revival)
		protected override void Child_SetMotionState_Restitution( bool b )
		{
			_restitution = b;
			UpdateStateMaterials();
		}

		//velocity
		protected override void Child_SetMotionState_VelocityX( float f )
		{
			_animator.SetFloat( _hashVelocityXFloat, f );
		}

		protected override void Child_SetMotionState_VelocityY( float f )
		{
			_animator.SetFloat( _hashVelocityYFloat, f );
		}

		//ground
		protected override void Child_SetMotionState_Ground( bool b )
		{
			_animator.SetBool( _hashIsGroundBool, b );
		}

		//squat
		protected override void Child_SetMotionState_Squat( bool b )
		{
			_animator.SetBool( _hashIsSquatBool, b );
		}

		//pushing
		protected override void Child_SetMotionState_Pushing( bool b )
		{
			_animator.SetBool( _hashIsPushingBool, b );
		}

		//motion trigger
		protected override void Child_SetMotionTrigger( MOTION_TRIGGER e )
		{
			// Moves made during play only set the trigger: PlayerObject never waits on them, and a
			// wait left armed by one would hold up the next scripted wait.
			switch( e )
			{
				case MOTION_TRIGGER.IDLE:			_animator.SetTrigger( _hashIdleTrigger ); break;
				case MOTION_TRIGGER.JUMP:			_animator.SetTrigger( _hashJumpNormalTrigger ); break;
				case MOTION_TRIGGER.JUMP_BUBBLE:	_animator.SetTrigger( _hashJumpBubbleTrigger ); break;
				case MOTION_TRIGGER.CRUSH_BUBBLE:	_animator.SetTrigger( _hashCrushBubbleTrigger ); break;
				case MOTION_TRIGGER.ATTACK1:		_animator.SetTrigger( _hashAttackBubbleTrigger ); break;
				case MOTION_TRIGGER.DASH:			_animator.SetTrigger( _hashDashTrigger ); break;

				// Scripted motions: PlayerObject and the entry screens wait for these to finish.
				case MOTION_TRIGGER.APPEAR:
					SetMotionState_Face( FACE.FRONT, true );
					TriggerWithMotionWait( _hashAppearTrigger );
					break;
				case MOTION_TRIGGER.TRANSPORT:			TriggerWithMotionWait( _hashTransportTrigger ); break;
				case MOTION_TRIGGER.TRANSPORT_DEATH:	TriggerWithMotionWait( _hashTransportDeathTrigger ); break;
				case MOTION_TRIGGER.DEATH:				TriggerWithMotionWait( _hashDeathTrigger ); break;
				case MOTION_TRIGGER.SHOCK:				TriggerWithMotionWait( _hashShockTrigger ); break;
				case MOTION_TRIGGER.WRAPPED:			TriggerWithMotionWait( _hashWrappedTrigger ); break;
				case MOTION_TRIGGER.ESCAPE:				TriggerWithMotionWait( _hashEscapeTrigger ); break;
				case MOTION_TRIGGER.JOY:				TriggerWithMotionWait( _hashJoyTrigger ); break;
				case MOTION_TRIGGER.CHOICE:				TriggerWithMotionWait( _hashChoiceTrigger ); break;
				case MOTION_TRIGGER.WAITING:			TriggerWithMotionWait( _hashWaitingTrigger ); break;
				case MOTION_TRIGGER.ENTRY1:				TriggerWithMotionWait( _hashEntry1Trigger ); break;
				case MOTION_TRIGGER.ENTRY2:				TriggerWithMotionWait( _hashEntry2Trigger ); break;
				case MOTION_TRIGGER.ENTRY3:				TriggerWithMotionWait( _hashEntry3Trigger ); break;
				case MOTION_TRIGGER.WORLD_APPEAR:		TriggerWithMotionWait( _hashWorldAppearTrigger ); break;
			}
		}

		/// <summary>
		/// Invincible mode and the revival time are separate flags in the shader.
		/// </summary>
		private void UpdateStateMaterials()
		{
			if( _stateMaterials == null )
			{
				return;
			}
			foreach( Material m in _stateMaterials )
			{
				m.SetFloat( _hashMatIfImmortal, _immortal ? 1.0f : 0.0f );
				m.SetFloat( _hashMatIfReturnImmortal, _restitution ? 1.0f : 0.0f );
			}
		}
	}
}
