/*
 * A base component for animated game models. It looks up animator parameter and shader property
 * IDs once for all instances, tracks which way the model faces, and can wait for a triggered
 * animation to finish playing. Awake finds the Animator and AnimationEvent components, registers
 * the animation-event listener, runs the subclass setup and then resets the motion. Each Update
 * turns or mirrors the model to match the stored face while the stage is not paused, then advances
 * the motion wait through three stages: the trigger is used up, the transition ends, and the clip
 * finishes. Most setters only forward to protected virtual Child_ hooks, which do nothing until a
 * subclass overrides them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace LORNEREX
{
	/// <summary>
	/// Subclasses add their behaviour through the Child_ hooks. The base class owns the facing
	/// state, the motion-wait state and the listener registration.
	/// </summary>
	public class ModelController : PoolableObject, IPausableObject
	{
		
/// <summary>
/// Facing directions read by Update: FRONT gives yaw 0, LEFT and RIGHT give plus or minus
/// _rotateLimit, and HLEFT and HRIGHT give half of that.
/// </summary>
public enum FACE
		{
			FRONT = 0,
			LEFT = 1,
			RIGHT = 2,
			HLEFT = 3,
			HRIGHT = 4,

		}

/// <summary>
/// Aura states passed to the subclass hook. The level number in each name goes down as the numeric
/// value goes up, so LV_3 is 1 and LV_1 is 3.
/// </summary>
public enum AURA
		{
			DISABLE = 0,
			LV_3 = 1,
			LV_2 = 2,
			LV_1 = 3,
		}

		/// <summary>
		/// Yaw in degrees for a full LEFT turn. RIGHT uses the negative value and the H faces use
		/// half, so the default 90 gives 90, -90, 45 and -45.
		/// </summary>
		[SerializeField]
		private float _rotateLimit = 90;

		/// <summary>
		/// A static guard shared by every instance, so the string-to-ID lookups in Awake run only
		/// once per process.
		/// </summary>
		protected static bool _hash = false;
		/// <summary>
		/// Each of these IDs stays 0 until the first Awake of any ModelController fills it in.
		/// </summary>
		protected static int _hashIdleTrigger = 0;
		protected static int _hashAppearTrigger = 0;
		protected static int _hashDisappearTrigger = 0;
		protected static int _hashIsVibrateBool = 0;
		protected static int _hashPushLTrigger = 0;
		protected static int _hashPushRTrigger = 0;
		protected static int _hashHopTrigger = 0;
		protected static int _hashHitTrigger = 0;
		protected static int _hashHitUTrigger = 0;
		protected static int _hashHitDTrigger = 0;
		protected static int _hashHitLTrigger = 0;
		protected static int _hashHitRTrigger = 0;
		protected static int _hashBreakTrigger = 0;
		protected static int _hashBreakBigTrigger = 0;
		protected static int _hashNextTrigger = 0;
		protected static int _hashVelocityXFloat = 0;
		protected static int _hashVelocityYFloat = 0;
		protected static int _hashIsGroundBool = 0;
		protected static int _hashIsFlyingBool = 0;
		protected static int _hashIsSquatBool = 0;
		protected static int _hashIsPushingBool = 0;
		protected static int _hashJumpNormalTrigger = 0;
		protected static int _hashJumpBubbleTrigger = 0;
		protected static int _hashCrushBubbleTrigger = 0;
		protected static int _hashDeathTrigger = 0;
		protected static int _hashDeathLTrigger = 0;
		protected static int _hashDeathRTrigger = 0;
		protected static int _hashTransportDeathTrigger = 0;
		protected static int _hashTransportTrigger = 0;
		protected static int _hashWrappedTrigger = 0;
		protected static int _hashEscapeTrigger = 0;
		protected static int _hashAngryTrigger = 0;
		protected static int _hashBlowStartTrigger = 0;
		protected static int _hashBlowBoundTrigger = 0;
		protected static int _hashShockTrigger = 0;
		protected static int _hashAttackBubbleTrigger = 0;
		protected static int _hashTurnLTrigger = 0;
		protected static int _hashTurnRTrigger = 0;
		protected static int _hashJumpTrigger = 0;
		protected static int _hashPreAttack1Trigger = 0;
		protected static int _hashPreAttack2Trigger = 0;
		protected static int _hashPreAttack3Trigger = 0;
		protected static int _hashPreAttack4Trigger = 0;
		protected static int _hashPreAttack5Trigger = 0;
		protected static int _hashPreAttack6Trigger = 0;
		protected static int _hashAttack1Trigger = 0;
		protected static int _hashAttack2Trigger = 0;
		protected static int _hashAttack3Trigger = 0;
		protected static int _hashAttack4Trigger = 0;
		protected static int _hashAttack5Trigger = 0;
		protected static int _hashAttack6Trigger = 0;
		protected static int _hashPostAttack1Trigger = 0;
		protected static int _hashPostAttack2Trigger = 0;
		protected static int _hashPostAttack3Trigger = 0;
		protected static int _hashPostAttack4Trigger = 0;
		protected static int _hashPostAttack5Trigger = 0;
		protected static int _hashPostAttack6Trigger = 0;
		protected static int _hashGetTrigger = 0;
		protected static int _hashDamageTrigger = 0;
		protected static int _hashDamageTiredTrigger = 0;
		protected static int _hashDamageDizzyTrigger = 0;
		protected static int _hashBoundTrigger = 0;
		protected static int _hashTiredTrigger = 0;
		protected static int _hashDizzyTrigger = 0;
		protected static int _hashFakeStartTrigger = 0;
		protected static int _hashFakeEndTrigger = 0;
		protected static int _hashDashTrigger = 0;
		protected static int _hashChoiceTrigger = 0;
		protected static int _hashWaitingTrigger = 0;
		protected static int _hashJoyTrigger = 0;
		protected static int _hashEntry1Trigger = 0;
		protected static int _hashEntry2Trigger = 0;
		protected static int _hashEntry3Trigger = 0;
		protected static int _hashAreaStartTrigger = 0;
		protected static int _hashBossStartTrigger = 0;
		protected static int _hashWorldAppearTrigger = 0;
		protected static int _hashAreaSpawnTrigger = 0;
		protected static int _hashHPFloat = 0;
		protected static int _hashChallengeBool = 0;
		protected static int _hashDamageInt = 0;
		protected static int _hashMatTexture = 0;
		protected static int _hashMatIfReturnImmortal = 0;
		protected static int _hashMatIfImmortal = 0;
		protected static int _hashMatTintColorIntencity = 0;
		protected static int _hashMatBurntColorIntencity = 0;
		protected static int _hashMatFlashFader = 0;
		
/// <summary>
/// A copy of the animator's parameter list taken in Awake. ResetTriggers walks this list rather
/// than asking the animator again.
/// </summary>
protected List< AnimatorControllerParameter > _parameters = new List< AnimatorControllerParameter >();

/// <summary>
/// Stays null when the GameObject has no Animator; every animator call below is guarded against
/// that.
/// </summary>
protected Animator _animator;
protected AnimationEvent _animationEvent;

/// <summary>
/// True from TriggerWithMotionWait until Update sees the clip finish. IsMotionWait and
/// GetMotionWaitTrigger report it.
/// </summary>
private bool _motionWait = false;
/// <summary>
/// First wait stage: a non-zero hash means the trigger has not been seen as used up yet.
/// </summary>
private int _motionWaitTriggerHash = 0;
/// <summary>
/// Second wait stage: true while Update still waits for the animator's layer-0 transition to end.
/// </summary>
private bool _motionWaitTrandition = false;
/// <summary>
/// The highest normalized time seen in the third stage. If a later frame reads a smaller value, the
/// clip has wrapped or a new state has started.
/// </summary>
private float _motionWaitNTime = 0;
/// <summary>
/// The last trigger passed to SetMotionTrigger. It is returned only while a wait is active.
/// </summary>
private MOTION_TRIGGER _motionTrigger = MOTION_TRIGGER.NULL;

/// <summary>
/// The face requested by the caller. It does nothing until Update applies it on a frame when the
/// stage is not paused.
/// </summary>
private FACE _face = FACE.FRONT;
/// <summary>
/// A one-shot request to snap to the face instead of easing towards it. Update clears it after
/// applying it.
/// </summary>
private bool _faceImmediate = false;
/// <summary>
/// Set by SetMotionState_Angry. Listener uses it to choose how many angry effects to play.
/// </summary>
protected uint _angry;

/// <summary>
/// Turn rate used as the Slerp factor per second. At 0 the model turns only on immediate face
/// changes.
/// </summary>
[SerializeField]
private float _rotateSpeed;
/// <summary>
/// When true the model is never rotated; it is mirrored on X for the left faces instead.
/// </summary>
[SerializeField]
private bool _rotateBillboard;
/// <summary>
/// Only returned by SuspendTransform; this class does nothing else with it.
/// </summary>
[SerializeField]
private Transform _suspendTransform;
/// <summary>
/// Only reported by IsCombinable.
/// </summary>
[SerializeField]
private bool _combinable;
[SerializeField]
private bool _debug;
[SerializeField]
private bool _debugMotion;

/// <summary>
/// Handles animation events. For an ANGRY event it plays one effect when _angry is 1, two effects
/// when it is 2, and none for any other value; every event is then passed to Child_Listener.
/// </summary>
void Listener( AnimationEvent.ActionInfo info )
{
	if( info._actionType == AnimationEvent.ACTION_TYPE.ANGRY )
	{
		if( _animationEvent )
		{
			if( _angry == 1 )
			{
				_animationEvent.PlayEffect( "enemy_angry", EffectManager.PLAY_ID.PLAY_ID_1 );
			}
			else if( _angry == 2 )
			{
				_animationEvent.PlayEffect( "enemy_angry", EffectManager.PLAY_ID.PLAY_ID_1 );
				_animationEvent.PlayEffect( "enemy_angry_2", EffectManager.PLAY_ID.PLAY_ID_1 );
			}
		}
	}

	// Runs for every action type, including ANGRY, so subclasses see all events.
	Child_Listener( info );
}

/// <summary>
/// Unity calls this once per instance before Start. The order inside matters, because ResetMotion
/// calls subclass hooks that may rely on Child_Awake.
/// </summary>
void Awake()
{
	// The IDs do not depend on the instance, so the first Awake in the process computes them and
	// later instances skip this block.
	if( !_hash )
	{
		_hashIdleTrigger = Animator.StringToHash( "idleTrigger" );
		_hashAppearTrigger = Animator.StringToHash( "appearTrigger" );
		_hashDisappearTrigger = Animator.StringToHash( "disappearTrigger" );
		_hashIsVibrateBool = Animator.StringToHash( "isVibrateBool" );
		_hashPushLTrigger = Animator.StringToHash( "pushLTrigger" );
		_hashPushRTrigger = Animator.StringToHash( "pushRTrigger" );
		_hashHopTrigger = Animator.StringToHash( "hopTrigger" );
		_hashHitTrigger = Animator.StringToHash( "hitTrigger" );
		_hashHitUTrigger = Animator.StringToHash( "hitUTrigger" );
		_hashHitDTrigger = Animator.StringToHash( "hitDTrigger" );
		_hashHitLTrigger = Animator.StringToHash( "hitLTrigger" );
		_hashHitRTrigger = Animator.StringToHash( "hitRTrigger" );
		_hashBreakTrigger = Animator.StringToHash( "breakTrigger" );
		_hashBreakBigTrigger = Animator.StringToHash( "breakBigTrigger" );
		_hashNextTrigger = Animator.StringToHash( "nextTrigger" );
		_hashVelocityXFloat = Animator.StringToHash( "velocityXFloat" );
		_hashVelocityYFloat = Animator.StringToHash( "velocityYFloat" );
		_hashIsGroundBool = Animator.StringToHash( "isGroundBool" );
		_hashIsFlyingBool = Animator.StringToHash( "isFlyingBool" );
		_hashIsSquatBool = Animator.StringToHash( "isSquatBool" );
		_hashIsPushingBool = Animator.StringToHash( "isPushingBool" );
		_hashJumpNormalTrigger = Animator.StringToHash( "jumpNormalTrigger" );
		_hashJumpBubbleTrigger = Animator.StringToHash( "jumpBubbleTrigger" );
		_hashCrushBubbleTrigger = Animator.StringToHash( "crushBubbleTrigger" );
		_hashDeathTrigger = Animator.StringToHash( "deathTrigger" );
		_hashDeathLTrigger = Animator.StringToHash( "deathLTrigger" );
		_hashDeathRTrigger = Animator.StringToHash( "deathRTrigger" );
		_hashTransportDeathTrigger = Animator.StringToHash( "transportDeathTrigger" );
		_hashTransportTrigger = Animator.StringToHash( "transportTrigger" );
		_hashWrappedTrigger = Animator.StringToHash( "wrappedTrigger" );
		_hashEscapeTrigger = Animator.StringToHash( "escapeTrigger" );
		_hashAngryTrigger = Animator.StringToHash( "angryTrigger" );
		_hashBlowStartTrigger = Animator.StringToHash( "blowStartTrigger" );
		_hashBlowBoundTrigger = Animator.StringToHash( "blowBoundTrigger" );
		_hashShockTrigger = Animator.StringToHash( "shockTrigger" );
		_hashAttackBubbleTrigger = Animator.StringToHash( "attackBubbleTrigger" );
		_hashTurnLTrigger = Animator.StringToHash( "turnLTrigger" );
		_hashTurnRTrigger = Animator.StringToHash( "turnRTrigger" );
		_hashJumpTrigger = Animator.StringToHash( "jumpTrigger" );
		_hashPreAttack1Trigger = Animator.StringToHash( "preAttack1Trigger" );
		_hashPreAttack2Trigger = Animator.StringToHash( "preAttack2Trigger" );
		_hashPreAttack3Trigger = Animator.StringToHash( "preAttack3Trigger" );
		_hashPreAttack4Trigger = Animator.StringToHash( "preAttack4Trigger" );
		_hashPreAttack5Trigger = Animator.StringToHash( "preAttack5Trigger" );
		_hashPreAttack6Trigger = Animator.StringToHash( "preAttack6Trigger" );
		_hashAttack1Trigger = Animator.StringToHash( "attack1Trigger" );
		_hashAttack2Trigger = Animator.StringToHash( "attack2Trigger" );
		_hashAttack3Trigger = Animator.StringToHash( "attack3Trigger" );
		_hashAttack4Trigger = Animator.StringToHash( "attack4Trigger" );
		_hashAttack5Trigger = Animator.StringToHash( "attack5Trigger" );
		_hashAttack6Trigger = Animator.StringToHash( "attack6Trigger" );
		_hashPostAttack1Trigger = Animator.StringToHash( "postAttack1Trigger" );
		_hashPostAttack2Trigger = Animator.StringToHash( "postAttack2Trigger" );
		_hashPostAttack3Trigger = Animator.StringToHash( "postAttack3Trigger" );
		_hashPostAttack4Trigger = Animator.StringToHash( "postAttack4Trigger" );
		_hashPostAttack5Trigger = Animator.StringToHash( "postAttack5Trigger" );
		_hashPostAttack6Trigger = Animator.StringToHash( "postAttack6Trigger" );
		_hashGetTrigger = Animator.StringToHash( "getTrigger" );
		_hashDamageTrigger = Animator.StringToHash( "damageTrigger" );
		_hashDamageTiredTrigger = Animator.StringToHash( "damageTiredTrigger" );
		_hashDamageDizzyTrigger = Animator.StringToHash( "damageDizzyTrigger" );
		_hashBoundTrigger = Animator.StringToHash( "boundTrigger" );
		_hashTiredTrigger = Animator.StringToHash( "tiredTrigger" );
		_hashDizzyTrigger = Animator.StringToHash( "dizzyTrigger" );
		_hashFakeStartTrigger = Animator.StringToHash( "fakeStartTrigger" );
		_hashFakeEndTrigger = Animator.StringToHash( "fakeEndTrigger" );
		_hashDashTrigger = Animator.StringToHash( "dashTrigger" );
		_hashChoiceTrigger = Animator.StringToHash( "choiceTrigger" );
		_hashWaitingTrigger = Animator.StringToHash( "waitingTrigger" );
		_hashJoyTrigger = Animator.StringToHash( "joyTrigger" );
		_hashEntry1Trigger = Animator.StringToHash( "entry1Trigger" );
		_hashEntry2Trigger = Animator.StringToHash( "entry2Trigger" );
		_hashEntry3Trigger = Animator.StringToHash( "entry3Trigger" );
		_hashAreaStartTrigger = Animator.StringToHash( "areaStartTrigger" );
		_hashBossStartTrigger = Animator.StringToHash( "bossStartTrigger" );
		_hashWorldAppearTrigger = Animator.StringToHash( "worldAppearTrigger" );
		_hashAreaSpawnTrigger = Animator.StringToHash( "areaSpawnTrigger" );
		_hashHPFloat = Animator.StringToHash( "hpFloat" );
		_hashChallengeBool = Animator.StringToHash( "challengeBool" );
		_hashDamageInt = Animator.StringToHash( "damageInt" );
		_hashMatTexture = Shader.PropertyToID( "_Texture" );
		_hashMatIfReturnImmortal = Shader.PropertyToID( "_ifReturnImmortal" );
		_hashMatIfImmortal = Shader.PropertyToID( "_ifImmortal" );
		_hashMatTintColorIntencity = Shader.PropertyToID( "_TintColorIntencity" );
		_hashMatBurntColorIntencity = Shader.PropertyToID( "_BurntColorIntencity" );
		_hashMatFlashFader = Shader.PropertyToID( "_FlashFader" );
		_hash = true;
	}
	_animator = GetComponent< Animator >();
	if( _animator )
	{
		AnimatorCullingMode mode = _animator.cullingMode;
	}

	// Clearing first means a second Awake (for example on a reused object) does not add the
	// parameters twice.
	_parameters.Clear();
	if( _animator )
	{
		_parameters.AddRange( _animator.parameters );
	}
	// Can be null. In that case AddActionListener below does nothing and Listener never receives
	// events.
	_animationEvent = GetComponent< AnimationEvent >();
	AddActionListener( Listener );

	// Runs after the components are found and before ResetMotion, so a subclass can prepare what
	// its Child_ reset hooks need.
	Child_Awake();

	// Puts every motion state back to its default, including an immediate FRONT face that the
	// first unpaused Update applies.
	ResetMotion();
}
void Start()
{
	Child_Start();
}
void OnDisable()
{
	Child_OnDisable();
}
/// <summary>
/// Runs three steps in a fixed order each frame: debug hook, facing, then motion wait, with
/// Child_Update last. Facing is skipped while a StageManager exists and reports pause; the motion
/// wait keeps advancing even during pause.
/// </summary>
void Update()
{
	if( _debug )
	{
		Child_UpdateDebug();
	}
	{
		// With no StageManager present the model is treated as not paused.
		if( !Singleton< StageManager >.IsExist() || !Singleton< StageManager >.Instance.IsPause() )
		{
			//回転モデル系
			if( !_rotateBillboard )
			{
				// With _rotateSpeed at 0 (see DisableAutoRotation), only an immediate face request
				// changes the rotation.
				if( ( _rotateSpeed > 0 ) || _faceImmediate )
				{
					// FRONT, and any face not listed below, keeps yaw 0.
					float rotlimit = 0;
					if( _face == FACE.LEFT )
					{
						rotlimit = _rotateLimit;
					}
					else if( _face == FACE.RIGHT )
					{
						rotlimit = -_rotateLimit;
					}
					else if( _face == FACE.HLEFT )
					{
						rotlimit = _rotateLimit/2;
					}
					else if( _face == FACE.HRIGHT )
					{
						rotlimit = -_rotateLimit/2;
					}
					// Half turns use double speed, so they cover half the angle at twice the rate.
					float rotatespeed = ( _face == FACE.HLEFT || _face == FACE.HRIGHT ) ? _rotateSpeed*2 : _rotateSpeed;
					// Slerp moves the rotation by a fraction rotatespeed*deltaTime of the
					// remaining angle. With speed 5 at 60 fps that is about 0.083 per frame, which
					// gives an easing curve; Quaternion.Slerp clamps the factor to 1.
					if( !_faceImmediate )
					{
						transform.localRotation = Quaternion.Slerp( transform.localRotation,
							Quaternion.Euler( 0, rotlimit, 0 ),
							rotatespeed * Time.deltaTime );
					}
					else
					{
						// Snaps straight to the target yaw in a single frame.
						transform.localRotation = Quaternion.Euler( 0, rotlimit, 0 );
					}
				}
			}
			//常に向き合わせ系
			else
			{
				// Mirroring on X stands in for a left turn. This sets the whole local scale to
				// unit size with only the X sign changed.
				if( _face == FACE.LEFT || _face == FACE.HLEFT )
				{
					transform.localScale = new Vector3( -1, 1, 1 );
				}
				else
				{
					transform.localScale = new Vector3( 1, 1, 1 );
				}
			}
			// Cleared only on frames that are not paused, so an immediate request made during
			// pause takes effect on the first unpaused frame.
			_faceImmediate = false;
		}
	}

	{
		// Advances at most one wait stage per frame, checking them in order: trigger, then
		// transition, then clip time.
		if( _animator && _motionWait )
		{
			// Reads layer 0 only, so waits ignore any other animator layers.
			AnimatorStateInfo stateinfo = _animator.GetCurrentAnimatorStateInfo( 0 );
			string debugstr = "";
			// Builds a diagnostic line with the current clips, the transition flag, the state hash
			// and the normalized time.
			if( _debugMotion )
			{
				debugstr = "<color=cyan>MotionWait Update (" + gameObject.name + ")  :  ";
				foreach( AnimatorClipInfo cinfo in _animator.GetCurrentAnimatorClipInfo( 0 ) )
				{
					debugstr += cinfo.clip.name + "  ";
				}
				debugstr += _animator.IsInTransition( 0 ).ToString() + "  ";
				debugstr += stateinfo.fullPathHash + "  ";
				debugstr += stateinfo.normalizedTime + "  ";
			}
			int motok = 0;
			// Stage 1: GetBool on a trigger stays true until the animator uses the trigger, so the
			// wait holds until it reads false.
			if( _motionWaitTriggerHash != 0 )
			{
				// Once the trigger is used up, the hash is cleared so the transition stage runs
				// from the next frame on.
				if( !_animator.GetBool( _motionWaitTriggerHash ) )
				{
					_motionWaitTriggerHash = 0;
					motok = 1;
				}
				else
				{
					motok = 2;
				}
			}
			else if( _motionWaitTrandition )
			{
				// Stage 2: holds while layer 0 is blending between states.
				if( !_animator.IsInTransition( 0 ) )
				{
					_motionWaitTrandition = false;
					motok = 3;
				}
				else
				{
					motok = 4;
				}
			}
			else
			{
				// Stage 3 ends when the clip reaches its end (1.0), or when time drops below the
				// last value seen, which means a looping clip wrapped or another state began. For
				// example, 0.2, 0.6 then 1.0 ends on 1.0, and 0.9 then 0.05 ends on 0.05.
				if( ( stateinfo.normalizedTime >= 1 )
				 || ( stateinfo.normalizedTime < _motionWaitNTime ) )
				{
					_motionWait = false;
					motok = 5;
				}
				else
				{
					// Stores the latest time so the next frame can detect a wrap.
					_motionWaitNTime = stateinfo.normalizedTime;
					motok = 6;
				}
			}
			// Codes 1, 3 and 5 mean a stage finished; 2, 4 and 6 mean it is still waiting.
			if( _debugMotion )
			{
				if( motok == 1 )
				{
					debugstr += "ok_trigger";
				}
				else if( motok == 2 )
				{
					debugstr += "wait_trigger";
				}
				else if( motok == 3 )
				{
					debugstr += "ok_transition";
				}
				else if( motok == 4 )
				{
					debugstr += "wait_transition";
				}
				else if( motok == 5 )
				{
					debugstr += "ok_motion";
				}
				else if( motok == 6 )
				{
					debugstr += "wait_motion";
				}
				else
				{
					debugstr += "---";
				}
				debugstr += "</color>";
			}
		}
	}

	Child_Update();
}

public void SetKind_Skill( SKILL_KIND e )
{
	Child_SetKind_Skill( e );
}
public void SetKind_Enemy( ENEMY_KIND e )
{
	Child_SetKind_Enemy( e );
}
public void SetKind_Hard( bool b )
{
	Child_SetKind_Hard( b );
}
public void SetKind_Extend( EXTEND_KIND e )
{
	Child_SetKind_Extend( e );
}
public void SetKind_Stage( StageData stageData, int stageNo )
{
	Child_SetKind_Stage( stageData, stageNo );
}

public bool CheckTakeBullet()
{
	return Child_CheckTakeBullet();
}
public ModelController TakeBullet()
{
	return Child_TakeBullet();
}

/// <summary>
/// Resets only trigger parameters that are currently set, using the list captured in Awake. Bools,
/// floats and ints are left alone.
/// </summary>
public void ResetTriggers()
{
	if( _animator )
	{
		foreach( AnimatorControllerParameter parameter in _parameters )
		{
			if( parameter.type == AnimatorControllerParameterType.Trigger )
			{
				// For a trigger parameter, GetBool reports whether it is still pending.
				if( _animator.GetBool( parameter.nameHash ) )
				{
					_animator.ResetTrigger( parameter.nameHash );
				}
			}
		}
	}
}
/// <summary>
/// Clears pending triggers, then returns every motion state to its default through the setters,
/// which also reach the subclass hooks, and drops any active motion wait. Child_ResetMotion runs
/// last, so it can override these defaults.
/// </summary>
public void ResetMotion()
{
	ResetTriggers();

	SetMotionState_Any( false );
	SetMotionState_Any( 0 );
	SetMotionState_Any( 0,0 );
	SetMotionState_Any( (float)0f );

	SetMotionState_Restitution( false );
	SetMotionState_Immortal( false );
	SetMotionState_Aura( AURA.DISABLE );
	// A full HP ratio with the reset flag set, which the HP hook receives as the reset case.
	SetMotionState_HP( 1, true );
	SetMotionState_Angry( 0 );

	// The immediate flag makes the next unpaused Update snap to FRONT instead of easing.
	SetMotionState_Face( FACE.FRONT, true );
	SetMotionState_VelocityX( 0 );
	SetMotionState_VelocityY( 0 );
	SetMotionState_Ground( true );
	SetMotionState_Flying( false );
	SetMotionState_Squat( false );
	SetMotionState_Pushing( false );
	SetMotionState_Vibrate( false );

	{
		// Update skips the wait stages while this is false; the next TriggerWithMotionWait sets up
		// all the wait fields again.
		_motionWait = false;
	}

	Child_ResetMotion();
}
public void SetMotionState_Any( bool b )
{
	Child_SetMotionState_Any( b );
}
public void SetMotionState_Any( int i )
{
	Child_SetMotionState_Any( i );
}
public void SetMotionState_Any( int i, int j )
{
	Child_SetMotionState_Any( i,j );
}
public void SetMotionState_Any( float f )
{
	Child_SetMotionState_Any( f );
}
public void SetMotionState_Restitution( bool b )
{
	Child_SetMotionState_Restitution( b );
}
public void SetMotionState_Immortal( bool b )
{
	Child_SetMotionState_Immortal( b );
}
public void SetMotionState_Aura( AURA aura )
{
	Child_SetMotionState_Aura( aura );
}
public void SetMotionState_HP( float ratio, bool reset = false )
{
	Child_SetMotionState_HP( ratio, reset );
}
/// <summary>
/// _angry is stored before the hook runs, so the count is already in place for later ANGRY events.
/// </summary>
public void SetMotionState_Angry( uint i )
{
	_angry = i;
	Child_SetMotionState_Angry( i );
}
/// <summary>
/// Only records the request; Update turns or mirrors the model on its next unpaused frame.
/// </summary>
public void SetMotionState_Face( FACE face, bool immediate = false )
{
	_face = face;
	_faceImmediate = immediate;
}
public FACE GetFace()
{
	return _face;
}
public void SetMotionState_VelocityX( float f )
{
	Child_SetMotionState_VelocityX( f );
}
public void SetMotionState_VelocityY( float f )
{
	Child_SetMotionState_VelocityY( f );
}
public void SetMotionState_Ground( bool b )
{
	Child_SetMotionState_Ground( b );
}
public void SetMotionState_Flying( bool b )
{
	Child_SetMotionState_Flying( b );
}
public void SetMotionState_Squat( bool b )
{
	Child_SetMotionState_Squat( b );
}
public void SetMotionState_Pushing( bool b )
{
	Child_SetMotionState_Pushing( b );
}
public void SetMotionState_Vibrate( bool b )
{
	Child_SetMotionState_Vibrate( b );
}
/// <summary>
/// Records the trigger for GetMotionWaitTrigger, then lets the subclass decide how to play it. A
/// subclass can call TriggerWithMotionWait to start a wait.
/// </summary>
public void SetMotionTrigger( MOTION_TRIGGER e )
{
	if( _debugMotion )
	{
		string debugstr = "<color=cyan>SetMotionTrigger (" + gameObject.name + ")  :  " + e + "</color>";
	}
	
	_motionTrigger = e;
	
	Child_SetMotionTrigger( e );
}
/// <summary>
/// The face is set before the trigger, so the hook already sees the new face through GetFace.
/// </summary>
public void SetMotionTriggerWithFace( MOTION_TRIGGER e, FACE face, bool immediate = false )
{
	SetMotionState_Face( face, immediate );
	SetMotionTrigger( e );
}

/// <summary>
/// Sets the trigger and starts all three wait stages from the beginning. The time reference is 0,
/// so any first reading in stage 3 counts as progress. Does nothing without an Animator.
/// </summary>
protected void TriggerWithMotionWait( int triggerHash )
{
	if( _animator )
	{
		_animator.SetTrigger( triggerHash );
		
		_motionWait = true;
		_motionWaitTriggerHash = triggerHash;
		// The transition stage is checked only after the trigger stage clears.
		_motionWaitTrandition = true;
		_motionWaitNTime = 0;
		if( _debugMotion )
		{
			string debugstr = "<color=cyan>MotionWait Set (" + gameObject.name + ")  :  ";
			foreach( AnimatorClipInfo info in _animator.GetCurrentAnimatorClipInfo( 0 ) )
			{
				debugstr += info.clip.name + "  ";
			}
			debugstr += "set_trigger";
			debugstr += "</color>";
		}
	}
}
/// <summary>
/// Returns NULL whenever no wait is active, even if a trigger was set earlier.
/// </summary>
public MOTION_TRIGGER GetMotionWaitTrigger()
{
	if( !_motionWait )
	{
		return MOTION_TRIGGER.NULL;
	}
	return _motionTrigger;
}
public bool IsMotionWait()
{
	return _motionWait;
}
/// <summary>
/// A coroutine that yields one frame at a time until Update ends the wait. It finishes at once if
/// no wait is active.
/// </summary>
public IEnumerator IsMotionWaitE()
{
	while( IsMotionWait() )
	{
		yield return null;
	}
}

/// <summary>
/// Forwards to the AnimationEvent component; without one, the listener is silently not added.
/// </summary>
public void AddActionListener( UnityAction< AnimationEvent.ActionInfo > listener)
{
	if( _animationEvent )
	{
		_animationEvent.AddActionListener( listener );
	}
}
public void RemoveActionListener( UnityAction< AnimationEvent.ActionInfo > listener)
{
	if( _animationEvent )
	{
		_animationEvent.RemoveActionListener( listener );
	}
}
public AnimationEvent GetAnimationEvent()
{
	return _animationEvent;
}
public Transform SuspendTransform()
{
	return _suspendTransform;
}
/// <summary>
/// Setting the speed to 0 stops the eased turn in Update; immediate face requests still snap.
/// </summary>
public void DisableAutoRotation()
{
	_rotateSpeed = 0;
}
/// <summary>
/// At speed 0 the clip time stops advancing, so a wait in its clip stage does not end.
/// </summary>
public void SetAnimationSpeed( float f )
{
	if( _animator )
	{
		_animator.speed = f;
	}
}
public bool IsCombinable()
{
	return _combinable;
}

protected virtual void Child_Listener( AnimationEvent.ActionInfo info )
{
}

protected virtual void Child_Awake()
{
}

protected virtual void Child_Start()
{
}
protected virtual void Child_OnDisable()
{
}
protected virtual void Child_Update()
{
}

protected virtual void Child_SetKind_Skill( SKILL_KIND e )
{
}
protected virtual void Child_SetKind_Enemy( ENEMY_KIND e )
{
}
protected virtual void Child_SetKind_Hard( bool b )
{
}
protected virtual void Child_SetKind_Extend( EXTEND_KIND e )
{
}
protected virtual void Child_SetKind_Stage( StageData stageData, int stageNo )
{
}

/// <summary>
/// The base class never gives out bullets.
/// </summary>
protected virtual bool Child_CheckTakeBullet()
{
	return false;
}
/// <summary>
/// Returns null here; subclasses that return true from Child_CheckTakeBullet are expected to return
/// a model.
/// </summary>
protected virtual ModelController Child_TakeBullet()
{
	return null;
}

/// <summary>
/// Called last in ResetMotion, after the base defaults have gone through the other hooks.
/// </summary>
protected virtual void Child_ResetMotion()
{
}
protected virtual void Child_SetMotionState_Any( bool b )
{
}
protected virtual void Child_SetMotionState_Any( int i )
{
}
protected virtual void Child_SetMotionState_Any( int i, int j )
{
}
protected virtual void Child_SetMotionState_Any( float f )
{
}
protected virtual void Child_SetMotionState_Restitution( bool b )
{
}
protected virtual void Child_SetMotionState_Immortal( bool b )
{
}
protected virtual void Child_SetMotionState_Aura( AURA aura )
{
}
protected virtual void Child_SetMotionState_HP( float ratio, bool reset )
{
}
protected virtual void Child_SetMotionState_Angry( uint i )
{
}
protected virtual void Child_SetMotionState_VelocityX( float f )
{
}
protected virtual void Child_SetMotionState_VelocityY( float f )
{
}
protected virtual void Child_SetMotionState_Ground( bool b )
{
}
protected virtual void Child_SetMotionState_Flying( bool b )
{
}
protected virtual void Child_SetMotionState_Squat( bool b )
{
}
protected virtual void Child_SetMotionState_Pushing( bool b )
{
}
protected virtual void Child_SetMotionState_Vibrate( bool b )
{
}
protected virtual void Child_SetMotionTrigger( MOTION_TRIGGER e )
{
}
/// <summary>
/// Motion requests handed to Child_SetMotionTrigger. Values run from 1 in declaration order after
/// NULL.
/// </summary>
public enum MOTION_TRIGGER
{
	/// <summary>
	/// Means no trigger; GetMotionWaitTrigger returns it when no wait is active.
	/// </summary>
	NULL = 0,           

	IDLE,             
	APPEAR,           
	DISAPPEAR,        
	JUMP,             
	JUMP_BUBBLE,      
	CRUSH_BUBBLE,     
	DEATH,            
	TRANSPORT_DEATH,  
	TRANSPORT,        
	WRAPPED,          
	ESCAPE,           
	PRE_ATTACK1,      
	PRE_ATTACK2,      
	PRE_ATTACK3,      
	PRE_ATTACK4,      
	PRE_ATTACK5,      
	PRE_ATTACK6,      
	ATTACK1,          
	ATTACK2,          
	ATTACK3,          
	ATTACK4,          
	ATTACK5,          
	ATTACK6,          
	POST_ATTACK1,     
	POST_ATTACK2,     
	POST_ATTACK3,     
	POST_ATTACK4,     
	POST_ATTACK5,     
	POST_ATTACK6,     
	PUSHED_UP,        
	PUSHED_DOWN,      
	PUSHED_LEFT,      
	PUSHED_RIGHT,     
	JUMPED,           
	HIT,              
	HIT_UP,           
	HIT_DOWN,         
	HIT_LEFT,         
	HIT_RIGHT,        
	BREAK,            
	BREAK_BIG,        
	WRAP,             
	DAMAGE,           
	DAMAGE_TIRED,     
	DAMAGE_DIZZY,     
	SHOCK,            
	ANGRY,            
	BLOW_START,       
	BLOW_BOUND,       
	TURN_L,           
	TURN_R,           
	GET,              
	BOUND,            
	TIRED,            
	DIZZY,            
	FAKE_START,       
	FAKE_END,         
	DASH,             
	CHOICE,           
	WAITING,          
	JOY,              
	ENTRY1,           
	ENTRY2,           
	ENTRY3,           
	AREA_START,       
	BOSS_START,       
	WORLD_APPEAR,     
	AREA_SPAWN,       
}

protected virtual void Child_UpdateDebug()
{
}
    /// <summary>
    /// ポーズ
    /// </summary>
    public void Pause()
	{
		// Keeps the animator's controller state if the GameObject is disabled while paused. Resume
		// turns this off again.
		if( _animator )
		{
			_animator.keepAnimatorControllerStateOnDisable = true;
		}
	}
	
	/// <summary>
	/// ポーズ解除
	/// </summary>
	public void Resume()
	{
		// Brings back the default, where disabling the animator drops its controller state.
		if( _animator )
		{
			_animator.keepAnimatorControllerStateOnDisable = false;
		}
	}

}

}
