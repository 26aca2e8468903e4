/*
 * Drives the two-button select window: OpenSelectWindow fills and opens it, then callers poll the
 * decision state. A missing window makes each call a no-op, or an answer of hidden and undecided.
 */
using UnityEngine;

namespace LORNEREX
{
    // -------------------------------------
    // システム周りUI管理用
    // - セレクトウィンドウ周り
    // -------------------------------------
    public partial class SystemUIManager : Singleton<SystemUIManager>
    {
        /// <summary>
        /// SetButtonTxt takes true for the left button and false for the right. isSelectedLeft,
        /// which defaults to the left, goes to SetButton to set the starting selection. The
        /// decision is cleared before Open so a previous answer is not mistaken for this one.
        /// </summary>
        public void OpenSelectWindow(int titleTxtID, int infoTxtID, int buttonTxtLID, int buttonTxtRID, bool isSelectedLeft = true)
        {
            if (selectWindowUI == null)
            {
                return;
            }

            selectWindowUI.SetTitleTxt(titleTxtID);
            selectWindowUI.SetInfoTxt(infoTxtID);
            selectWindowUI.SetButtonTxt(true, buttonTxtLID);
            selectWindowUI.SetButtonTxt(false, buttonTxtRID);
            selectWindowUI.SetButton(isSelectedLeft);
            ResetSelectDecideState();
            selectWindowUI.Open();
            InputManager.Instance.SetIsButtonSettingMenu(false, true);
        }

        public void CloseSelectWindow()
        {
            if (selectWindowUI == null)
            {
                return;
            }

            selectWindowUI.Close();
        }

        public bool IsHideSelectWindow()
        {
            if (selectWindowUI == null)
            {
                return true;
            }

            return selectWindowUI.IsHide();
        }

        public SelectWindowUI.DECIDE_STATE GetSelectDecideState()
        {
            if (selectWindowUI == null)
            {
                return SelectWindowUI.DECIDE_STATE.NONE;
            }

            return selectWindowUI.GetDecideState();
        }

        public bool IsSelectDecideState()
        {
            // A decision counts only when it is neither NONE nor CANSEL, so a cancel looks the
            // same as no answer here. Use GetSelectDecideState to tell the two apart.
            return (GetSelectDecideState() != SelectWindowUI.DECIDE_STATE.NONE && GetSelectDecideState() != SelectWindowUI.DECIDE_STATE.CANSEL);
        }

        public void ResetSelectDecideState()
        {
            if (selectWindowUI != null)
            {
                selectWindowUI.ResetDecideState();
            }
        }
    }
}
