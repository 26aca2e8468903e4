/*
 * Drives the settings menu: six buttons where up and down input moves the selection and Enter
 * hands off to SettingUIManager or SystemUIManager. Update runs every frame but acts only while
 * this window is idle and the button-setting menu is hidden. decideButton works as a shared lock.
 * NUM means the list accepts input; any other value means a chosen item, the play manual, the
 * confirmation window or a cancel still owns the screen. Init puts the highlight back on selButton
 * and clears that lock, and SettingUIManager calls it each time it opens this menu.
 */
using System.Linq;
using UnityEngine;

namespace LORNEREX
{
    public class SettingMenuUI : UIPartController
    {
        /// <summary>
        /// Values 0 to 5 index buttonCtrl and set the cycling order. NUM is both the button count
        /// and the "nothing decided" marker, so NONE equals it. RETURN (7) lies past NUM and is
        /// used only as a decision value, never as a button.
        /// </summary>
        public enum BUTTON_KIND
        {
            BASIC_SETTING = 0,
            ALBUM,
            PLAY_MANUAL,
            RANKING,
            CREDIT,
            RETURN_TITLE,
            NUM,
            NONE = NUM,
            RETURN,
        };

        /// <summary>
        /// Starts at NUM, so the list accepts input. Callers read it through GetDecideButton to
        /// learn what the player picked.
        /// </summary>
        private BUTTON_KIND decideButton = BUTTON_KIND.NUM;

        /// <summary>
        /// Must hold one controller per button, in BUTTON_KIND order from BASIC_SETTING to
        /// RETURN_TITLE, because the enum value is used directly as the array index.
        /// </summary>
        [SerializeField]
        private UIButtonController[] buttonCtrl;

        /// <summary>
        /// Optional. When assigned, it shows the info text of the highlighted button.
        /// </summary>
        [SerializeField]
        private TranslationTMP buttonInfoTxt;

        /// <summary>
        /// Set only in Awake. Init does not reset it, so reopening the menu keeps the last
        /// highlighted button.
        /// </summary>
        private BUTTON_KIND selButton;

        public BUTTON_KIND GetDecideButton()
        {
            return decideButton;
        }

        void Awake()
        {
            selButton = BUTTON_KIND.BASIC_SETTING;
            // Awake sets selButton before Init, because Init reads it to place the first
            // highlight.
            Init();
        }
        public override void Init()
        {
            //フィールド変数初期化
            SetButton(selButton);
            // Setting NUM releases any lock left over from the last time the menu was open.
            decideButton = BUTTON_KIND.NUM;

            //ランキング記録設定有効ならボタン有効
            bool enableRanking = GlobalData.Instance.saveData.param.rankingOnOff && Steamworks.SteamUser.BLoggedOn();
            // The ranking button is usable only when the saved ranking option is on and Steam
            // reports the user logged on.
            SetEnableButton(BUTTON_KIND.RANKING, enableRanking);
        }

