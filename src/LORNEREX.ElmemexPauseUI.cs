/*
 * Drives a three-entry pause menu that reads pad 1 each frame, or the W and S keys when the
 * keyboard option is on. Update moves a wrapping cursor, opens the manual or a give-up select
 * window, and records the chosen entry in decideButton before closing itself. decideButton doubles
 * as a state: NUM means still choosing, and any other value stops input handling until Init resets
 * it. Callers poll GetDecideButton to learn the outcome.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace LORNEREX
{
	public class ElmemexPauseUI : UIPartController
	{
		/// <summary>
		/// Values index buttonCtrl directly, so entry order must match the inspector array; NUM is
		/// the count and also the undecided value.
		/// </summary>
		public	enum	BUTTON_KIND
		{
			RETURN		= 0,
			GIVEUP		= 1,
			PLAY_MANUAL	= 2,

			//------------
			NUM,
			NONE		= NUM,
		}
	
		#region inspector
		[SerializeField]
		UIButtonController[]		buttonCtrl			;	// 0 : 戻る,   1 : やめる,  2 : 操作説明  

		#endregion

		BUTTON_KIND		selButton = BUTTON_KIND.RETURN		;
		/// <summary>
		/// Set when the give-up select window is opened, so the first frame after that window hides
		/// is skipped before its result is read.
		/// </summary>
		bool 			isSelect = false					;
		BUTTON_KIND		decideButton = BUTTON_KIND.NUM		;

		public	BUTTON_KIND	GetDecideButton(){ return decideButton; }

		void Awake()
		{
			Init();
		}

		override public void Init()
		{
			selButton = BUTTON_KIND.RETURN;
			SetButton( selButton );
			decideButton = BUTTON_KIND.NUM;

			isSelect = false;
		}

		override public void Init( Transform parent )
		{
			transform.SetParent( parent ); 
			GetComponent<RectTransform>().offsetMin = Vector2.zero;
			GetComponent<RectTransform>().offsetMax = Vector2.zero;
			transform.localScale = Vector3.one;
			Init();
		}

		// Update is called once per frame
		void Update()
		{
			AnimatorStateUpdate();

			if( !SettingUIManager.Instance.IsHide( SettingUIManager.UI_KIND.BUTTON_SETTING_MENU ) ){
				return;
			}
			if( !IsIdle() ){
				return;
			}

			// While the manual is open the menu reports PLAY_MANUAL and ignores input; on the
			// first frame after it closes the value goes back to NUM and that frame reads no
			// input.
			if( !SystemUIManager.Instance.IsHideElmemexManualUI() ){
				decideButton = BUTTON_KIND.PLAY_MANUAL;
				return;
			}else if( decideButton == BUTTON_KIND.PLAY_MANUAL ){
				decideButton = BUTTON_KIND.NUM;
				return;
			}

			if( decideButton == BUTTON_KIND.NUM ){
				//	セレクト画面消えるまでスルー
				if( !SystemUIManager.Instance.IsHideSelectWindow() ){
					return;
				}
				if( isSelect ){
					isSelect = false;
					return;
				}

				//----判定後
				if( SystemUIManager.Instance.IsSelectDecideState() ){
					BUTTON_KIND buttonKind = selButton;
					switch( buttonKind ){
					case BUTTON_KIND.GIVEUP:
						if( SystemUIManager.Instance.GetSelectDecideState() == SelectWindowUI.DECIDE_STATE.RIGHT ){
							decideButton = selButton;
						}
						break;
					}
					SystemUIManager.Instance.ResetSelectDecideState();
				}
				//--------------------

				if( decideButton != BUTTON_KIND.NUM ){
					Close();
					return;
				}

				// The keyboard branch applies only when the keyboard option is on and pad 1 is a
				// keyboard; otherwise pad repeat-key up and down move the cursor.
				InputManager.PadType	padType			= InputManager.Instance.GetPadType( InputManager.Instance.GetControllerType( InputManager.PadID.PAD_1 ) );
				if( GlobalData.Instance.saveData.param.keyboardMultiOnOff && padType == InputManager.PadType.TYPE_KEYBOARD )
				{
					if( Input.GetKeyDown( KeyCode.W ) ){
						AudioManager.Instance.PlaySE( UI_SE.MOVE_CURSOR );
						SubButton();
					}
					else if( Input.GetKeyDown( KeyCode.S ) ){
						AudioManager.Instance.PlaySE( UI_SE.MOVE_CURSOR );
						AddButton();
					}
				}
				else
				{
					if( InputManager.Instance.IsNpadRepeatKey( InputManager.KeyID.UP, InputManager.PadID.PAD_1 ) ){
						AudioManager.Instance.PlaySE( UI_SE.MOVE_CURSOR );
						SubButton();
					}
					else if( InputManager.Instance.IsNpadRepeatKey( InputManager.KeyID.DOWN, InputManager.PadID.PAD_1 ) ){
						AudioManager.Instance.PlaySE( UI_SE.MOVE_CURSOR );
						AddButton();
					}
				}
				if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.ENTER, InputManager.PadID.PAD_1 ) ){
					BUTTON_KIND buttonKind = selButton;
					switch( buttonKind ){
					case BUTTON_KIND.GIVEUP:
						AudioManager.Instance.PlaySE( UI_SE.DECIDE );
						SystemUIManager.Instance.OpenSelectWindow( 56, 57, 59, 58 ,true );
						isSelect = true;
						break;
					case BUTTON_KIND.PLAY_MANUAL:	//	操作説明
						AudioManager.Instance.PlaySE( UI_SE.DECIDE );
						SystemUIManager.Instance.OpenElmemexManualUI();
						break;
					// RETURN lands here and closes at once, with no confirmation step or
					// sub-screen.
					default:
						AudioManager.Instance.PlaySE( UI_SE.RETURN );
						decideButton = buttonKind;
						Close();
						break;
					}
				}
				else if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1 ) ||
						 InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.PAUSE,  InputManager.PadID.PAD_1 ) ){
					
					AudioManager.Instance.PlaySE( UI_SE.RETURN );
					decideButton = BUTTON_KIND.RETURN;
					Close();
				}
			}else{
				return;
			}
			// Refreshes the highlight each frame the menu stays open, after any cursor move above.
			SetButton( selButton );
		}
		
		void AddButton()
		{
			// Wraps past the last entry: PLAY_MANUAL (2) plus one is 3, which equals NUM, so the
			// cursor goes back to RETURN.
			selButton = (BUTTON_KIND)((int)selButton+1);
			if( (int)selButton >= (int)BUTTON_KIND.NUM ){
				selButton = BUTTON_KIND.RETURN;
			}
			SetButton( selButton );
		}
		
		void SubButton()
		{
			// RETURN (0) minus one is -1, which wraps to PLAY_MANUAL.
			selButton = (BUTTON_KIND)((int)selButton-1);
 			if( (int)selButton < 0 ){
				selButton = BUTTON_KIND.PLAY_MANUAL;
			}
			SetButton( selButton );
		}

		////	カーソル移動
		public void SetButton( BUTTON_KIND kind )
		{
			UnSelectedButtonAll();
			SelectButton( kind );
		}
		public void SelectButton( BUTTON_KIND kind )
		{
			// Values at or past NUM, including NONE, highlight nothing.
			if( (int)kind >= (int)BUTTON_KIND.NUM ) 	return;
			buttonCtrl[ (int)kind ].Select();
		}
		public void SelectButtonAll()
		{
			foreach( UIButtonController buttonCtr in buttonCtrl ){
				buttonCtr.Select();
			}
		}
		public void UnSelectedButton( BUTTON_KIND kind )
		{
			if( (int)kind >= (int)BUTTON_KIND.NUM ) 	return;
			buttonCtrl[ (int)kind ].UnSelected();
		}
		public void UnSelectedButtonAll()
		{
			foreach( UIButtonController buttonCtr in buttonCtrl ){
				buttonCtr.UnSelected();
			}
		}

	}
}
