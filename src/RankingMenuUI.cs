/*
 * Drives a ranking menu whose buttons are indexed by BUTTON_KIND: ten area buttons, two challenge
 * buttons and one original button. Each frame Update refreshes which buttons are enabled while the
 * animator runs. If the button setting menu and the ranking view are hidden and the part is idle,
 * it then moves the cursor or confirms it from pad 1 input. Confirming an enabled button passes
 * its area ID from areaIDDic to SystemUIManager, which opens the ranking view. The isHard and
 * isChallenge flags, set in UpdateEnabledButton, decide which button each direction key reaches.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX
{
	public class RankingMenuUI : UIPartController
	{
		/// <summary>
		/// Values 0–12 index buttonCtrl. NUM (13) counts them and, with its alias NONE, means no
		/// button; RETURN (14) lies past the array and marks a cancel out of the menu.
		/// </summary>
		public enum BUTTON_KIND : int
		{
			AREA1 = 0,
			AREA2,
			AREA3,
			AREA4,
			AREA5,
			AREA6,
			AREA7,
			AREA8,
			AREA9,
			AREA10,
			CHALLENGE1,
			CHALLENGE2,
			ORIGINAL,
			NUM,
			NONE = NUM,
			RETURN,
		}

		[SerializeField]
		[NamedArray(typeof(BUTTON_KIND))]
		RankingButtonController1[] buttonCtrl;

		[SerializeField]
		TranslationTMP			buttonInfoTxt;

		[SerializeField]
		GameObject				hardButtons;

		[SerializeField]
		Image					hardLock;

		[SerializeField]
		GameObject				challengeButtons;

		[SerializeField]
		Image					challengeLock;

		/// <summary>
		/// Awake calls Init, which moves the cursor to AREA1 before the first frame.
		/// </summary>
		BUTTON_KIND selButton = BUTTON_KIND.CHALLENGE1;
		/// <summary>
		/// NUM means nothing is confirmed and the cursor may move. Any other value makes Update
		/// wait, and RETURN is never cleared by cancel, only by Init.
		/// </summary>
		BUTTON_KIND decideButton = BUTTON_KIND.NUM;
		/// <summary>
		/// In DesideButton, a match with the confirmed button takes the ResetButton path instead of
		/// opening the view; this class only ever assigns NUM here.
		/// </summary>
		BUTTON_KIND playedButton = BUTTON_KIND.NUM;
		/// <summary>
		/// While false, every SetEnable call passes true as its second argument.
		/// </summary>
		bool isInitEnable = false;
		bool isChallenge = false;
		bool isHard = false;
		/// <summary>
		/// Both challenge buttons open the same area; DesideButton tells them apart by passing
		/// CHALLENGE2 as the multi flag. ORIGINAL opens the original (arcade) area.
		/// </summary>
		readonly System.Collections.Generic.Dictionary<BUTTON_KIND, int> areaIDDic = new System.Collections.Generic.Dictionary<BUTTON_KIND, int>
		{
			{ BUTTON_KIND.CHALLENGE1, GameConst.CHALLENGE_AREA_ID },
			{ BUTTON_KIND.CHALLENGE2, GameConst.CHALLENGE_AREA_ID },
			{ BUTTON_KIND.ORIGINAL, GameConst.ORIGINAL_AREA_ID },
			{ BUTTON_KIND.AREA1, 1 },
			{ BUTTON_KIND.AREA2, 2 },
			{ BUTTON_KIND.AREA3, 3 },
			{ BUTTON_KIND.AREA4, 4 },
			{ BUTTON_KIND.AREA5, 5 },
			{ BUTTON_KIND.AREA6, 6 },
			{ BUTTON_KIND.AREA7, 7 },
			{ BUTTON_KIND.AREA8, 8 },
			{ BUTTON_KIND.AREA9, 9 },
			{ BUTTON_KIND.AREA10, 10 },
		};

		public BUTTON_KIND GetDecideButton()
		{
			return decideButton;
		}

		/// <summary>
		/// Reads unlock state from GlobalData on each call and pushes it to the buttons, then
		/// recomputes isInitEnable, isHard and isChallenge for the navigation methods.
		/// </summary>
		void UpdateEnabledButton()
		{
			//Enabled button
			bool isEnableArea1  = GlobalData.Instance.IsAreaOpen(1);
			buttonCtrl[(int)BUTTON_KIND.AREA1].SetEnable(isEnableArea1, !isInitEnable);

			bool isEnableArea2 = GlobalData.Instance.IsAreaOpen(2);
			buttonCtrl[(int)BUTTON_KIND.AREA2].SetEnable(isEnableArea2, !isInitEnable);

			bool isEnableArea3  = GlobalData.Instance.IsAreaOpen(3);
			buttonCtrl[(int)BUTTON_KIND.AREA3].SetEnable(isEnableArea3, !isInitEnable);

			bool isEnableArea4  = GlobalData.Instance.IsAreaOpen(4);
			buttonCtrl[(int)BUTTON_KIND.AREA4].SetEnable(isEnableArea4, !isInitEnable);

			bool isEnableArea5  = GlobalData.Instance.IsAreaOpen(5);
			buttonCtrl[(int)BUTTON_KIND.AREA5].SetEnable(isEnableArea5, !isInitEnable);

			bool isEnableArea6  = GlobalData.Instance.IsAreaOpen(6);
			buttonCtrl[(int)BUTTON_KIND.AREA6].SetEnable(isEnableArea6, !isInitEnable);

			bool isEnableArea7  = GlobalData.Instance.IsAreaOpen(7);
			buttonCtrl[(int)BUTTON_KIND.AREA7].SetEnable(isEnableArea7, !isInitEnable);

			bool isEnableArea8  = GlobalData.Instance.IsAreaOpen(8);
			buttonCtrl[(int)BUTTON_KIND.AREA8].SetEnable(isEnableArea8, !isInitEnable);

			bool isEnableArea9  = GlobalData.Instance.IsAreaOpen(9);
			buttonCtrl[(int)BUTTON_KIND.AREA9].SetEnable(isEnableArea9, !isInitEnable);

			bool isEnableArea10 = GlobalData.Instance.IsAreaOpen(10);
			buttonCtrl[(int)BUTTON_KIND.AREA10].SetEnable(isEnableArea10, !isInitEnable);

			// The open state of area 11 enables the ORIGINAL button.
			bool isEnableArea11 = GlobalData.Instance.IsAreaOpen(11);
			buttonCtrl[(int)BUTTON_KIND.ORIGINAL].SetEnable(isEnableArea11, !isInitEnable);

			// Both challenge buttons share one save flag, so they switch together.
			bool isChallengeOpen = GlobalData.Instance.saveData.param.isChallengeOpen;
			buttonCtrl[(int)BUTTON_KIND.CHALLENGE1].SetEnable(isChallengeOpen, !isInitEnable);
			buttonCtrl[(int)BUTTON_KIND.CHALLENGE2].SetEnable(isChallengeOpen, !isInitEnable);

			// This is recomputed after the SetEnable calls above, so they used the previous value.
			// One inactive button keeps it false, and the next refresh passes true again.
			isInitEnable = true;
			foreach (var e in buttonCtrl)
			{
				if (!e.gameObject.activeInHierarchy)
				{
					isInitEnable = false;
					break;
				}
			}

			isHard = GlobalData.Instance.IsHardModeOpen();
			if (hardButtons)
			{
				hardButtons.SetActive(isHard);
			}
			if (hardLock)
			{
				hardLock.enabled = !isHard;
			}

			isChallenge = GlobalData.Instance.saveData.param.isChallengeOpen;
			if (challengeButtons)
			{
				challengeButtons.SetActive(isChallenge);
			}
			if (challengeLock)
			{
				challengeLock.enabled = !isChallenge;
			}
		}

		void Awake()
		{
			Init();
		}

		public override void Init()
		{
			selButton = BUTTON_KIND.AREA1;
			SetButton(selButton);
			decideButton = BUTTON_KIND.NUM;
			playedButton = BUTTON_KIND.NUM;
			isInitEnable = false;
		}

		void Update()
		{
			// Enabled states refresh only while an animator is present and enabled; input handling
			// below runs either way.
			if (animator && animator.enabled)
			{
				AnimatorStateUpdate();
				UpdateEnabledButton();
			}

			if (!SettingUIManager.Instance.IsHide(SettingUIManager.UI_KIND.BUTTON_SETTING_MENU)) return;
			if (!IsIdle()) return;
			if (!SystemUIManager.Instance.IsHideRankingViewUI()) return;

			// After a confirm, cursor input stops. Cancel clears a confirmed area through
			// ResetButton, but RETURN stays in place.
			if (decideButton != BUTTON_KIND.NUM)
			{
				if (decideButton != BUTTON_KIND.RETURN && InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1))
				{
					ResetButton(decideButton);
				}
				return;
			}

			SetButton(selButton);

			if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.UP, InputManager.PadID.PAD_1))
			{
				AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
				SubButton();
			}
			else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.DOWN, InputManager.PadID.PAD_1))
			{
				AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
				AddButton();
			}
			else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1))
			{
				AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
				RightButton();
			}
			else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.LEFT, InputManager.PadID.PAD_1))
			{
				AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
				LeftButton();
			}

			// Confirm is checked after movement, so a move and an Enter in the same frame confirm
			// the newly selected button. A disabled button cannot be confirmed.
			if (IsEnabledButton(selButton) && InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1))
			{
				decideButton = selButton;
				DesideButton(decideButton);
				return;
			}
			else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1))
			{
				// RETURN blocks further input here while the settings manager switches to SETTING
				// mode.
				AudioManager.Instance.PlaySE(UI_SE.RETURN);
				decideButton = BUTTON_KIND.RETURN;
				SettingUIManager.Instance.SetMode(SettingUIManager.UI_MODE.SETTING);
			}
		}

		/// <summary>
		/// Down key. Without hard mode, AREA5 jumps to ORIGINAL. With hard mode but no challenge,
		/// AREA10 jumps to ORIGINAL. Otherwise the cursor steps forward and wraps at NUM, so
		/// ORIGINAL (12) becomes 13 and then AREA1.
		/// </summary>
		void AddButton()
		{
			if (!isHard && selButton == BUTTON_KIND.AREA5)
			{
				selButton = BUTTON_KIND.ORIGINAL;
				SetButton(selButton);
			}
			else if (!isChallenge && selButton == BUTTON_KIND.AREA10)
			{
				selButton = BUTTON_KIND.ORIGINAL;
				SetButton(selButton);
			}
			else
			{
				selButton++;
				if (selButton >= BUTTON_KIND.NUM)
				{
					selButton = BUTTON_KIND.AREA1;
				}
				SetButton(selButton);
			}
		}

		/// <summary>
		/// Up key, the mirror of AddButton. ORIGINAL returns to AREA5 without hard mode, or to
		/// AREA10 without challenge. Otherwise the cursor steps back, so AREA1 (0) becomes -1 and
		/// wraps to ORIGINAL.
		/// </summary>
		void SubButton()
		{
			if (!isHard && selButton == BUTTON_KIND.ORIGINAL)
			{
				selButton = BUTTON_KIND.AREA5;
				SetButton(selButton);
			}
			else if (!isChallenge && selButton == BUTTON_KIND.ORIGINAL)
			{
				selButton = BUTTON_KIND.AREA10;
				SetButton(selButton);
			}
			else
			{
				selButton--;
				if (selButton < 0)
				{
					selButton = BUTTON_KIND.ORIGINAL;
				}
				SetButton(selButton);
			}
		}

		/// <summary>
		/// With hard mode, AREA1–AREA5 move five ahead, e.g. AREA3 (2) to AREA8 (7). Otherwise
		/// AREA1–2 go to CHALLENGE1, AREA3–4 to CHALLENGE2 and AREA5 to ORIGINAL, or all go to
		/// ORIGINAL when challenge is closed.
		/// </summary>
		void RightButton()
		{
			if (selButton <= BUTTON_KIND.AREA5)
			{
				if (isHard)
				{
					selButton += 5;
				}
				else if (isChallenge)
				{
					if (selButton <= BUTTON_KIND.AREA2)
					{
						selButton = BUTTON_KIND.CHALLENGE1;
					}
					else if (selButton <= BUTTON_KIND.AREA4)
					{
						selButton = BUTTON_KIND.CHALLENGE2;
					}
					else
					{
						selButton = BUTTON_KIND.ORIGINAL;
					}
				}
				else
				{
					selButton = BUTTON_KIND.ORIGINAL;
				}
			}
			else if (selButton <= BUTTON_KIND.AREA7)
			{
				// With challenge open, AREA6–7 go to CHALLENGE1 and AREA8–9 to CHALLENGE2.
				// Otherwise they move back five, e.g. AREA7 (6) to AREA2 (1).
				if (isChallenge)
				{
					selButton = BUTTON_KIND.CHALLENGE1;
				}
				else
				{
					selButton -= 5;
				}
			}
			else if (selButton <= BUTTON_KIND.AREA9)
			{
				if (isChallenge)
				{
					selButton = BUTTON_KIND.CHALLENGE2;
				}
				else
				{
					selButton -= 5;
				}
			}
			else if (selButton <= BUTTON_KIND.AREA10)
			{
				selButton = BUTTON_KIND.ORIGINAL;
			}
			else if (selButton == BUTTON_KIND.CHALLENGE1)
			{
				selButton = BUTTON_KIND.AREA1;
			}
			else if (selButton == BUTTON_KIND.CHALLENGE2)
			{
				selButton = BUTTON_KIND.AREA3;
			}
			else if (selButton == BUTTON_KIND.ORIGINAL)
			{
				selButton = BUTTON_KIND.AREA5;
			}

			if (selButton >= BUTTON_KIND.NUM)
			{
				selButton = BUTTON_KIND.AREA1;
			}
			SetButton(selButton);
		}

		/// <summary>
		/// For AREA1–AREA4 an open challenge takes precedence over hard mode, so AREA2 goes to
		/// CHALLENGE1 even with hard mode open. AREA5 always goes to ORIGINAL, and AREA6–AREA10
		/// move back five.
		/// </summary>
		void LeftButton()
		{
			if (selButton <= BUTTON_KIND.AREA2)
			{
				if (isChallenge)
				{
					selButton = BUTTON_KIND.CHALLENGE1;
				}
				else if (isHard)
				{
					selButton += 5;
				}
				else
				{
					selButton = BUTTON_KIND.ORIGINAL;
				}
			}
			else if (selButton <= BUTTON_KIND.AREA4)
			{
				if (isChallenge)
				{
					selButton = BUTTON_KIND.CHALLENGE2;
				}
				else if (isHard)
				{
					selButton += 5;
				}
				else
				{
					selButton = BUTTON_KIND.ORIGINAL;
				}
			}
			else if (selButton <= BUTTON_KIND.AREA5)
			{
				selButton = BUTTON_KIND.ORIGINAL;
			}
			else if (selButton <= BUTTON_KIND.AREA10)
			{
				selButton -= 5;
			}
			else if (selButton == BUTTON_KIND.CHALLENGE1)
			{
				// CHALLENGE1 and CHALLENGE2 land on AREA6 and AREA8. ORIGINAL lands on AREA10, or
				// on AREA5 without hard mode.
				selButton = BUTTON_KIND.AREA6;
			}
			else if (selButton == BUTTON_KIND.CHALLENGE2)
			{
				selButton = BUTTON_KIND.AREA8;
			}
			else if (selButton == BUTTON_KIND.ORIGINAL)
			{
				if (isHard)
				{
					selButton = BUTTON_KIND.AREA10;
				}
				else
				{
					selButton = BUTTON_KIND.AREA5;
				}
			}

			if (selButton >= BUTTON_KIND.NUM)
			{
				selButton = BUTTON_KIND.AREA1;
			}
			SetButton(selButton);
		}

		/// <summary>
		/// Clears every highlight first, so only kind stays selected; NUM or RETURN leaves none
		/// selected.
		/// </summary>
		public void SetButton(BUTTON_KIND kind)
		{
			UnSelectedButtonAll();
			SelectButton(kind);
		}

		public void SelectButton(BUTTON_KIND kind)
		{
			if (kind >= BUTTON_KIND.NUM) return;
			buttonCtrl[(int)kind].Select();
			if (buttonInfoTxt)
			{
				buttonInfoTxt.SetTextID(buttonCtrl[(int)kind].GetInfoTxtID());
			}
		}

		public void SelectButtonAll()
		{
			foreach(var e in buttonCtrl)
			{
				e.Select();
			}
		}

		public void UnSelectedButton(BUTTON_KIND kind)
		{
			if (kind >= BUTTON_KIND.NUM) return;
			buttonCtrl[(int)kind].UnSelected();
		}

		public void UnSelectedButtonAll()
		{
			foreach (var e in buttonCtrl)
			{
				e.UnSelected();
			}
		}

		void EnabledButton(BUTTON_KIND kind, bool tf)
		{
			if (kind >= BUTTON_KIND.NUM) return;
			buttonCtrl[(int)kind].SetEnable(tf, true);
		}

		/// <summary>
		/// Returns false for NUM, NONE and RETURN, which have no button.
		/// </summary>
		bool IsEnabledButton(BUTTON_KIND kind)
		{
			if (kind >= BUTTON_KIND.NUM) return false;
			return buttonCtrl[(int)kind].IsEnable();
		}

		/// <summary>
		/// Kinds missing from areaIDDic do nothing. Otherwise decideButton returns to NUM before
		/// the view opens, so the menu resumes once Update sees the ranking view hidden.
		/// </summary>
		void DesideButton(BUTTON_KIND kind)
		{
			if (areaIDDic.ContainsKey(kind))
			{
				if (playedButton != kind)
				{
					decideButton = BUTTON_KIND.NUM;
					AudioManager.Instance.PlaySE(UI_SE.DECIDE);
					SystemUIManager.Instance.OpenRankingViewUI(areaIDDic[kind], kind == BUTTON_KIND.CHALLENGE2);
				}
				else
				{
					ResetButton(kind);
				}
			}
		}

		/// <summary>
		/// Returns both markers to NUM, so cursor input resumes on the next frame.
		/// </summary>
		void ResetButton(BUTTON_KIND kind)
		{
			AudioManager.Instance.PlaySE(UI_SE.CANCEL);
			playedButton = BUTTON_KIND.NUM;
			decideButton = BUTTON_KIND.NUM;
		}
	}
}
