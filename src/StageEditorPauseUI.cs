/*
 * Drives the stage-editor pause menu. Each frame it moves a highlighted cursor over five buttons
 * with the pad and reacts to the enter, cancel and pause keys. The outcome goes into decideButton,
 * which other code polls through GetDecideButton. While the play manual, the basic setting menu or
 * a confirmation window is open, the menu only tracks that state, and giving up or retrying is
 * committed only after the shared select window reports the RIGHT choice. Init must run before
 * input is handled so the cursor, the decision and the shared select-window result start clean;
 * Awake calls it, and it can be called again.
 */
using UnityEngine;

namespace LORNEREX {
    /// <summary>
    /// ポーズＵＩ制御
    /// </summary>
    public class StageEditorPauseUI : UIPartController {
        /// <summary>
        /// ボタン
        /// </summary>
        public enum BUTTON_KIND {
            /// <summary>
            /// The values double as indices into buttonCtrl and are stepped numerically by
            /// AddButton and SubButton, so element n of the serialized array is the button for
            /// value n, from RETURN (0) to PLAY_MANUAL (4).
            /// </summary>
            RETURN,
            GIVEUP,
            RETRY,
            BASIC_SETTING,
            PLAY_MANUAL,

            /// <summary>
            /// NUM is the button count and also means no decision yet; NONE shares its value, so
            /// the range checks below reject both.
            /// </summary>
            NUM,
            NONE = NUM,
        };


        //----------------------------------------------------------------------
        // パラメータ
        //----------------------------------------------------------------------
        // 各ボタン制御.
        [SerializeField]
        private UIButtonController[] buttonCtrl;

        private BUTTON_KIND selButton;						// 選択ボタン.
        /// <summary>
        /// Stays NUM until a choice is made; PLAY_MANUAL and BASIC_SETTING are held only while
        /// their screens are open and drop back to NUM when they close.
        /// </summary>
        private BUTTON_KIND decideButton = BUTTON_KIND.NUM;	// 決定ボタン.
        /// <summary>
        /// Set when a confirmation window is opened, so the first frame after it closes is skipped
        /// before its result is read.
        /// </summary>
        private bool isSelect;
        /// <summary>
        /// Counts passes through the input stage since Init; the first pass returns early, so no
        /// cursor or enter input is taken on it.
        /// </summary>
        private int cnt;                                                // 上下同時で決定になるのを防ぐ用





        //----------------------------------------------------------------------
        /// <summary>
        /// 選択ボタン設定
        /// </summary>
        //----------------------------------------------------------------------
        public void SetSelButton(BUTTON_KIND kind)	{ selButton = kind; }



        //----------------------------------------------------------------------
        /// <summary>
        /// 決定ボタン取得
        /// </summary>
        //----------------------------------------------------------------------
        public BUTTON_KIND GetDecideButton() { return decideButton; }



        //----------------------------------------------------------------------
        /// <summary>
        /// 生成された時に呼ばれる
        /// </summary>
        //----------------------------------------------------------------------
        private void Awake() {
            Init();
        }



        //----------------------------------------------------------------------
        /// <summary>
        /// 初期化処理
        /// </summary>
        //----------------------------------------------------------------------
        public override void Init() { 
            // The cursor always restarts on RETURN and is highlighted at once, before the first
            // Update.
            selButton = BUTTON_KIND.RETURN;
            SetButton(selButton);
            decideButton = BUTTON_KIND.NUM;
            isSelect = false;
            cnt = 0;
            // Clears any leftover result in the shared select window, so an earlier RIGHT answer
            // cannot commit GIVEUP or RETRY.
            SystemUIManager.Instance.ResetSelectDecideState();
            // Puts input into menu mode; the enter-on-RETURN, GIVEUP and RETRY paths call this
            // again with false.
            InputManager.Instance.SetIsButtonSettingMenu(true, true);
        }


