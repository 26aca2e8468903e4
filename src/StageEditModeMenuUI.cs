/*
 * Runs the stage editor's horizontal button menu from pad 1 input. Each frame, Update waits until
 * the animator is idle and skips one frame after Init. It then either disables every button but
 * the current one, when the UI manager is not in MENU mode, or handles left/right moves and Enter.
 * Enter stores the chosen button in decideButton and switches both the UI mode and the editor
 * mode. The stored choice blocks further input until Init resets it to NUM, while selButton keeps
 * the cursor position across Init calls.
 */
using UnityEngine;

namespace LORNEREX
{
    public class StageEditModeMenuUI : UIPartController
    {
        [SerializeField]
        private UIButtonController[] buttonCtrl;

        [SerializeField]
        private TranslationTMP buttonInfoTxt;

        /// <summary>
        /// Values are used directly as indexes into buttonCtrl, so the array is expected to have
        /// one entry per kind from IMAGE to PLAY. NUM is 9, the number of real buttons, and NONE is
        /// the same value.
        /// </summary>
        public enum BUTTON_KIND
        {
            IMAGE,
            BLOCK,
            WIND,
            PLAYER,
            ENEMY,
            FOOD,
            TIME,
            SETTING,
            PLAY,

            NUM,
            NONE = NUM,
        }

        private BUTTON_KIND selButton;
        /// <summary>
        /// NUM here means no button has been decided yet. Update accepts input only while it holds
        /// this value.
        /// </summary>
        private BUTTON_KIND decideButton = BUTTON_KIND.NUM;

        private bool _inputWait;

        public BUTTON_KIND GetDecideButton() { return decideButton; }

        /// <summary>
        /// Puts the editor into MENU mode before Init highlights the starting IMAGE button.
        /// </summary>
        private void Awake()
        {
            selButton = BUTTON_KIND.IMAGE;
            Singleton<StageEditModeManager>.Instance.SetEditterMode(StageEditModeManager.EDITTER_MODE.MENU);

            Init();
        }
        /// <summary>
        /// Highlights the remembered selection rather than the first button, clears any earlier
        /// decision, and sets the one-frame input wait.
        /// </summary>
        public override void Init()
        {
            SetButton(selButton);
            decideButton = BUTTON_KIND.NUM;

            _inputWait = true;

            InputManager.Instance.SetIsButtonSettingMenu(true);
        }

