/*
 * Drives the bubble model's Animator from motion requests. The vibrate state is written as an
 * Animator bool. Each handled MOTION_TRIGGER value becomes one trigger hash, which is handed to
 * the base class's TriggerWithMotionWait. BREAK, BREAK_BIG and DISAPPEAR call ResetTriggers first,
 * and the other cases do not. Child_UpdateDebug maps pad 1 buttons and keyboard keys to the public
 * SetMotionTrigger and SetMotionState_Vibrate calls, so these override paths can be exercised by
 * hand.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;


namespace LORNEREX
{
//バブルモデルコントローラ
public class BubbleModelController : ModelController
{
    
    //vibration
    protected override void Child_SetMotionState_Vibrate( bool b )
    {
        // Writes the flag straight through on every call, with no change check, so the Animator
        // bool follows the last value passed in.
        _animator.SetBool( _hashIsVibrateBool, b );
    }
    
    //motion trigger
    protected override void Child_SetMotionTrigger( MOTION_TRIGGER e )
    {
        //左押し
        if( e == MOTION_TRIGGER.PUSHED_LEFT )
        {
            // A left push fires the R-named trigger and a right push fires the L-named one. Values
            // not in this chain, such as HIT or IDLE, match no branch and leave the Animator
            // unchanged.
            TriggerWithMotionWait( _hashPushRTrigger );
        }
        
        //右押し
        else if( e == MOTION_TRIGGER.PUSHED_RIGHT )
        {
            TriggerWithMotionWait( _hashPushLTrigger );
        }

        //ジャンプ
        else if( e == MOTION_TRIGGER.JUMPED )
        {
            TriggerWithMotionWait( _hashHopTrigger );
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
        
        //壊れる(穴あく)
        else if( e == MOTION_TRIGGER.BREAK )
        {
            // ResetTriggers runs before the new trigger is fired. Moving it after
            // TriggerWithMotionWait would run the reset on top of the break trigger just set.
            ResetTriggers();
            TriggerWithMotionWait( _hashBreakTrigger );
        }
        
        //壊れる(破裂)
        else if( e == MOTION_TRIGGER.BREAK_BIG )
        {
            ResetTriggers();
            TriggerWithMotionWait( _hashBreakBigTrigger );
        }
        
        //次の泡
        else if( e == MOTION_TRIGGER.WRAP )
        {
            TriggerWithMotionWait( _hashNextTrigger );
        }
        
        //出現
        else if( e == MOTION_TRIGGER.APPEAR )
        {
            TriggerWithMotionWait( _hashAppearTrigger );
        }
        
        //消失
        else if( e == MOTION_TRIGGER.DISAPPEAR )
        {
            ResetTriggers();
            TriggerWithMotionWait( _hashDisappearTrigger );
        }
    }
    
    //debug update
    protected override void Child_UpdateDebug()
    {
        //左押して離す
        if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.LEFT, InputManager.PadID.PAD_1 ) == true )
        {
            // LEFT is checked first, so when both sides trigger in the same frame only PUSHED_LEFT
            // is sent.
            SetMotionTrigger( MOTION_TRIGGER.PUSHED_LEFT );
        }
        //右押して離す
        else if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1 ) == true )
        {
            SetMotionTrigger( MOTION_TRIGGER.PUSHED_RIGHT );
        }

        //ジャンプ
        if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.JUMP, InputManager.PadID.PAD_1 ) == true )
        {
            SetMotionTrigger( MOTION_TRIGGER.JUMPED );
        }
        
        //振動
        if( InputManager.Instance.IsNpadPressKey( InputManager.KeyID.DOWN, InputManager.PadID.PAD_1 ) == true )
        {
            // The vibrate state is written on every debug update: true while DOWN is held, false
            // otherwise. A vibrate state set elsewhere is therefore overwritten on the next call.
            SetMotionState_Vibrate( true );
        }
        else
        {
            SetMotionState_Vibrate( false );
        }
        
        //壊れる(穴あく)
        if( Input.GetKeyDown( KeyCode.Z ) == true )
        {
            // The keyboard checks are independent ifs, so several keys pressed in one frame each
            // send their own trigger, in the order written here.
            SetMotionTrigger( MOTION_TRIGGER.BREAK );
        }

        //壊れる(破裂)
        if( Input.GetKeyDown( KeyCode.X ) == true )
        {
            SetMotionTrigger( MOTION_TRIGGER.BREAK_BIG );
        }

        //消える
        if( Input.GetKeyDown( KeyCode.C ) == true )
        {
            SetMotionTrigger( MOTION_TRIGGER.DISAPPEAR );
        }

        //出る
        if( Input.GetKeyDown( KeyCode.A ) == true )
        {
            SetMotionTrigger( MOTION_TRIGGER.APPEAR );
        }

        //小さい泡へ
        if( Input.GetKeyDown( KeyCode.S ) == true )
        {
            SetMotionTrigger( MOTION_TRIGGER.WRAP );
        }

        //左ヒット
        if( Input.GetKeyDown( KeyCode.D ) == true )
        {
            SetMotionTrigger( MOTION_TRIGGER.HIT_LEFT );
        }
        
        //右ヒット
        if( Input.GetKeyDown( KeyCode.F ) == true )
        {
            SetMotionTrigger( MOTION_TRIGGER.HIT_RIGHT );
        }
    }
}//end of class

}//end of namespace