        //----------------------------------------------------------------------
        /// <summary>
        /// 更新
        /// </summary>
        //----------------------------------------------------------------------
        private void Update() {
            // Animator state advances every frame, even when the checks below return early.
            AnimatorStateUpdate();

            // Nothing is handled while the button setting menu is showing or this UI is not idle.
            if (SettingUIManager.Instance.IsHide(SettingUIManager.UI_KIND.BUTTON_SETTING_MENU) == false) { return; }
            if (IsIdle() == false) { return; }

            // While the play manual is open the decision is pinned to PLAY_MANUAL; on the first
            // frame after it closes the decision returns to NUM and that frame does no input
            // handling.
            if (SystemUIManager.Instance.IsHidePlayManualUI() == false) {
                decideButton = BUTTON_KIND.PLAY_MANUAL;
                return;
            } else {

                if (decideButton == BUTTON_KIND.PLAY_MANUAL) {
                    decideButton = BUTTON_KIND.NUM;
                    return;
                }
            }


            // Same hold-and-release pattern as the play manual, for the basic setting menu and
            // BASIC_SETTING.
            if (SettingUIManager.Instance.IsHide(SettingUIManager.UI_KIND.BASIC_SETTING_MENU) == false) {
                decideButton = BUTTON_KIND.BASIC_SETTING;
                return;
            } else {
                if (decideButton == BUTTON_KIND.BASIC_SETTING) {
                    decideButton = BUTTON_KIND.NUM;
                    return;
                }
            }


            // A committed decision (RETURN, GIVEUP or RETRY) freezes the menu until Init runs
            // again.
            if (decideButton != BUTTON_KIND.NUM) { return; }

            // While a confirmation window is up, input belongs to it.
            if (SystemUIManager.Instance.IsHideSelectWindow() == false) { return; }
            // The frame right after the window closes only clears the flag; its result is read on
            // the next frame.
            if (isSelect == true) {
                isSelect = false;
                return;
            } else {
                ++cnt;
                // cnt reaches 1 on the first pass after Init, which returns here; from the second
                // pass on, input is handled.
                if (cnt <= 1) { return; }

                // A confirmation result is pending. Only the RIGHT answer commits GIVEUP or RETRY,
                // leaves menu input mode and clears the shared result; any other answer leaves
                // decideButton at NUM and the menu carries on.
                if (SystemUIManager.Instance.IsSelectDecideState() == true) {
                    switch (selButton) {
                        // ゲームを中断
                        case BUTTON_KIND.GIVEUP:
                            if (SystemUIManager.Instance.GetSelectDecideState() == SelectWindowUI.DECIDE_STATE.RIGHT) {
                                InputManager.Instance.SetIsButtonSettingMenu(false, true);
                                decideButton = selButton;
                                SystemUIManager.Instance.ResetSelectDecideState();
                            }
                            break;

                        // ゲームをやり直す
                        case BUTTON_KIND.RETRY:
                            if (SystemUIManager.Instance.GetSelectDecideState() == SelectWindowUI.DECIDE_STATE.RIGHT) {
                                InputManager.Instance.SetIsButtonSettingMenu(false, true);
                                decideButton = selButton;
                                SystemUIManager.Instance.ResetSelectDecideState();
                            }
                            break;
                    }
                }
            }

            // Skipped when the block above committed a decision on this same frame.
            if (decideButton == BUTTON_KIND.NUM) {
                // ボタン切り替え.
                if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.UP, InputManager.PadID.PAD_1)) {
                    AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                    // UP moves toward RETURN and DOWN toward PLAY_MANUAL, both wrapping; only one
                    // direction is taken per frame, and UP is checked first.
                    SubButton();
                } else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.DOWN, InputManager.PadID.PAD_1)) {
                    AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                    AddButton();
                }

                // 決定ボタンを押して設定メニュー画面へ.
                if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1)) {
                    var decBtn = selButton;
                    switch (selButton) {

                        // ポーズを解除
                        default:
                            // The default case covers RETURN: settings are hidden, the pause UI is
                            // closed, menu input mode is left, and RETURN is recorded.
                            AudioManager.Instance.PlaySE(UI_SE.RETURN);
                            SettingUIManager.Instance.SetMode(SettingUIManager.UI_MODE.HIDE, SettingUIManager.OPEN_SCENE.PAUSE);
                            StageUIManager.Instance.Close(StageUIManager.UI_KIND.PAUSE);
                            InputManager.Instance.SetIsButtonSettingMenu(false, true);
                            decideButton = decBtn;
                            break;

                        // ゲームを中断
                        case BUTTON_KIND.GIVEUP:
                            AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                            // GIVEUP and RETRY only open the shared confirmation window and set
                            // isSelect here; the decision is committed on a later frame from the
                            // window's result.
                            SystemUIManager.Instance.OpenSelectWindow(56, 603, 59, 58, true);
                            isSelect = true;
                            break;

                        // ゲームをやり直す
                        case BUTTON_KIND.RETRY:
                            AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                            SystemUIManager.Instance.OpenSelectWindow(56, 586, 59, 58, true);
                            isSelect = true;
                            break;

                        // 設定
                        case BUTTON_KIND.BASIC_SETTING:
                            AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                            // Opens the basic setting menu and records BASIC_SETTING; the checks
                            // at the top of Update then hold or clear it.
                            SettingUIManager.Instance.SetMode(SettingUIManager.UI_MODE.BASIC_SETTING, SettingUIManager.OPEN_SCENE.EDITOR_PAUSE);
                            decideButton = decBtn;
                            break;

                        // 遊び方
                        case BUTTON_KIND.PLAY_MANUAL:
                            AudioManager.Instance.PlaySE(UI_SE.DECIDE);

                            // The manual opens in its challenge form when the global game mode is
                            // CHALLENGE. decideButton stays NUM here and becomes PLAY_MANUAL on a
                            // later frame, once the manual reports itself shown.
                            SystemUIManager.Instance.OpenPlayManualUI(GlobalData.Instance.GetGameMode() == GAME_MODE.CHALLENGE);
                            break;
                    }
                } else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1)
                 || InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.PAUSE, InputManager.PadID.PAD_1)) {
                    // 決定ボタンを押さずにキャンセルコマンドが押されたからポーズメニュー終了.
                    AudioManager.Instance.PlaySE(UI_SE.RETURN);
                    // Cancel or pause records RETURN without closing the pause UI or leaving menu
                    // input mode, unlike choosing RETURN with enter.
                    decideButton = BUTTON_KIND.RETURN;
                }

                // Refreshes the highlight every frame so a cursor move shows immediately.
                SetButton(selButton);
            }
        }


        //----------------------------------------------------------------------
        /// <summary>
        /// ボタンを下にずらす
        /// </summary>
        //----------------------------------------------------------------------
        private void AddButton() {
            // Wraps past the last button: PLAY_MANUAL (4) + 1 = 5 = NUM becomes RETURN.
            selButton = (BUTTON_KIND)((int)selButton + 1);
            if ((int)selButton >= (int)BUTTON_KIND.NUM) { selButton = BUTTON_KIND.RETURN; }
        }


        //----------------------------------------------------------------------
        /// <summary>
        /// ボタンを上にずらす
        /// </summary>
        //----------------------------------------------------------------------
        private void SubButton() {
            selButton = (BUTTON_KIND)((int)selButton - 1);
            // Wraps before the first button: RETURN (0) - 1 = -1 becomes PLAY_MANUAL.
            if ((int)selButton < 0) { selButton = BUTTON_KIND.PLAY_MANUAL; }
        }




        //----------------------------------------------------------------------
        /// <summary>
        /// ボタン設定
        /// </summary>
        //----------------------------------------------------------------------
        public void SetButton(BUTTON_KIND kind) {
            // Everything is unselected first, so at most one button stays highlighted; a kind at
            // or above NUM leaves none highlighted.
            UnSelectedButtonAll();
            SelectButton(kind);
        }


        //----------------------------------------------------------------------
        /// <summary>
        /// 使用可能ボタン設定
        /// </summary>
        //----------------------------------------------------------------------
        public void SetEnableeButton(BUTTON_KIND kind, bool tf) {
            // Values at or above NUM, NONE included, are ignored instead of indexing buttonCtrl.
            if ((int)kind >= (int)BUTTON_KIND.NUM) { return; }

            buttonCtrl[(int)kind].SetEnable(tf);
        }


        //----------------------------------------------------------------------
        /// <summary>
        /// ボタン選択
        /// </summary>
        //----------------------------------------------------------------------
        public void SelectButton(BUTTON_KIND kind) {
            // Same range guard as SetEnableeButton.
            if ((int)kind >= (int)BUTTON_KIND.NUM) { return; }

            buttonCtrl[(int)kind].Select();
        }


        //----------------------------------------------------------------------
        /// <summary>
        /// ボタン選択（全て）
        /// </summary>
        //----------------------------------------------------------------------
        public void SelectButtonAll() {
            foreach (var ctrl in buttonCtrl) {
                ctrl.Select();
            }
        }


        //----------------------------------------------------------------------
        /// <summary>
        /// ボタン非選択
        /// </summary>
        //----------------------------------------------------------------------
        public void UnSelectedButton(BUTTON_KIND kind) {
            if ((int)kind >= (int)BUTTON_KIND.NUM) { return; }

            buttonCtrl[(int)kind].UnSelected();
        }


        //----------------------------------------------------------------------
        /// <summary>
        /// ボタン非選択（全て）
        /// </summary>
        //----------------------------------------------------------------------
        public void UnSelectedButtonAll() {
            // SetButton calls this to clear every highlight before selecting a single button.
            foreach (var ctrl in buttonCtrl) {
                ctrl.UnSelected();
            }
        }
    }
}
