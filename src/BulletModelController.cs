/*
 * Drives the bullet model's Animator. An HP ratio is forwarded as a float only when the serialized
 * _hasHP flag is set. APPEAR, HIT, HIT_LEFT and HIT_RIGHT each become one trigger hash for
 * TriggerWithMotionWait. Child_UpdateDebug feeds pad 1 input back through SetMotionTriggerWithFace
 * and SetMotionTrigger so these paths can be tested.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;


namespace LORNEREX
{
//バレットモデルコントローラ
public class BulletModelController : ModelController
{

    /// <summary>
    /// Set in the Inspector. While it is false, HP updates are dropped and the HP float is never
    /// written.
    /// </summary>
    [SerializeField]
    private bool _hasHP = false;

    //HP
    protected override void Child_SetMotionState_HP( float ratio, bool reset )
    {
        if( _hasHP == true )
        {
            // The reset argument is not read here; only the ratio is passed on, unchanged.
            _animator.SetFloat( _hashHPFloat, ratio );
        }
    }

    //motion trigger
    protected override void Child_SetMotionTrigger( MOTION_TRIGGER e )
    {
        //出現
        if( e == MOTION_TRIGGER.APPEAR )
        {
            // Any MOTION_TRIGGER value outside these four branches matches nothing and leaves the
            // Animator untouched.
            TriggerWithMotionWait( _hashAppearTrigger );
        }

        //ヒット
        else if( e == MOTION_TRIGGER.HIT )
        {
            TriggerWithMotionWait( _hashHitTrigger );
        }
        
        //左ヒット
        else if( e == MOTION_TRIGGER.HIT_LEFT )
        {
            TriggerWithMotionWait( _hashHitLTrigger );
        }
        
        //右ヒット
        else if( e == MOTION_TRIGGER.HIT_RIGHT )
        {
            TriggerWithMotionWait( _hashHitRTrigger );
        }
    }
    
    //debug update
    protected override void Child_UpdateDebug()
    { 
        //左右同時押しでなければ出現
        if( ( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.LEFT, InputManager.PadID.PAD_1 ) == false ) || ( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1 ) == false ) )
        {
            // The outer test is false only when LEFT and RIGHT both trigger in the same frame, so
            // that case spawns nothing. Otherwise LEFT is checked first and gives FACE.LEFT, and
            // RIGHT gives FACE.RIGHT.
            if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.LEFT, InputManager.PadID.PAD_1 ) == true )
            {
                SetMotionTriggerWithFace( MOTION_TRIGGER.APPEAR, FACE.LEFT, true );
            }
            else if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1 ) == true )
            {
                SetMotionTriggerWithFace( MOTION_TRIGGER.APPEAR, FACE.RIGHT, true );
            }
        }
        
        //ヒット
        if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.SHOT, InputManager.PadID.PAD_1 ) == true )
        {
            // SHOT, L1 and R1 are separate ifs, so presses in one frame each send their hit
            // trigger in turn.
            SetMotionTrigger( MOTION_TRIGGER.HIT );
        }
        
        //左ヒット
        if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.L1, InputManager.PadID.PAD_1 ) == true )
        {
            SetMotionTrigger( MOTION_TRIGGER.HIT_LEFT );
        }
        
        //右ヒット
        if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.R1, InputManager.PadID.PAD_1 ) == true )
        {
            SetMotionTrigger( MOTION_TRIGGER.HIT_RIGHT );
        }
    }
}//end of class

}//end of namespace
