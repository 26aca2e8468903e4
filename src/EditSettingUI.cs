/*
 * Runs a six-button vertical menu (save, load, workshop, manual, setting, return to title) in edit
 * mode. Each frame it moves a single highlight with up/down and acts on enter or cancel. Input is
 * read only while no button-setting menu or manual panel is open and the part is idle. While a
 * save, load or workshop panel is open, decideButton mirrors that panel instead. Picking a button
 * switches the StageEditModeUIManager mode. Return to title first opens a confirm window whose
 * answer is read on a later frame, and Close is reached only when that answer is accepted.
 */
using UnityEngine;

namespace LORNEREX
{
    /// <summary>
    ///     編集モードUI[操作説明ボタン]  
    /// </summary>
    public class EditSettingUI : UIPartController
    {
        /// <summary>
        /// NUM equals the button count (6) and doubles as NONE, the "nothing decided" marker; every
        /// index guard below rejects values at or above it.
        /// </summary>
        public enum BUTTON_KIND
        {
            SAVE = 0,
            LOAD,
            WORKSHOP,
            PLAY_MANUAL,
            SETTING,
            RETURN_TITLE,
            NUM,
            NONE = NUM

        }   

        /// <summary>
        /// Indexed by (int)BUTTON_KIND, so the array order has to follow the enum order, one entry
        /// per button from SAVE to RETURN_TITLE.
        /// </summary>
        [SerializeField] UIButtonController[] buttonCtrl;

        /// <summary>
        /// Starts as SAVE (the enum's zero value) and is kept between Init calls, so reopening the
        /// menu keeps the last highlighted button.
        /// </summary>
        private BUTTON_KIND selButton;

        /// <summary>
        /// NUM while nothing is chosen; GetDecideButton exposes it to whoever owns this part.
        /// </summary>
        private BUTTON_KIND decideButton = BUTTON_KIND.NUM;
        /// <summary>
        /// Set when the confirm window is opened so the next eligible frame skips reading its
        /// answer.
        /// </summary>
        private bool isSelect = false;

        public BUTTON_KIND GetDecideButton()
        {
            return decideButton;
        }

        void Awake()
        {
            Init();
        }

        /// <summary>
        /// Re-highlights the stored selection rather than resetting it, then clears the decision
        /// and the confirm-window flag.
        /// </summary>
        public override void Init()
        {
            SetButton(selButton);
            decideButton = BUTTON_KIND.NUM;
            isSelect = false;
        }

        /// <summary>
        /// Reparents while keeping world position, then zeroes both offsets so the rect's edges sit
        /// exactly on its anchors, and resets scale so the parent's scale is not inherited.
        /// </summary>
        public override void Init(Transform parent)
        {
            GetComponent<RectTransform>().SetParent(parent, true);
            GetComponent<RectTransform>().offsetMin = Vector2.zero;
            GetComponent<RectTransform>().offsetMax = Vector2.zero;
            GetComponent<RectTransform>().localScale = Vector3.one;
            Init();

            // Workshop stays usable only when the ranking option is on and a Steam user is logged
            // on.
            bool isRanking = GlobalData.Instance.saveData.param.rankingOnOff && Steamworks.SteamUser.BLoggedOn();
            SetEnableButton(BUTTON_KIND.WORKSHOP, isRanking);
        }

