/*
 * Drives the third enemy model. A serialized material array is chosen by enemy kind, and velocity,
 * grounded and flying values are written to Animator parameters as given. An if-else chain turns
 * each handled MOTION_TRIGGER into one trigger hash for TriggerWithMotionWait. Only APPEAR sets
 * the face, to FRONT with true, before its trigger. The chain adds a two-step attack, PRE_ATTACK1
 * then ATTACK1. Child_UpdateDebug maps pad 1 and keyboard input onto these calls; its grounded
 * state stays cleared after an attack until the A key restores it.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;


namespace LORNEREX
{
//エネミー003 モデルコントローラ
public class Enemy003ModelController : ModelController
{
    /// <summary>
    /// Slot 0 holds the default look, slot 1 FLOAT_V and slot 2 FLOAT_F.
    /// </summary>
    [SerializeField]
    private Material[] _materials;
    
    //kind
    protected override void Child_SetKind_Enemy( ENEMY_KIND e )
    {
        int idx = 0;
        if( e == ENEMY_KIND.FLOAT_V )
        {
            idx = 1;
        }
        else if( e == ENEMY_KIND.FLOAT_F )
        {
            idx = 2;
        }
        
        // A null array, or one shorter than idx + 1, returns early. For example, FLOAT_V with one
        // material gives idx 1 and Length 1 <= 1, so no material is replaced.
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
    
    //flying
    protected override void Child_SetMotionState_Flying( bool b )
    {
        // Writes the flag straight through with no change check, like the grounded bool above.
        _animator.SetBool( _hashIsFlyingBool, b );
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
            SetMotionState_Face( FACE.FRONT, true );

            TriggerWithMotionWait( _hashAppearTrigger );
        }
        
        //捕まる
        else if( e == MOTION_TRIGGER.WRAPPED )
        {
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
            TriggerWithMotionWait( _hashShockTrigger );
        }

        //死亡
        else if( e == MOTION_TRIGGER.DEATH )
        {
            TriggerWithMotionWait( _hashDeathTrigger );
        }
        
        //攻撃前（弱）
        else if( e == MOTION_TRIGGER.PRE_ATTACK1 )
        {
            // PRE_ATTACK1 and ATTACK1 are separate triggers. The debug hook sends the first on
            // SKILL press and the second on SKILL release.
            TriggerWithMotionWait( _hashPreAttack1Trigger );
        }
        
        //攻撃（弱）
        else if( e == MOTION_TRIGGER.ATTACK1 )
        {
            // Values outside this chain, such as TURN_L, JUMP or HIT, leave the Animator
            // unchanged.
            TriggerWithMotionWait( _hashAttack1Trigger );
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

        //攻撃前
        if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.SKILL, InputManager.PadID.PAD_1 ) == true )
        {
            // Pressing SKILL sends PRE_ATTACK1, and the later release sends ATTACK1.
            SetMotionTrigger( MOTION_TRIGGER.PRE_ATTACK1 );
        }
        //攻撃
        if( InputManager.Instance.IsNpadReleaseKey( InputManager.KeyID.SKILL, InputManager.PadID.PAD_1 ) == true )
        {
            SetMotionTrigger( MOTION_TRIGGER.ATTACK1 );
            // Grounded is cleared on the attack release and is not rewritten on each call. It
            // stays false until the A key sets it true.
            SetMotionState_Ground( false );
        }
        
        if( Input.GetKeyDown( KeyCode.A ) == true )
        {
            SetMotionState_Ground( true );
        }

        //捕まる
        if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.SHOT, InputManager.PadID.PAD_1 ) == true )
        {
            // Pressing SHOT sends WRAPPED and releasing it sends ESCAPE, in that order over one
            // press.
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
