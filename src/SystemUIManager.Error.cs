/*
 * Drives the error message window: OpenErrorWindow fills and opens it, then callers poll the
 * decision state until the player answers. A missing window turns opening and closing into no-ops,
 * reports the window as hidden and leaves the decision at NONE.
 */
using UnityEngine;

namespace LORNEREX
{
    // -------------------------------------
    // システム周りUI管理用
    // - エラーウィンドウ周り
    // -------------------------------------
    public partial class SystemUIManager : Singleton<SystemUIManager>
    {
        /// <summary>
        /// Only the info text takes the alignment, which defaults to centred. The decision is reset
        /// before Open so an earlier answer is not read as this one.
        /// </summary>
        public void OpenErrorWindow(int titleTxtID, int infoTxtID, int buttonTxtID, TMPro.TextAlignmentOptions alignment = TMPro.TextAlignmentOptions.Center)
        {
            if (errorWindowUI == null)
            {
                return;
            }

            errorWindowUI.SetTitleTxt(titleTxtID);
            errorWindowUI.SetInfoTxt(infoTxtID, alignment);
            errorWindowUI.SetButtonTxt(buttonTxtID);
            errorWindowUI.SetButton();
            ResetErrorDecideState();
            errorWindowUI.Open();
            InputManager.Instance.SetIsButtonSettingMenu(false, true);
        }

        public void CloseErrorWindow()
        {
            if (errorWindowUI == null)
            {
                return;
            }

            errorWindowUI.Close();
        }

        public bool IsHideErrorWindow()
        {
            if (errorWindowUI == null)
            {
                return true;
            }

            return errorWindowUI.IsHide();
        }

        public ErrorWindowUI.DECIDE_STATE GetErrorDecideState()
        {
            if (errorWindowUI == null)
            {
                return ErrorWindowUI.DECIDE_STATE.NONE;
            }

            return errorWindowUI.GetDecideState();
        }

        public bool IsErrorDecideState()
        {
            // Counts as decided only for a value that is neither NONE nor CANSEL, so a cancel is
            // not treated as a confirmed answer. The state is read once for each comparison.
            return (GetErrorDecideState() != ErrorWindowUI.DECIDE_STATE.NONE && GetErrorDecideState() != ErrorWindowUI.DECIDE_STATE.CANSEL);
        }

        public void ResetErrorDecideState()
        {
            if (errorWindowUI != null)
            {
                errorWindowUI.ResetDecideState();
            }
        }
    }
}