        // Update is called once per frame
        void Update()
        {
            AnimatorStateUpdate();

            //ボタン設定メニュー表示中
            if (!SettingUIManager.Instance.IsHide(SettingUIManager.UI_KIND.BUTTON_SETTING_MENU))
            {
                return;
            }
            // With the manual panel open this menu neither reads input nor updates decideButton.
            if (!StageEditModeUIManager.Instance.IsHide(StageEditModeUIManager.UI_KIND.MANUAL))
            {
                return;
            }
            if(!IsIdle())
            {
                return;
            }
            // Rechecked every frame so toggling ranking or a Steam logon change updates the
            // workshop button while the menu is open.
            bool isRanking = GlobalData.Instance.saveData.param.rankingOnOff && Steamworks.SteamUser.BLoggedOn();
            SetEnableButton(BUTTON_KIND.WORKSHOP, isRanking);
            // While a child panel is open, decideButton reports which one, and the early return
            // keeps cursor keys from moving this menu underneath it.
            if (!StageEditModeUIManager.Instance.IsHide(StageEditModeUIManager.UI_KIND.SAVE))
            {
                decideButton = BUTTON_KIND.SAVE;
                return;
            }
            if (!StageEditModeUIManager.Instance.IsHide(StageEditModeUIManager.UI_KIND.LOAD))
            {
                decideButton = BUTTON_KIND.LOAD;
                return;
            }
            if (!StageEditModeUIManager.Instance.IsHide(StageEditModeUIManager.UI_KIND.MANUAL))
            {
                decideButton = BUTTON_KIND.PLAY_MANUAL;
                return;
            }
            if (!StageEditModeUIManager.Instance.IsHide(StageEditModeUIManager.UI_KIND.WORKSHOP))
            {
                decideButton = BUTTON_KIND.WORKSHOP;
                return;
            }
            // No child panel is open, so the decision is cleared before the confirm-window
            // handling below.
            decideButton = BUTTON_KIND.NUM;


            //戻る処理
            if (decideButton == BUTTON_KIND.NUM)
            {
                //決定ウィンドウう配置中
                if (!SystemUIManager.Instance.IsHideSelectWindow())
                {
                    // The confirm window is still showing, so nothing else is handled until it
                    // closes.
                    return;
                }
                //フレーム落ち対策
                if(isSelect)
                {
                    // Consumed once: the first frame after the window was opened returns without
                    // looking at the decide state.
                    isSelect = false;
                    return;
                }
                else
                {
                    //決定ウィンドウからの応答待ち
                    if (SystemUIManager.Instance.IsSelectDecideState())
                    {
                        // Only return to title opens the window here; whatever the answer, the
                        // decide state is reset below so it is not read twice.
                        if (selButton == BUTTON_KIND.RETURN_TITLE)
                        {
                            // Only the RIGHT answer leaves the editor; any other answer just
                            // closes the window and the menu stays as it was.
                            if (SystemUIManager.Instance.GetSelectDecideState() == SelectWindowUI.DECIDE_STATE.RIGHT)
                            {
                                InputManager.Instance.SetIsButtonSettingMenu(false);
                                GlobalData.Instance.SetEditStage(null);//Resetのずれ防止
                                StageEditModeUIManager.Instance.SetReturnTitle(true);
                                decideButton = selButton;
                            }
                        }
                        SystemUIManager.Instance.ResetSelectDecideState();
                    }
                }
            }
            // In practice reached only after the return-to-title confirmation set decideButton
            // above.
            if (decideButton != BUTTON_KIND.NUM)
            {
                Close();
                return;
            }

            //ボタン移動
            if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.UP))
            {
                // Up steps to the previous button and Down to the next, both wrapping around the
                // list.
                AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                SubButton();
            }
            else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.DOWN))
            {
                AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                AddButton();
            }

            if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER))
            {
                BUTTON_KIND _sel = selButton;
                // A disabled button (for example workshop without a Steam logon) plays the cancel
                // sound and does nothing else.
                if (!IsEnableButton(_sel))
                {
                    AudioManager.Instance.PlaySE(UI_SE.CANCEL);
                }
                else
                {
                    switch (selButton)
                    {
                        case BUTTON_KIND.SAVE:
                            decideButton = _sel;
                            AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                            StageEditModeUIManager.Instance.SetMode(StageEditModeUIManager.UI_MODE.SAVE);
                            break;
                        case BUTTON_KIND.LOAD:
                            decideButton = _sel;
                            AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                            StageEditModeUIManager.Instance.SetMode(StageEditModeUIManager.UI_MODE.LOAD);
                            break;
                        case BUTTON_KIND.WORKSHOP://ワークショップ
                            decideButton = _sel;
                            AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                            StageEditModeUIManager.Instance.SetMode(StageEditModeUIManager.UI_MODE.WORKSHOP);
                            break;
                        case BUTTON_KIND.PLAY_MANUAL://練習
                            decideButton = _sel;
                            AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                            StageEditModeUIManager.Instance.SetMode(StageEditModeUIManager.UI_MODE.MANUAL);
                            break;
                        case BUTTON_KIND.SETTING://設定
                            decideButton = _sel;
                            AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                            StageEditModeUIManager.Instance.SetMode(StageEditModeUIManager.UI_MODE.BASIC_SETTING);
                            break;
                        case BUTTON_KIND.RETURN_TITLE:
                            AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                            // Opens the confirm window and leaves decideButton at NUM; the answer
                            // is handled on a later frame by the block above.
                            SystemUIManager.Instance.OpenSelectWindow(56, 505, 59, 58);
                            isSelect = true;
                            break;
                        default:
                            {
                                decideButton = _sel;
                                AudioManager.Instance.PlaySE(UI_SE.RETURN);
                                StageEditModeUIManager.Instance.SetMode(StageEditModeUIManager.UI_MODE.MENU);
                                GlobalData.Instance.DataSave();
                            }
                            break;
                    }
                }
            }
            else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.CANCEL) || InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.PAUSE))
            {
                // Cancel or pause saves global data, plays the return sound and puts the edit UI
                // back into MENU mode.
                GlobalData.Instance.DataSave();
                AudioManager.Instance.PlaySE(UI_SE.RETURN);
                decideButton = BUTTON_KIND.NUM;
                StageEditModeUIManager.Instance.SetMode(StageEditModeUIManager.UI_MODE.MENU);
            }
             // Reapplied every frame so exactly one button stays highlighted even when nothing
             // moved.
             SetButton(selButton);
        }

        /// <summary>
        /// ボタン移動[加算]
        /// </summary>
        private void AddButton()
        {
            //ボタン移動
            selButton++;
            // Wraps past the end: RETURN_TITLE (5) + 1 gives NUM (6), which becomes SAVE (0).
            if (selButton >= BUTTON_KIND.NUM)
            {
                selButton = BUTTON_KIND.SAVE;
            }

            SetButton(selButton);
        }

        /// <summary>
        /// ボタン移動[減算]
        /// </summary>
        private void SubButton()
        {
            //ボタン移動
            selButton--;
            // Wraps before the start: SAVE (0) - 1 gives -1, which becomes RETURN_TITLE (5).
            if (selButton < 0)
            {
                selButton = BUTTON_KIND.RETURN_TITLE;
            }

            SetButton(selButton);
        }


        /// <summary>
        /// ボタン設定
        /// </summary>
        /// <param name="kind"></param>

        public void SetButton(BUTTON_KIND kind)
        {
            // Clearing every button first guarantees only the given kind ends up selected; with
            // NUM or NONE nothing is selected.
            UnSelectedButtonAll();
            SelectButton(kind);
        }

        public void SetEnableButton(BUTTON_KIND kind, bool tf)
        {
            if (kind >= BUTTON_KIND.NUM)
            {
                return;
            }
            buttonCtrl[(int)kind].SetEnable(tf);
        }
        public bool IsEnableButton(BUTTON_KIND kind)
        {
            if (kind >= BUTTON_KIND.NUM)
            {
                return false;
            }
            return buttonCtrl[(int)kind].IsEnable();
        }
        //ボタンを選択する
        public void SelectButton(BUTTON_KIND kind)
        {
            if (kind >= BUTTON_KIND.NUM)
            {
                return;
            }
            buttonCtrl[(int)kind].Select();
        }
        /// <summary>
        /// Highlights every entry at once, independent of selButton.
        /// </summary>
        public void SelectButtonAll()
        {
            foreach (UIButtonController ctrl in buttonCtrl)
            {
                ctrl.Select();
            }
        }
        //ボタンを未選択にする
        public void UnSelectedButton(BUTTON_KIND kind)
        {
            if (kind >= BUTTON_KIND.NUM)
            {
                return;
            }
            buttonCtrl[(int)kind].UnSelected();
        }
        //すべてのボタンを未選択にする
        public void UnSelectedButtonAll()
        {

            foreach (UIButtonController ctrl in buttonCtrl)
            {
                ctrl.UnSelected();
            }
        }
    }
}
