/*
 * Shows a paged manual in which each page is a child object and only the current one is active,
 * with 1-based current and total page counters. Update turns pages with pad left and right, or
 * with the A and D keys when the Elmemex pause menu is visible and keyboard input applies, and
 * closes on enter or cancel. With isPageEnd set, enter and cancel do nothing and the panel closes
 * only when right is pressed on the last page.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace LORNEREX
{
	public class PlayManualUI : UIPartController
	{
		#region inspector
		[SerializeField]
		TextMeshProUGUI				titleTxt			;
		[SerializeField]
		TextMeshProUGUI				infoTxt				;		
		[SerializeField]
		TextMeshProUGUI				pageNowTxt			;
		[SerializeField]
		TextMeshProUGUI				pageMaxTxt			;

		[SerializeField]
		GameObject[]				infoPages			;		//	説明データ（表示はアクティブを切り替えて）

		[SerializeField]
		Animation					buttonCursorAnimL	;
		[SerializeField]
		Animation					buttonCursorAnimR	;

		[SerializeField]
		GameObject					ctrlInfo			;		//	十字キー

		#endregion

		int		pageNo		;
		int		pageMax		;
		/// <summary>
		/// When true, the panel can be left only by advancing past the last page.
		/// </summary>
		bool	isPageEnd	;

		void Awake()
		{
			Init();
		}

		/// <summary>
		/// Stores the page and shows it with the current page text.
		/// </summary>
		public void SetPageNo( int no ){ 
			pageNo = no;	
			SetInfoTxt();
		}
		public void SetPageMax(){
			SetPageMax( infoPages.Length );
		}
		/// <summary>
		/// Leaves the last infoPages entry out of the count, so with five pages the counter shows 4
		/// and paging stops at index 3.
		/// </summary>
		public void SetPageMaxNotOpenHard(){
			SetPageMax( infoPages.Length - 1 );
		}
		/// <summary>
		/// pageMax limits paging and IsEndPage independently of infoPages.Length; only SetInfoTxt
		/// checks the array bounds.
		/// </summary>
		public void SetPageMax( int max ){
			pageMax = max;
			TMPNonAllocUtil.SetCharNonAlloc( pageMaxTxt, pageMax );
		}
		public void SetDispCtrlInfo( bool tf ){
			if( ctrlInfo ){
				ctrlInfo.SetActive( tf );
			}
		}

		public void SetPageEnd( bool tf ){
			isPageEnd = tf;
		}

		public void SetTitleTxt( string str ){
			titleTxt.text = str;
		}

		override public void Init()
		{
			pageNo = 0;
			SetInfoTxt();
		}

		/// <summary>
		/// Unlike Init(), this only attaches and stretches the panel; the page is not reset.
		/// </summary>
		public void Init( Transform parent )
		{
			transform.SetParent( parent ); 
			GetComponent<RectTransform>().offsetMin = Vector2.zero;
			GetComponent<RectTransform>().offsetMax = Vector2.zero;
			transform.localScale = Vector3.one;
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

			ElmemexPauseUI	elmemexPauseUI = GameUIManager.Instance.GetElmemexPauseUI();
			InputManager.PadType	padType			= InputManager.Instance.GetPadType( InputManager.Instance.GetControllerType( InputManager.PadID.PAD_1 ) );
			// The keyboard path needs the Elmemex pause menu to exist and be visible, the keyboard
			// option to be on and pad 1 to be a keyboard; in every other case pad directions are
			// read.
			if( elmemexPauseUI && !elmemexPauseUI.IsHide() &&
				GlobalData.Instance.saveData.param.keyboardMultiOnOff && padType == InputManager.PadType.TYPE_KEYBOARD )
			{
				if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.ENTER, InputManager.PadID.PAD_1 ) ){
					if( !isPageEnd ){
						AudioManager.Instance.PlaySE( UI_SE.DECIDE );
						Close();
					}
				}
				else if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1 ) ){
					if( !isPageEnd ){
						AudioManager.Instance.PlaySE( UI_SE.RETURN );
						Close();
					}
				}
				else
				{
					if( Input.GetKeyDown( KeyCode.D ) ){
						// On the last page with isPageEnd set, right closes the panel; otherwise
						// it advances, which on the last page without isPageEnd only replays the
						// cursor animation.
						if( IsEndPage() && isPageEnd ){
							AudioManager.Instance.PlaySE( UI_SE.RETURN );
							Close();
						}
						else{
							AudioManager.Instance.PlaySE( UI_SE.MOVE_CURSOR );
							AddPage();
						}
					}
					else if( Input.GetKeyDown( KeyCode.A ) ){
						AudioManager.Instance.PlaySE( UI_SE.MOVE_CURSOR );
						SubPage();
					}
				}
			}
			else
			{
				if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.ENTER, InputManager.PadID.PAD_1 ) ){
					if( !isPageEnd ){
						AudioManager.Instance.PlaySE( UI_SE.DECIDE );
						Close();
					}
				}
				else if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1 ) ){
					if( !isPageEnd ){
						AudioManager.Instance.PlaySE( UI_SE.RETURN );
						Close();
					}
				}
				else
				{
					if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1 ) ){
						if( IsEndPage() && isPageEnd ){
							AudioManager.Instance.PlaySE( UI_SE.RETURN );
							Close();
						}
						else{
							AudioManager.Instance.PlaySE( UI_SE.MOVE_CURSOR );
							AddPage();
						}
					}
					else if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.LEFT, InputManager.PadID.PAD_1 ) ){
						AudioManager.Instance.PlaySE( UI_SE.MOVE_CURSOR );
						SubPage();
					}
				}
			}
		}

		bool	IsEndPage(){
			// With pageMax 0 the bound is -1, so every page counts as the last.
			return pageNo >= pageMax-1; 
		}

		void	AddPage(){
			// Clamps at the last page: with pageMax 4 and pageNo 3 it stays 3.
			pageNo = (pageNo < pageMax-1) ? pageNo+1 : pageMax-1;
			SetInfoTxt();
			if( buttonCursorAnimR ){
				buttonCursorAnimR.Play();
			}
		}
		
		void	SubPage(){
			pageNo = (pageNo > 0) ? pageNo-1 : 0;
			SetInfoTxt();
			if( buttonCursorAnimL ){
				buttonCursorAnimL.Play();
			}
		}
			
		void SetInfoTxt()
		{
			// An out-of-range page leaves the previous page and counter showing, although pageNo
			// keeps the new value.
			if( pageNo < 0 || pageNo >= infoPages.Length ) return;

			for( int i = 0; i < infoPages.Length; i++ )	{
				infoPages[i].SetActive( i == pageNo ); 
			}
			TMPNonAllocUtil.SetCharNonAlloc( pageNowTxt, pageNo+1 );
		}
	}
}
