/*
 * Runs a two-button confirm dialog. Callers set its text IDs, read GetDecideState after it closes,
 * and clear it with ResetDecideState. Confirm stores LEFT or RIGHT from the highlighted button,
 * and cancel stores CANSEL. Either one then closes the window and calls UndoIsButtonSettingMenu.
 * Update moves the cursor with A and D on the keyboard path and with pad directions on the other
 * path.
 */
using UnityEngine;

namespace LORNEREX
{
	public class SelectWindowUI : UIPartController
	{
		public enum DECIDE_STATE : int
		{
			NONE = 0,
			LEFT,
			RIGHT,
			CANSEL,

			NUM
		}

		[SerializeField]
		TranslationTMP titleTxt;
		[SerializeField]
		TranslationTMP infoTxt;
		[SerializeField]
		TranslationTMP buttonRTxt;
		[SerializeField]
		TranslationTMP buttonLTxt;
		[SerializeField]
		UIButtonController buttonR;
		[SerializeField]
		UIButtonController buttonL;
		/// <summary>
		/// Left starts selected, and Update reapplies the highlight through SetButton on each idle
		/// frame.
		/// </summary>
		bool isSelectedLeft = true;
		LANGUAGE lang;
		DECIDE_STATE decideState = DECIDE_STATE.NONE;

		public DECIDE_STATE GetDecideState()
		{
			return decideState;
		}

		public void ResetDecideState()
		{
			decideState = DECIDE_STATE.NONE;
		}

		public void SetTitleTxt(int id)
		{
			titleTxt.SetTextID(id);
		}

		public void SetInfoTxt(int id)
		{
			infoTxt.SetTextID(id);
		}

		public void SetButtonTxt(bool isLeft, int id)
		{
			if (isLeft)
			{
				buttonLTxt.SetTextID(id);
			}
			else
			{
				buttonRTxt.SetTextID(id);
			}
		}

		public void SetButton(bool isLeft)
		{
			if (isLeft)
			{
				buttonL.Select();
				buttonR.UnSelected();
				buttonL.SetActiveCursor(true);
				buttonR.SetActiveCursor(false);
			}
			else
			{
				buttonL.UnSelected();
				buttonR.Select();
				buttonL.SetActiveCursor(false);
				buttonR.SetActiveCursor(true);
			}
			isSelectedLeft = isLeft;
		}

		/// <summary>
		/// The language is read once here, and each text's font is set for it.
		/// </summary>
		void Awake()
		{
			Init();

			lang = GlobalData.Instance.GetLanguage();

			titleTxt.SetFont(lang);
			infoTxt.SetFont(lang);
			buttonRTxt.SetFont(lang);
			buttonLTxt.SetFont(lang);
		}

		public override void Init()
		{
			decideState = DECIDE_STATE.NONE;
		}

		/// <summary>
		/// Reparents while keeping world position, then zeroes both offsets so the rect matches its
		/// anchors in the parent, and resets the scale.
		/// </summary>
		public void Init(Transform parent)
		{
			GetComponent<RectTransform>().SetParent(parent, true);
			GetComponent<RectTransform>().offsetMin = Vector2.zero;
			GetComponent<RectTransform>().offsetMax = Vector2.zero;
			GetComponent<RectTransform>().localScale = Vector3.one;

			decideState = DECIDE_STATE.NONE;
		}

		void Update()
		{
			if (!SettingUIManager.Instance.IsHide(SettingUIManager.UI_KIND.BUTTON_SETTING_MENU)) return;
			if (!IsIdle()) return;

			var menuUI = GameUIManager.Instance.GetElmemexPauseUI();
			InputManager.PadType padType = InputManager.Instance.GetPadType(InputManager.Instance.GetControllerType(InputManager.PadID.PAD_1));
			// The keyboard path applies only while the pause UI is shown, keyboard multi is on in
			// the save data and pad 1 is a keyboard. A and D are read straight from Unity's Input,
			// and either key flips the selection.
			if (menuUI && !menuUI.IsHide() && GlobalData.Instance.saveData.param.keyboardMultiOnOff && padType == InputManager.PadType.TYPE_KEYBOARD)
			{
				if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1))
				{
					AudioManager.Instance.PlaySE(UI_SE.DECIDE);
					// The decision is stored before Close, so callers can read it afterward.
					decideState = isSelectedLeft ? DECIDE_STATE.LEFT : DECIDE_STATE.RIGHT;
					Close();
					InputManager.Instance.UndoIsButtonSettingMenu();
				}
				else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1))
				{
					AudioManager.Instance.PlaySE(UI_SE.CANCEL);
					decideState = DECIDE_STATE.CANSEL;
					Close();
					InputManager.Instance.UndoIsButtonSettingMenu();
				}
				else if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.A))
				{
					AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
					SetButton(!isSelectedLeft);
				}
				else
				{
					SetButton(isSelectedLeft);
				}
			}
			else
			{
				if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1))
				{
					AudioManager.Instance.PlaySE(UI_SE.DECIDE);
					decideState = isSelectedLeft ? DECIDE_STATE.LEFT : DECIDE_STATE.RIGHT;
					Close();
					InputManager.Instance.UndoIsButtonSettingMenu();
				}
				else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1))
				{
					AudioManager.Instance.PlaySE(UI_SE.CANCEL);
					decideState = DECIDE_STATE.CANSEL;
					Close();
					InputManager.Instance.UndoIsButtonSettingMenu();
				}
				else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1) ||
							InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.LEFT, InputManager.PadID.PAD_1))
				{
					// Either direction key flips between the two buttons rather than choosing one.
					AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
					SetButton(!isSelectedLeft);
				}
				else
				{
					SetButton(isSelectedLeft);
				}
			}
		}
	}
}
