/*
 * Shows an error dialog with a title, message and one button, with fonts set for the current
 * language in Awake, and records how the player closed it. Enter on pad 1 stores DECIDE and Cancel
 * stores CANSEL, then the window closes and InputManager's button setting menu flag is undone.
 * Callers read the result through GetDecideState and clear it with ResetDecideState. Input waits
 * while the button setting menu is shown or the window is not idle.
 */
using UnityEngine;

using LORNEREX;

namespace LORNEREX
{
    public class ErrorWindowUI : UIPartController
    {
        public enum DECIDE_STATE
        {
            NONE,
            DECIDE,
            CANSEL,
            /// <summary>
            /// NUM only counts the states.
            /// </summary>
            NUM
        }

        [SerializeField]
        private TranslationTMP titleTxt = null;
        [SerializeField]
        private TranslationTMP infoTxt = null;
        [SerializeField]
        private TranslationTMP buttonTxt = null;
        [SerializeField]
        private UIButtonController button = null;
               
        private LANGUAGE lang;
        private DECIDE_STATE decideState;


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
        public void SetInfoTxt(int id, TMPro.TextAlignmentOptions alignment)
        {
            infoTxt.SetTextID(id, alignment);
        }

        public void SetButtonTxt(int id)
        {
            buttonTxt.SetTextID(id);
        }

        public void SetButton()
        {
            button.Select();
            button.SetActiveCursor(true);
        }

        private void Awake()
        {
            Init();

            // The language is read once, so fonts stay as set here if it changes while this window
            // exists.
            lang = GlobalData.Instance.GetLanguage();
            titleTxt.SetFont(lang);
            infoTxt.SetFont(lang);
            buttonTxt.SetFont(lang);
        }

        public override void Init()
        {
            decideState = DECIDE_STATE.NONE;
        }
        public override void Init(Transform parent)
        {
            GetComponent<RectTransform>().SetParent(parent);
            GetComponent<RectTransform>().offsetMin = Vector2.zero;
            GetComponent<RectTransform>().offsetMax = Vector2.zero;
            GetComponent<RectTransform>().localScale = Vector3.one;

            // Reparenting also clears the previous result, so a reused window starts undecided.
            decideState = DECIDE_STATE.NONE;
        }

        private void Update()
        {
            if (!SettingUIManager.Instance.IsHide(SettingUIManager.UI_KIND.BUTTON_SETTING_MENU))
            {
                return;
            }

            if (IsIdle())
            {
                if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1, false))
                {
                    AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                    decideState = DECIDE_STATE.DECIDE;
                    Close();
                    InputManager.Instance.UndoIsButtonSettingMenu();
                    // Returning right away keeps Cancel from being checked on the same frame.
                    return;
                }

                if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1, false))
                {
                    AudioManager.Instance.PlaySE(UI_SE.CANCEL);
                    decideState = DECIDE_STATE.CANSEL;
                    Close();
                    InputManager.Instance.UndoIsButtonSettingMenu();
                    return;
                }

                // While idle, the button is selected again and its cursor shown on every frame.
                SetButton();
            }
        }

    }
}
