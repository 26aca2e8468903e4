/*
 * Drives the second enemy model. A serialized material array is chosen by enemy kind, and velocity
 * and grounded values are written straight to Animator parameters. An if-else chain turns each
 * handled MOTION_TRIGGER into one trigger hash for TriggerWithMotionWait. APPEAR, WRAPPED and
 * SHOCK first set the face to FRONT: APPEAR and SHOCK pass true, and WRAPPED passes false. JUMP
 * has its own trigger, and there are no turn cases. Child_UpdateDebug maps pad 1 and keyboard
 * input onto these calls.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;


namespace LORNEREX
{
//エネミー002 モデルコントローラ
public class Enemy002ModelController : ModelController
{
    /// <summary>
    /// Slot 0 holds the default look, slot 1 JUMP_W and slot 2 JUMP_H.
    /// </summary>
    [SerializeField]
    private Material[] _materials;
    
    //kind
    protected override void Child_SetKind_Enemy( ENEMY_KIND e )
    {
        int idx = 0;
        if( e == ENEMY_KIND.JUMP_W )
        {
            idx = 1;
        }
        else if( e == ENEMY_KIND.JUMP_H )
        {
            idx = 2;
        }
        
        // The array needs at least idx + 1 entries. With two materials, JUMP_H gives idx 2 and
        // Length 2 <= 2, so the method returns and the current materials stay.
        if( _materials == null || _materials.Length <= idx )
        {
            return;
        }

        gameObject.ReplaceMaterials( "__base_", _materials[idx] );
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
    
    //motion trigger
    protected override void Child_SetMotionTrigger( MOTION_TRIGGER e )
    {
        //通常
        if( e == MOTION_TRIGGER.IDLE )
        {
            TriggerWithMotionWait( _hashIdleTrigger );
        }
        
        //出現
        else if( e == MOTION_TRIGGER.APPEAR )
        {
            // The face is set before the trigger, so FRONT is in place when the appear trigger is
            // fired.
            SetMotionState_Face( FACE.FRONT, true );

            TriggerWithMotionWait( _hashAppearTrigger );
        }
        
        //捕まる
        else if( e == MOTION_TRIGGER.WRAPPED )
        {
            // WRAPPED passes false where APPEAR and SHOCK pass true; keep this flag as it is when
            // copying a case.
            SetMotionState_Face( FACE.FRONT, false );
            TriggerWithMotionWait( _hashWrappedTrigger );
        }
        
        //逃げられそう
        else if( e == MOTION_TRIGGER.ESCAPE )
        {
            TriggerWithMotionWait( _hashEscapeTrigger );
        }
        
        //怒る
        else if( e == MOTION_TRIGGER.ANGRY )
        {
            TriggerWithMotionWait( _hashAngryTrigger );
        }
        
        //ぶわぶわ開始
        else if( e == MOTION_TRIGGER.BLOW_START )
        {
            TriggerWithMotionWait( _hashBlowStartTrigger );
        }
        
        //ぶわぶわ終了待ち
        else if( e == MOTION_TRIGGER.BLOW_BOUND )
        {
            TriggerWithMotionWait( _hashBlowBoundTrigger );
        }
        
        //しょっく
        else if( e == MOTION_TRIGGER.SHOCK )
        {
            SetMotionState_Face( FACE.FRONT, true );

            TriggerWithMotionWait( _hashShockTrigger );
        }

        //死亡
        else if( e == MOTION_TRIGGER.DEATH )
        {
            TriggerWithMotionWait( _hashDeathTrigger );
        }
        
        //ジャンプ
        else if( e == MOTION_TRIGGER.JUMP )
        {
            // Any value outside this chain, such as TURN_L or TURN_R, leaves the Animator
            // unchanged.
            TriggerWithMotionWait( _hashJumpTrigger );
        }
    }
    
    //debug update
    protected override void Child_UpdateDebug()
    {
        //通常
        if( Input.GetKeyDown( KeyCode.Z ) == true )
        {
            SetMotionTrigger( MOTION_TRIGGER.IDLE );
        }
        
        //出現
        if( Input.GetKeyDown( KeyCode.X ) == true )
        {
            SetMotionTrigger( MOTION_TRIGGER.APPEAR );
        }

        //ジャンプ
        if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.JUMP, InputManager.PadID.PAD_1 ) == true )
        {
            // On the frame JUMP first goes down, the JUMP trigger is sent before the held-key
            // check below clears grounded.
            SetMotionTrigger( MOTION_TRIGGER.JUMP );
        }
        
        //ジャンプして空中へ
        if( InputManager.Instance.IsNpadPressKey( InputManager.KeyID.JUMP, InputManager.PadID.PAD_1 ) == true )
        {
            // Grounded is written on every call: false while JUMP is held, true otherwise.
            SetMotionState_Ground( false );
        }
        else
        {
            SetMotionState_Ground( true );
        }

        //捕まる
        if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.SHOT, InputManager.PadID.PAD_1 ) == true )
        {
            // Pressing SHOT sends WRAPPED and releasing it sends ESCAPE, so one press gives both
            // in that order.
            SetMotionTrigger( MOTION_TRIGGER.WRAPPED );
        }
        
        //逃げられそう
        if( InputManager.Instance.IsNpadReleaseKey( InputManager.KeyID.SHOT, InputManager.PadID.PAD_1 ) == true )
        {
            SetMotionTrigger( MOTION_TRIGGER.ESCAPE );
        }
        
        //怒る
        if( Input.GetKeyDown( KeyCode.C ) == true )
        {
            SetMotionTrigger( MOTION_TRIGGER.ANGRY );
        }

        //ぶわぶわ開始
        if( Input.GetKeyDown( KeyCode.V ) == true )
        {
            SetMotionTrigger( MOTION_TRIGGER.BLOW_START );
        }
        
        //ぶわぶわ終了待ち
        if( Input.GetKeyDown( KeyCode.B ) == true )
        {
            SetMotionTrigger( MOTION_TRIGGER.BLOW_BOUND );
        }

        //しょっく
        if( Input.GetKeyDown( KeyCode.N ) == true )
        {
            SetMotionTrigger( MOTION_TRIGGER.SHOCK );
        }

        //死亡
        if( Input.GetKeyDown( KeyCode.M ) == true )
        {
            SetMotionTrigger( MOTION_TRIGGER.DEATH );
        }
    }
}//end of class

}//end of namespace