        // 更新
        void Update()
        {
            //ウィンドウアニメチェック
            AnimatorStateUpdate();
            // Nothing below runs until IsIdle reports true, right after the animator state has
            // been refreshed.
            if (!IsIdle()) return;

            //プレイマニュアルが開いていたら
            if (!SystemUIManager.Instance.IsHidePlayManualUI())
            {
                // While the play manual is showing, this value keeps the list locked. The next
                // branch waits for the manual to close.
                decideButton = BUTTON_KIND.PLAY_MANUAL;
                return;
            }

            //メニューが表示されていなかったら
            if (!SettingUIManager.Instance.IsHide(SettingUIManager.UI_KIND.BUTTON_SETTING_MENU)) return;

            //プレイマニュアルセレクト解除
            if (decideButton == BUTTON_KIND.PLAY_MANUAL)
            {
                // The manual has closed, so the lock is released. Input is still skipped for the
                // rest of this frame.
                decideButton = BUTTON_KIND.NUM;
                return;
            }
            //タイトルに戻るで選択したら
            else if (decideButton == BUTTON_KIND.RETURN_TITLE)
            {
                // The confirmation window opened by RETURN_TITLE is still up, so wait for its
                // answer.
                if (!SystemUIManager.Instance.IsHideSelectWindow()) return;

                //はいを選択したら
                if(SystemUIManager.Instance.GetSelectDecideState() == SelectWindowUI.DECIDE_STATE.RIGHT)
                {
                    // The RIGHT answer goes back to the title. BASIC_SETTING is not NUM, so the
                    // list stays locked until Init runs again.
                    Mother.Instance.ReturnTitle();
                    decideButton = BUTTON_KIND.BASIC_SETTING;
                }
                else
                {
                    // Any other answer releases the lock and the menu takes input again.
                    decideButton = BUTTON_KIND.NUM;
                }
                return;
            }

            //簡単SelectWindow開いていたら
            if (decideButton != BUTTON_KIND.NUM) return;

            //アルバムが開いたら
            if (!SettingUIManager.Instance.IsHide(SettingUIManager.UI_KIND.ALBUM)) return;

            //ランキングが開いたら
            if (!SettingUIManager.Instance.IsHide(SettingUIManager.UI_KIND.RANKING)) return;

            //プレイマニュアル下ウィンドウ開いていたら
            if (decideButton != BUTTON_KIND.NUM) return;

            //ランキング記録設定有効ならボタン有効
            bool enableRanking = GlobalData.Instance.saveData.param.rankingOnOff && Steamworks.SteamUser.BLoggedOn(); ;
            // The ranking button is checked again on every idle frame, so a change in Steam login
            // or in the saved option shows without reopening the menu.
            SetEnableButton(BUTTON_KIND.RANKING, enableRanking);

            // ボタンのセット
            SetButton(selButton);

            //上を押したら
            if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.UP))
            {
                AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                // Up moves to the previous button and wraps at the top. The Enter check below then
                // sees the new selection.
                SubButton();
            }
            //下を押したら
            else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.DOWN))
            {
                AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                AddButton();
            }

            //決定
            if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER))
            {
                //無効なら抜ける
                if (!IsEnableButton(selButton))
                {
                    // A disabled button, such as RANKING when it is off, only plays the cancel
                    // sound. decideButton does not change.
                    AudioManager.Instance.PlaySE(UI_SE.CANCEL);
                    return;
                }

                // The lock is set before acting. Each branch keeps it at the chosen value until
                // Init, or one of the play-manual or confirmation paths above, brings it back to
                // NUM.
                decideButton = selButton;
                switch (decideButton)
                {
                    //基本設定
                    case BUTTON_KIND.BASIC_SETTING:
                        AudioManager.Instance.PlaySE(UI_SE.DECIDE);

                        // SettingUIManager.SetMode with DEFAULT keeps the scene it already stored,
                        // so the scene these settings were opened from is preserved.
                        SettingUIManager.Instance.SetMode(SettingUIManager.UI_MODE.BASIC_SETTING,SettingUIManager.OPEN_SCENE.DEFAULT);
                        break;
                    //アルバム
                    case BUTTON_KIND.ALBUM:
                        AudioManager.Instance.PlaySE(UI_SE.DECIDE);

                        SettingUIManager.Instance.SetMode(SettingUIManager.UI_MODE.ALBUM,SettingUIManager.OPEN_SCENE.DEFAULT);
                        break;
                    //プレイマニュアル
                    case BUTTON_KIND.PLAY_MANUAL:
                        AudioManager.Instance.PlaySE(UI_SE.DECIDE);

                        // The play manual belongs to SystemUIManager. Its open state is tracked
                        // through IsHidePlayManualUI at the top of Update.
                        SystemUIManager.Instance.OpenPlayManualUI(false);
                        break;
                    //ランキング
                    case BUTTON_KIND.RANKING:
                        // Login is checked again at press time. If Steam is logged off, no sound
                        // plays and no window opens.
                        if (Steamworks.SteamUser.BLoggedOn())
                        {
                            AudioManager.Instance.PlaySE(UI_SE.DECIDE);

                            SettingUIManager.Instance.SetMode(SettingUIManager.UI_MODE.RANKING,SettingUIManager.OPEN_SCENE.DEFAULT);
                        }
                        break;
                    //クレジット
                    case BUTTON_KIND.CREDIT:
                        AudioManager.Instance.PlaySE(UI_SE.DECIDE);

                        SettingUIManager.Instance.SetMode(SettingUIManager.UI_MODE.CREDIT,SettingUIManager.OPEN_SCENE.DEFAULT);
                        break;
         
                    //タイトルに戻る
                    case BUTTON_KIND.RETURN_TITLE:
                        // The answer is not read here. Later frames pick it up through the
                        // RETURN_TITLE branch near the top of Update.
                        AudioManager.Instance.PlaySE(UI_SE.DECIDE);

                        //最終確認ウィンドウ
                        SystemUIManager.Instance.OpenSelectWindow(
                            SYSTEM_TXT.RETURN_TITLE_WINDOW_TITLE,
                            SYSTEM_TXT.RETURN_TITLE_WINDOW_INFO,
                            SYSTEM_TXT.RETURN_TITLE_WINDOW_YES,
                            SYSTEM_TXT.RETURN_TITLE_WINDOW_NO,
                            true);

                        break;
                    //数
                    case BUTTON_KIND.NUM:
                        GlobalData.Instance.DataSave();

                        AudioManager.Instance.PlaySE(UI_SE.RETURN);

                        SettingUIManager.Instance.SetMode(SettingUIManager.UI_MODE.HIDE, SettingUIManager.OPEN_SCENE.DEFAULT);
                        break;
                    //戻る
                    case BUTTON_KIND.RETURN:
                        AudioManager.Instance.PlaySE(UI_SE.DECIDE);

                        SettingUIManager.Instance.SetMode(SettingUIManager.UI_MODE.ALBUM, SettingUIManager.OPEN_SCENE.DEFAULT);
                        break;
                }
            }
            //キャンセル
            else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.CANCEL))
            {
                // Cancel saves first and then hides every settings panel. RETURN is not NUM, so
                // this menu ignores input until it is opened again.
                GlobalData.Instance.DataSave();

                AudioManager.Instance.PlaySE(UI_SE.RETURN);

                decideButton = BUTTON_KIND.RETURN;

                SettingUIManager.Instance.SetMode(SettingUIManager.UI_MODE.HIDE, SettingUIManager.OPEN_SCENE.DEFAULT);
            }
        }

        // プラスボタン
        private void AddButton()
        {
            // Moves down and wraps after the last real button. For example, RETURN_TITLE (5) plus
            // one gives NUM (6), which wraps to BASIC_SETTING (0).
            selButton++;

            if (selButton >= BUTTON_KIND.NUM)
            {
                selButton = BUTTON_KIND.BASIC_SETTING;
            }

            SetButton(selButton);
        }

        // マイナスボタン
        private void SubButton()
        {
            // Moves up and wraps from the first button to the last. For example, BASIC_SETTING (0)
            // minus one gives -1, which wraps to RETURN_TITLE (5).
            selButton--;

            if (selButton < BUTTON_KIND.BASIC_SETTING)
            {
                selButton = BUTTON_KIND.RETURN_TITLE;
            }

            SetButton(selButton);
        }

        // ボタンのセット
        public void SetButton(BUTTON_KIND kind)
        {
            // Every button is cleared first, so exactly one stays highlighted after SelectButton.
            UnSelectedButtonAll();
            SelectButton(kind);
        }

        public void SelectButton(BUTTON_KIND kind)
        {
            // Values from NUM upward, meaning NONE and RETURN, are not buttons and would index
            // past the array.
            if (kind >= BUTTON_KIND.NUM)
            {
                return;
            }

            buttonCtrl[(int)kind].Select();

            // Unity's bool conversion treats an unassigned text component as false, so the menu
            // still works without one.
            if (buttonInfoTxt)
            {
                buttonInfoTxt.SetTextID(buttonCtrl[(int)kind].GetInfoTxtID());
            }
        }

        /// <summary>
        /// Highlights every button at once. Unlike SetButton, nothing is cleared and the info text
        /// is left as it was.
        /// </summary>
        public void SelectButtonAll()
        {
            foreach (UIButtonController button in buttonCtrl)
            {
                button.Select();
            }
        }

        // ボタン選択解除
        public void UnSelectedButton(BUTTON_KIND kind)
        {
            // The same guard as SelectButton keeps non-button values out of the array.
            if (kind >= BUTTON_KIND.NUM)
            {
                return;
            }

            buttonCtrl[(int)kind].UnSelected();
        }

        public void UnSelectedButtonAll()
        {
            foreach (UIButtonController button in buttonCtrl)
            {
                button.UnSelected();
            }
        }

        // ボタンの有効無効設定
        public void SetEnableButton(BUTTON_KIND kind,bool tf)
        {
            // The guard skips NUM, NONE and RETURN before indexing buttonCtrl.
            if (kind >= BUTTON_KIND.NUM)
            {
                return;
            }

            buttonCtrl[(int)kind].SetEnable(tf,true);
        }

        /// <summary>
        /// Non-button values report disabled instead of indexing past the array.
        /// </summary>
        public bool IsEnableButton(BUTTON_KIND kind)
        {
            if (kind >= BUTTON_KIND.NUM)
            {
                return false;
            }

            return buttonCtrl[(int)kind].IsEnable();
        }
    }
}