        private void Update()
        {
            AnimatorStateUpdate();

            if (!IsIdle()) return;
            // The first idle frame after Init only clears the flag, so input is read no sooner
            // than the next idle frame.
            if (_inputWait) { _inputWait = false; return; }

            // Outside MENU mode only the selected button stays enabled, and the method returns
            // before any cursor or Enter input is read.
            if (Singleton<StageEditModeUIManager>.Instance.GetUIMode() != StageEditModeUIManager.UI_MODE.MENU)
            {
                SetEnableButtonAll(false);
                SetEnableButton(true, selButton);
                return;
            }
            if (!Singleton<SettingUIManager>.Instance.IsHide(SettingUIManager.UI_KIND.BUTTON_SETTING_MENU)) return;
            if (decideButton != BUTTON_KIND.NUM) return;
            if (!Singleton<SystemUIManager>.Instance.IsHideAchievementWindow()) return;
            if (!Singleton<SystemUIManager>.Instance.IsHideErrorWindow()) return;
            if (decideButton != BUTTON_KIND.NUM) return;

            // Re-enabling every button and reapplying the selection each frame undoes the state
            // left by the non-menu branch once the UI returns to MENU.
            SetEnableButtonAll(true);
            SetButton(selButton);

            // Left and right use repeat input, so holding a direction keeps stepping. Enter uses
            // trigger input and fires once per press. A move in the same frame runs first, so
            // Enter decides the newly selected button.
            if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.LEFT, InputManager.PadID.PAD_1)) // left
            {
                AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                SubButton();
            }
            else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1)) // right
            {
                AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                AddButton();
            }

            if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1))
            {
                // Once set, this makes the NUM check above return early on later frames, so a
                // single menu choice is acted on until Init runs again.
                decideButton = selButton;

                switch (decideButton)
                {
                    // IMAGE, TIME and SETTING change only the UI mode and leave the editor in MENU
                    // mode. The placement buttons also set the matching editor mode.
                    case BUTTON_KIND.IMAGE:
                        AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                        Singleton<StageEditModeUIManager>.Instance.SetMode(StageEditModeUIManager.UI_MODE.IMAGE);
                        Singleton<StageEditModeManager>.Instance.SetEditterMode(StageEditModeManager.EDITTER_MODE.MENU);
                        break;

                    case BUTTON_KIND.BLOCK:
                        AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                        Singleton<StageEditModeUIManager>.Instance.SetMode(StageEditModeUIManager.UI_MODE.BLOCK);
                        Singleton<StageEditModeManager>.Instance.SetEditterMode(StageEditModeManager.EDITTER_MODE.BLOCK);
                        break;

                    case BUTTON_KIND.WIND:
                        AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                        Singleton<StageEditModeUIManager>.Instance.SetMode(StageEditModeUIManager.UI_MODE.WIND);
                        Singleton<StageEditModeManager>.Instance.SetEditterMode(StageEditModeManager.EDITTER_MODE.WIND);
                        break;

                    case BUTTON_KIND.PLAYER:
                        AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                        Singleton<StageEditModeUIManager>.Instance.SetMode(StageEditModeUIManager.UI_MODE.PLAYER);
                        Singleton<StageEditModeManager>.Instance.SetEditterMode(StageEditModeManager.EDITTER_MODE.PLAYER);
                        break;

                    case BUTTON_KIND.ENEMY:
                        AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                        Singleton<StageEditModeUIManager>.Instance.SetMode(StageEditModeUIManager.UI_MODE.ENEMY);
                        Singleton<StageEditModeManager>.Instance.SetEditterMode(StageEditModeManager.EDITTER_MODE.ENEMY);
                        break;

                    case BUTTON_KIND.FOOD:
                        AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                        Singleton<StageEditModeUIManager>.Instance.SetMode(StageEditModeUIManager.UI_MODE.FOOD);
                        Singleton<StageEditModeManager>.Instance.SetEditterMode(StageEditModeManager.EDITTER_MODE.FOOD);
                        break;

                    case BUTTON_KIND.TIME:
                        AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                        Singleton<StageEditModeUIManager>.Instance.SetMode(StageEditModeUIManager.UI_MODE.TIME);
                        Singleton<StageEditModeManager>.Instance.SetEditterMode(StageEditModeManager.EDITTER_MODE.MENU);
                        break;

                    case BUTTON_KIND.SETTING:
                        AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                        Singleton<StageEditModeUIManager>.Instance.SetMode(StageEditModeUIManager.UI_MODE.SETTING_MENU);
                        Singleton<StageEditModeManager>.Instance.SetEditterMode(StageEditModeManager.EDITTER_MODE.MENU);
                        break;

                    case BUTTON_KIND.PLAY:
                        AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                        // Stores the edited stage data before the UI switches to PLAY mode.
                        Singleton<StageEditModeManager>.Instance.SetEditStageData();
                        Singleton<StageEditModeUIManager>.Instance.SetMode(StageEditModeUIManager.UI_MODE.PLAY);
                        Singleton<StageEditModeManager>.Instance.SetEditterMode(StageEditModeManager.EDITTER_MODE.MENU);
                        break;

                    default:
                        GlobalData.Instance.DataSave();
                        AudioManager.Instance.PlaySE(UI_SE.RETURN);
                        Singleton<StageEditModeUIManager>.Instance.SetMode(StageEditModeUIManager.UI_MODE.HIDE);
                        Singleton<StageEditModeManager>.Instance.SetEditterMode(StageEditModeManager.EDITTER_MODE.MENU);
                        break;
                }
            }
        }
        /// <summary>
        /// Wraps past the last button, for example PLAY (8) + 1 = NUM (9), which resets to IMAGE
        /// (0).
        /// </summary>
        private void AddButton()
        {
            selButton++;
            if (selButton >= BUTTON_KIND.NUM)
            {
                selButton = BUTTON_KIND.IMAGE;
            }
            SetButton(selButton);
        }
        /// <summary>
        /// Wraps below the first button: IMAGE (0) - 1 = -1, which is below zero and becomes PLAY
        /// (8).
        /// </summary>
        private void SubButton()
        {
            selButton--;
            if (selButton < 0)
            {
                selButton = BUTTON_KIND.PLAY;
            }
            SetButton(selButton);
        }
        /// <summary>
        /// Clears every highlight before selecting one, so only the given kind stays highlighted.
        /// </summary>
        public void SetButton( BUTTON_KIND kind)
        {
            UnSelectedButtonAll();
            SelectButton(kind);
        }
        public void SelectButton(BUTTON_KIND kind)
        {
            // Kinds at or above NUM, including NONE, are ignored. The check does not cover
            // negative values.
            if (kind >= BUTTON_KIND.NUM) return;
        
            // ボタンを選択状態にする
            buttonCtrl[(int)kind].Select();

            // テキストにボタン情報を表示
            if(buttonInfoTxt)
            {
                buttonInfoTxt.SetTextID(buttonCtrl[(int)kind].GetInfoTxtID());
            }
        }
        /// <summary>
        /// Highlights every button without updating the info text.
        /// </summary>
        public void SelectButtonAll()
        {
            foreach (UIButtonController ctrl in buttonCtrl)
            {
                ctrl.Select();
            }
        }
        public void UnSelectedButton(BUTTON_KIND kind)
        {
            if (kind >= BUTTON_KIND.NUM) return;

            // ボタンを解除
            buttonCtrl[(int)kind].UnSelected();
        }
        public void UnSelectedButtonAll()
        {
            foreach (UIButtonController ctrl in buttonCtrl)
            {
                ctrl.UnSelected();
            }
        }
        /// <summary>
        /// Changes only whether buttons are enabled and leaves their selection highlight as it is.
        /// </summary>
        public void SetEnableButtonAll(bool tf)
        {
            foreach (UIButtonController ctrl in buttonCtrl)
            {
                ctrl.SetEnable(tf);
            }
        }
        public void SetEnableButton(bool tf, BUTTON_KIND kind)
        {
            // Uses the same NUM guard as SelectButton, so NONE changes no button.
            if (kind >= BUTTON_KIND.NUM) return;
            buttonCtrl[(int)kind].SetEnable(tf);
        }
    }
}
