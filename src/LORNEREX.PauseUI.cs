/*
 * Runs the in-stage pause menu with four entries read from pad 1: return, give up behind a
 * confirmation window, basic settings and the play manual. Init fills the area and stage labels,
 * resets choice state and sets the input manager's button-setting flag, which each exit path
 * clears again. This menu does not close itself: it hides the settings UI, asks the stage UI
 * manager to close the pause panel, and leaves the chosen entry in decideButton for callers to
 * poll. Any value other than NUM there stops input handling.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace LORNEREX
{
	public class PauseUI : UIPartController
	{
		public	enum	BUTTON_KIND
		{
			RETURN		= 0,
			GIVEUP		= 1,
			BASIC_SETTING = 2,
			PLAY_MANUAL	= 3,

			//------------
			NUM,
			NONE		= NUM,
		}
	
		#region inspector
		[SerializeField]
		Image						areaNoImg			;
		[SerializeField]
		TextMeshProUGUI				stageNoTxt			;
		[SerializeField]
		TextMeshProUGUI				stageNoBossTxt		;
		[SerializeField]
		GameObject					stageTxt			;
		[SerializeField]
		GameObject					areaTxt			;

		[SerializeField]
		UIButtonController[]		buttonCtrl			;	// 0 : 戻る,   1 : やめる,  2 : 基本設定,  3 : 操作説明  

		#endregion

		BUTTON_KIND		selButton		= BUTTON_KIND.RETURN;
		bool 			isSelect		= false					;
		BUTTON_KIND		decideButton	= BUTTON_KIND.NUM		;

		/// <summary>
		/// Counts eligible frames since Init; the select result and input are read only once it
		/// exceeds 1, so the first such frame is always skipped.
		/// </summary>
		int	cnt							= 0;						//	最初だけセレクト判定スルー対策（背景にいいボタンがあったので）

		/// <summary>
		/// Only moves the stored cursor; the highlight catches up on the next Update that reaches
		/// SetButton.
		/// </summary>
		public void SetSelButton( BUTTON_KIND kind ){ selButton = kind; }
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

			SetAreaInfo();

			isSelect = false;

			cnt = 0;
			
			// Clears any select-window answer left from before, so an old RIGHT cannot be read as
			// a give-up confirmation.
			SystemUIManager.Instance.ResetSelectDecideState();

			InputManager.Instance.SetIsButtonSettingMenu( true, true );	//	ボタン設定画面制御  最初でtrue
		}

		void SetAreaInfo()
		{
			int areaNo = GlobalData.Instance.GetAreaID();
			if( areaNo < 0 ){
				return;
			}

			if( GlobalData.Instance && areaNoImg ){
				areaNoImg.sprite = GlobalData.Instance.GetAreaNameSprite( areaNo );
			}
			// Stage numbers are shown 1-based: a stage index of 0 is displayed as 1.
			int stageNo = StageManager.Instance != null ? StageManager.Instance.GetStageNo() + 1 : 0;
			// Without a stage manager both number texts are hidden; with one, basic mode shows the
			// stage label and other modes the area label, and a boss stage shows the boss text in
			// place of the number.
			if( StageManager.IsExist() ){
				if( GlobalData.Instance.GetGameMode() == GAME_MODE.BASIC )	{
					stageTxt.SetActive( true );
					areaTxt.SetActive( false );
				}else{
					stageTxt.SetActive( false );
					areaTxt.SetActive( true );
				}
				if( StageManager.Instance.GetBossKind() != BOSS_KIND.NONE ){
					stageNoTxt.gameObject.SetActive( false );
					stageNoBossTxt.gameObject.SetActive( true );
				}else{
					stageNoTxt.gameObject.SetActive( true );
					stageNoBossTxt.gameObject.SetActive( false );
					stageNoTxt.SetText( stageNo.ToString() );
				}
			}else{
				stageNoTxt.gameObject.SetActive( false );
				stageNoBossTxt.gameObject.SetActive( false );
			}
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

			// PLAY_MANUAL is reported while the manual is open, and the first frame after it
			// closes only resets the value to NUM.
			if( !SystemUIManager.Instance.IsHidePlayManualUI() ){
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

				cnt++;
				if( cnt > 1 ){	//	最初だけスルー対策
					//----判定後
					if( SystemUIManager.Instance.IsSelectDecideState() ){
						BUTTON_KIND buttonKind = selButton;
						switch( buttonKind ){
						case BUTTON_KIND.GIVEUP:
							if( SystemUIManager.Instance.GetSelectDecideState() == SelectWindowUI.DECIDE_STATE.RIGHT ){
								InputManager.Instance.SetIsButtonSettingMenu( false, true );	//	ボタン設定画面制御  閉じる時false
								decideButton = selButton;
								SystemUIManager.Instance.ResetSelectDecideState();
							}
							break;
						}
					}
					//--------------------

					if( decideButton != BUTTON_KIND.NUM ){
						// After a give-up decision this frame returns before reading input or
						// refreshing the highlight.
						return;
					}

						// There is no keyboard branch here: the cursor moves only on pad repeat
						// keys, and AddButton and SubButton do not redraw, leaving that to
						// SetButton at the end.
						if( InputManager.Instance.IsNpadRepeatKey( InputManager.KeyID.UP, InputManager.PadID.PAD_1 ) ){
							AudioManager.Instance.PlaySE( UI_SE.MOVE_CURSOR );
							SubButton();
						}
						else if( InputManager.Instance.IsNpadRepeatKey( InputManager.KeyID.DOWN, InputManager.PadID.PAD_1 ) ){
							AudioManager.Instance.PlaySE( UI_SE.MOVE_CURSOR );
							AddButton();
						}
					if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.ENTER, InputManager.PadID.PAD_1 ) ){
						BUTTON_KIND buttonKind = selButton;
						switch( buttonKind ){
						case BUTTON_KIND.GIVEUP:
							AudioManager.Instance.PlaySE( UI_SE.DECIDE );
							SystemUIManager.Instance.OpenSelectWindow( 56, 57, 59, 58 ,true );
							isSelect = true;
							break;
						case BUTTON_KIND.BASIC_SETTING:
							AudioManager.Instance.PlaySE( UI_SE.DECIDE );
							SettingUIManager.Instance.SetMode( SettingUIManager.UI_MODE.BASIC_SETTING, SettingUIManager.OPEN_SCENE.PAUSE );
							// BASIC_SETTING is recorded as the decision, so pause input stays off
							// while settings are open; within this class only Init clears it.
							decideButton = buttonKind;
							break;
						case BUTTON_KIND.PLAY_MANUAL:	//	操作説明
							AudioManager.Instance.PlaySE( UI_SE.DECIDE );
							SystemUIManager.Instance.OpenPlayManualUI( GlobalData.Instance.GetGameMode() == GAME_MODE.CHALLENGE );
							break;
						// RETURN lands here, as do cancel and pause below: each hides the settings
						// UI, closes the pause panel and clears the button-setting flag before
						// recording RETURN.
						default:
							AudioManager.Instance.PlaySE( UI_SE.RETURN );
							SettingUIManager.Instance.SetMode( SettingUIManager.UI_MODE.HIDE, SettingUIManager.OPEN_SCENE.PAUSE );
							StageUIManager.Instance.Close( StageUIManager.UI_KIND.PAUSE );
							InputManager.Instance.SetIsButtonSettingMenu( false, true );	//	ボタン設定画面制御  閉じる時はfalse
							decideButton = buttonKind;
							break;
						}
					}
					else if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1 ) ||
							 InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.PAUSE,  InputManager.PadID.PAD_1 ) ){
						
						AudioManager.Instance.PlaySE( UI_SE.RETURN );
						SettingUIManager.Instance.SetMode( SettingUIManager.UI_MODE.HIDE, SettingUIManager.OPEN_SCENE.PAUSE );
						StageUIManager.Instance.Close( StageUIManager.UI_KIND.PAUSE );
						InputManager.Instance.SetIsButtonSettingMenu( false, true );	//	ボタン設定画面制御  閉じる時はfalse
						decideButton = BUTTON_KIND.RETURN;
					}
				}else{
					return;
				}
			}else{
				return;
			}
			SetButton( selButton );
		}
		
		void AddButton()
		{
			// Wraps forward: PLAY_MANUAL (3) plus one is 4, which equals NUM, so the cursor
			// returns to RETURN; moving up from RETURN gives -1, which wraps to PLAY_MANUAL.
			selButton = (BUTTON_KIND)((int)selButton+1);
			if( (int)selButton >= (int)BUTTON_KIND.NUM ){
				selButton = BUTTON_KIND.RETURN;
			}
		}
		
		void SubButton()
		{
			selButton = (BUTTON_KIND)((int)selButton-1);
 			if( (int)selButton < 0 ){
				selButton = BUTTON_KIND.PLAY_MANUAL;
			}
		}

		////	カーソル移動
		public void SetButton( BUTTON_KIND kind )
		{
			UnSelectedButtonAll();
			SelectButton( kind );
		}
		public void SelectButton( BUTTON_KIND kind )
		{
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
