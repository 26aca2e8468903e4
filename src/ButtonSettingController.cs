/*
 * Drives one player's key-configuration panel. An outside caller passes a pad to UpdateController
 * each frame, and that call either captures a new key while a row is being edited or moves the
 * selection and handles confirm. Seven visible rows, BUTTON_1 to BUTTON_7, show a window into a
 * longer list of actions, and ButtonTextIndex is the window's offset, so scrolling changes the
 * text, the icons and the scroll cursor together. Bindings are read from and written to
 * keyconfigSettings[pad_id] in the save data. Init must run first, because it computes the scroll
 * step and chooses between the key list and the press-any-key prompt.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX
{
    /// <summary>
    /// ボタン設定を制御するクラス
    /// </summary>
    public class ButtonSettingController : UIButtonController
    {
        /// <summary>
        /// ボタンの種類
        /// </summary>
        public enum BUTTON_KIND
        {
            /// <summary>
            /// Values index buttonCtrl and selectCursorCtrl. CONTROLLER_TYPE is the top row, and
            /// END can only be reached by PL_1.
            /// </summary>
            CONTROLLER_TYPE = 0, //  コントローラー選択
            BUTTON_1,            //ボタン１
            BUTTON_2,            //ボタン２
            BUTTON_3,            //ボタン３
            BUTTON_4,            //ボタン４
            BUTTON_5,            //ボタン５
            BUTTON_6,            //ボタン６
            BUTTON_7,            //ボタン７
            DEFAULT,              // 初期化
            END,                 // 終了

            /// <summary>
            /// NUM counts the rows, and values at or above it have no button.
            /// </summary>
            NUM,

            NONE = NUM,
            RETURN = NONE + 1,
        }

        public enum CONTROLLER_TYPE
        {
            NONE = 0,               
            PS4,                    
            XBOX_360,               
            XBOX_ONE,               
            DINPUT_GAMEPAD,         
            XINPUT_GAMEPAD,         
            KEYBOARD,
            NUM                     // 個数
        }

        [SerializeField]
        private ButtonSettingUI settingUI;

        [SerializeField]
        private TranslationTMP controllerInfoTxt;

        [SerializeField]
        private UIButtonController[] buttonCtrl;

        [SerializeField]
        private TranslationTMP[] buttonInfoTxt;

        [SerializeField]
        private Image[] buttonConfigImage;

        [SerializeField]
        private GameObject[] selectCursorCtrl;

        /// <summary>
        /// Starts on BUTTON_1. Moves stay within CONTROLLER_TYPE to END for PL_1, and within
        /// CONTROLLER_TYPE to DEFAULT for other players.
        /// </summary>
        private BUTTON_KIND selButton = BUTTON_KIND.BUTTON_1;
        private BUTTON_CONFIG selCursor;
        /// <summary>
        /// Text ID of the first action name. Row i shows BUTTON_TEXT_ID + ButtonTextIndex + i.
        /// </summary>
        private const int BUTTON_TEXT_ID = 349;
        /// <summary>
        /// Scroll offset of the visible window. AddCursor and SubCursor keep it between 0 and 6,
        /// and Init resets it to 0.
        /// </summary>
        private int ButtonTextIndex;

        /// <summary>
        /// Save-data slot whose bindings this panel edits and whose controller assignment Init
        /// checks. The padID passed to UpdateController is used only for reading input.
        /// </summary>
        [SerializeField]
        private InputManager.PadID pad_id;
        [SerializeField]
        private PLAYER_CTRL player_id;

        [SerializeField]
        private TranslationTMP controllerTypenTxt;
        /// <summary>
        /// Type of the pad assigned to pad_id, set by OpenKeyConfig. It chooses between keyboard
        /// and pad handling and selects the icon set.
        /// </summary>
        private InputManager.PadType padType;

        /// <summary>
        /// While true, UpdateController waits for the next key to bind instead of navigating.
        /// </summary>
        private bool isButtonEdit;
        [SerializeField]
        private TranslationTMP editButtonTxt;

        [SerializeField]
        private GameObject keyConfigObject;
        [SerializeField]
        private GameObject pressAnyObject;

        [SerializeField]
        private GameObject scrollCarsorObject;        //スクロールカーソルオブジェクト
        [SerializeField]
        private GameObject scrollSliderObject;        //スライドバーオブジェクト

        /// <summary>
        /// Distance the scroll cursor moves for each offset step.
        /// </summary>
        private float scrollCarsorMove;
        /// <summary>
        /// Scroll cursor position at offset 0.
        /// </summary>
        [SerializeField]
        private Vector3 scrollCarsorInitPos;

        /// <summary>
        /// Seconds since Init or the last keyboard rebind. ENTER is ignored while this is below
        /// 0.5.
        /// </summary>
        private float IntervalTimer;

        private void Awake()
        {
            Init();
        }

        private void Update()
        {
           
        }

        public override void Init()
        {
            SetButtonEdit(false);
            UnSelectedCursorAll();

            // The scroll cursor can travel the bar height minus its own height, split into 6 steps
            // for offsets 0 to 6. For example, a 400 bar and a 100 cursor give 50 per step.
            float barCal =
                scrollSliderObject.GetComponent<RectTransform>().sizeDelta.y
                - scrollCarsorObject.GetComponent<RectTransform>().sizeDelta.y;

            scrollCarsorMove = barCal / (float)6;

            // If a controller is already assigned, the list opens at once; otherwise the
            // press-any-key prompt is shown.
            if (InputManager.Instance.IsControllerType(pad_id))
            {
                OpenKeyConfig();
            }
            else
            {
                pressAnyObject.SetActive(true);
                keyConfigObject.SetActive(false);
            }

            // Resets the window to offset 0 and puts the scroll cursor back at its start.
            SetCursor(selCursor, 0);
            IntervalTimer = 0.0f;
        }

        public void UpdateController(InputManager.PadID padID)
        {
            // In edit mode, the next key pressed becomes the binding, and navigation is skipped
            // for the frame.
            if (isButtonEdit)
            {
                if(padType == InputManager.PadType.TYPE_KEYBOARD)
                {
                    // Keyboard keys are accepted only if they have an icon in
                    // KeyboardIconIndexDic. Any other key ends the edit without changing the
                    // binding.
                    KeyCode trigger = InputManager.Instance.GetKeyBoardTriggerKey(padID);

                    if (trigger != KeyCode.None)
                    {
                        if (InputManager.Instance.KeyboardIconIndexDic.ContainsKey(trigger))
                        {
                            ChangeKeyConfig(trigger);
                            AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                        }
                        else
                        {
                            AudioManager.Instance.PlaySE(UI_SE.CANCEL);
                        }

                        SetButtonEdit(false);
                        UnSelectedCursorAll();

                        // Zeroing the timer stops ENTER from acting for half a second after a
                        // keyboard key is captured.
                        IntervalTimer = 0.0f;
                    }
                }
                else
                {
                    // For pads, any reported key is bound, with no rejection path.
                    InputManager.KeyID trigger = InputManager.Instance.GetPadTriggerKey(padID);

                    if (trigger != InputManager.KeyID.NONE)
                    {
                        ChangeKeyConfig(trigger);
                        SetButtonEdit(false);
                        UnSelectedCursorAll();

                        AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                    }
                }

                // Runs every frame in edit mode, even when nothing was pressed. The return also
                // skips SetButton.
                GlobalData.Instance.UpdateButtonKeyConfig();
                return;
            }
            else
            {
                if (editButtonTxt)
                {
                    // While not editing, the edit text follows settingUI's state rather than this
                    // panel's own flag.
                    editButtonTxt.SetTextID((settingUI.IsButtonEdit()) ? 371 : 363);
                }


                IntervalTimer += Time.deltaTime;
                // Navigation runs only when IsControllerType reports true for padID.
                if (InputManager.Instance.IsControllerType(padID))
                {
                    if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.UP, padID))
                    {
                        // カーソル移動音を鳴らす
                        AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                        SubButton();
                    }
                    else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.DOWN, padID))
                    {
                        // カーソル移動音を鳴らす
                        AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);

                        AddButton();
                    }
                    else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, padID))
                    {
                        // キーを押すと一瞬で処理が完了するので入力の時間の感覚を短くする
                        if(IntervalTimer < 0.5f)
                        {
                            return;
                        }

                        switch (selButton)
                        {
                            case BUTTON_KIND.CONTROLLER_TYPE:
                                {
                                    AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                                    // Stores PadID.NUM for this pad's slot, the value this code
                                    // treats as no controller, and switches back to the
                                    // press-any-key prompt.
                                    InputManager.Instance.SetControllerType(InputManager.PadID.NUM, (int)padID);

                                    pressAnyObject.SetActive(true);
                                    keyConfigObject.SetActive(false);
                                }
                                break;

                            case BUTTON_KIND.DEFAULT:
                                {
                                    AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                                    // Applies the default bindings for the current pad type to
                                    // pad_id's slot, then redraws the icons.
                                    GlobalData.Instance.saveData.param.keyconfigSettings[(int)pad_id].SetKeyConfigDefault(padType);
                                    SetIcon();

                                    GlobalData.Instance.UpdateButtonKeyConfig();
                                }
                                break;

                            case BUTTON_KIND.END:
                                {
                                    settingUI.CloseButtonSettingMenu();
                                }
                                break;

                            case BUTTON_KIND.BUTTON_1:
                            case BUTTON_KIND.BUTTON_2:
                            case BUTTON_KIND.BUTTON_3:
                            case BUTTON_KIND.BUTTON_4:
                            case BUTTON_KIND.BUTTON_5:
                            case BUTTON_KIND.BUTTON_6:
                            case BUTTON_KIND.BUTTON_7:
                                {
                                    AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                                    // Enters edit mode for the highlighted row and shows its edit
                                    // cursor. The binding itself is taken on a later frame.
                                    SetButtonEdit(true);
                                    SelectedCursor(selButton);
                                }
                                break;
                        }
                    }
                }
            }

            SetButton(selButton);
        }

        /// <summary>
        /// 操作パッド変更時に呼ばれるキーコンフィグを開く
        /// </summary>
        public void OpenKeyConfig()
        {
            keyConfigObject.SetActive(true);
            pressAnyObject.SetActive(false);

            // Resolves the device assigned to pad_id and its type. The header text ID is chosen by
            // whether that device is a keyboard.
            InputManager.PadID id = InputManager.Instance.GetControllerType(pad_id);
            padType = InputManager.Instance.GetPadType(id);
            controllerTypenTxt.SetTextID((padType == InputManager.PadType.TYPE_KEYBOARD) ? 375 : 374);

            SetText(); // テキスト表示
            SetIcon(); // アイコン表示
            // Every opening starts with BUTTON_1 highlighted.
            SetButton(BUTTON_KIND.BUTTON_1); // ボタンを選んだ状態にする

        }

        /// <summary>
        /// ボタン選択設定
        /// </summary>
        public void SetButton(BUTTON_KIND kind)
        {
            UnSelectedButtonAll();
            SelectButton(kind);
        }

        /// <summary>
        /// ボタン選択設定
        /// </summary>
        public void SelectButton(BUTTON_KIND kind)
        {
            if (kind >= BUTTON_KIND.NUM)
            {
                return;
            }

            buttonCtrl[(int)kind].Select();
        }

        /// <summary>
        /// 全ボタン選択
        /// </summary>
        public void SelectButtonAll()
        {
            foreach (UIButtonController ctrl in buttonCtrl)
            {
                ctrl.Select();
            }
        }

        /// <summary>
        /// ボタン選択解除
        /// </summary>
        public void UnSelectedButton(BUTTON_KIND kind)
        {
            if (kind >= BUTTON_KIND.NUM)
            {
                return;
            }

            buttonCtrl[(int)kind].UnSelected();
        }

        /// <summary>
        /// 全メニューボタン不選択
        /// </summary>
        public void UnSelectedButtonAll()
        {
            foreach (UIButtonController ctrl in buttonCtrl)
            {
                ctrl.UnSelected();
            }

        }

        private void AddButton()
        {
            // The previous row is kept so the step can be undone when the list scrolls instead of
            // the highlight moving.
            BUTTON_KIND prev = selButton;

            selButton++;

            // Stepping past BUTTON_7 tries to scroll first. For example, BUTTON_7 at offset 2
            // stays BUTTON_7 with offset 3, while at offset 6 the selection moves on to DEFAULT.
            if (selButton == BUTTON_KIND.DEFAULT)
            {
                if(AddCursor()) // このコードを通ると、左下か右下ボタンを押した印なのでカーソルが位置を戻すかどうか判断をする
                {
                    selButton = prev;
                }
            }

            // PL_1 can go down to END and stops there. Other players stop at DEFAULT, so END is
            // never selected for them.
            if (player_id == PLAYER_CTRL.PL_1)
            {
                if (selButton >= BUTTON_KIND.NUM)
                {
                    selButton = BUTTON_KIND.END;
                }
            }
            else
            {
                if (selButton >= BUTTON_KIND.END)
                {
                    selButton = BUTTON_KIND.DEFAULT;
                }
            }

            SetButton(selButton);
        }

        private void SubButton()
        {
            BUTTON_KIND prev = selButton;

            selButton--;

            // Stepping above BUTTON_1 scrolls up first. For example, BUTTON_1 at offset 3 stays
            // BUTTON_1 with offset 2, while at offset 0 the selection reaches CONTROLLER_TYPE.
            if (selButton == BUTTON_KIND.CONTROLLER_TYPE)
            {
                if (SubCursor()) // このコードを通ると、左下か右下ボタンを押した印なのでカーソルが位置を戻すかどうか判断をする
                {
                    selButton = prev;
                }
            }


            // Stops the selection from going below CONTROLLER_TYPE, so UP on the top row stays
            // there.
            if ((int)selButton < 0)
            {
                selButton = BUTTON_KIND.CONTROLLER_TYPE;
            }

            SetButton(selButton);
        }

        /// <summary>
        /// カーソルを指してあるボタンに初期化する
        /// </summary>
        private bool SetCursor(BUTTON_CONFIG _selCursor, int _add)
        {
            // Sets the offset directly. Init passes 0, which places the cursor at
            // scrollCarsorInitPos.
            selCursor = _selCursor;
            ButtonTextIndex = _add;

            Vector3 pos = scrollCarsorInitPos;
            pos.y -= scrollCarsorMove * ButtonTextIndex;

            scrollCarsorObject.transform.localPosition = pos;

            SetText();
            SetIcon();
            return true;
        }

        /// <summary>
        /// カードが増える方向に動く
        /// </summary>
        private bool AddCursor()
        {
            selCursor += 1;
            //7つ以上は進まない
            if (ButtonTextIndex >= 6) return false;

            // Each step moves the scroll cursor down by scrollCarsorMove from its start, so offset
            // 3 sits three steps below it.
            ButtonTextIndex += 1;

            Vector3 pos = scrollCarsorInitPos;
            pos.y -= scrollCarsorMove * ButtonTextIndex;

            scrollCarsorObject.transform.localPosition = pos;

            SetText();
            SetIcon();
            return true;
        }

        /// <summary>
        /// カードが減る方向に動く
        /// </summary>
        private bool SubCursor()
        {
            selCursor -= 1;

            // 0つ以下は進まない
            if ((int)ButtonTextIndex <= 0) return false;

            // Scrolls the window up one entry and redraws the text and icons for the new offset.
            ButtonTextIndex -= 1;

            Vector3 pos = scrollCarsorInitPos;
            pos.y -= scrollCarsorMove * ButtonTextIndex;

            scrollCarsorObject.transform.localPosition = pos;

            SetText();
            SetIcon();
            return true;
        }

        private void SetText()
        {
            int i = 0;
            foreach(TranslationTMP txt in buttonInfoTxt)
            {
                // Row i shows the action at ButtonTextIndex + i, so text IDs run consecutively
                // from BUTTON_TEXT_ID.
                txt.SetTextID(BUTTON_TEXT_ID + ButtonTextIndex + i);

                i++;
            }
        }
        private void SetIcon()
        {
            int i = 0;
            foreach (Image icon in buttonConfigImage)
            {
                // Uses the same window mapping as SetText, reading pad_id's bindings for the
                // current pad type.
                int imageIndex = GlobalData.Instance.saveData.param.keyconfigSettings[(int)pad_id].GetKeyConfigIndex(padType, ButtonTextIndex + i);

                // A keyboard binding with no icon in KeyboardIconIndexDic leaves that image's
                // previous sprite in place.
                if(padType == InputManager.PadType.TYPE_KEYBOARD
                    && !InputManager.Instance.KeyboardIconIndexDic.ContainsKey((KeyCode)imageIndex))
                {
                    i++;
                    continue;
                }

                icon.sprite = InputManager.Instance.keyIconImages.GetSpriteIcon(padType, imageIndex);
                i++;
            }
        }

        private void ChangeKeyConfig(InputManager.KeyID keyID)
        {
            KeyconfigSetting setting = GlobalData.Instance.saveData.param.keyconfigSettings[(int)pad_id];
            // BUTTON_1 has the enum value 1, so the config entry is the row's place in the window
            // plus the offset. For example, BUTTON_3 at offset 2 is entry 4.
            int index = (int)selButton -1 + ButtonTextIndex;

            // The KeyID is stored as its int value in the table for the current pad type.
            setting.ChangeKeyConfigButton(padType, index, (int)keyID);

            SetText();
            SetIcon();
        }

        private void ChangeKeyConfig(KeyCode keyCode)
        {
            KeyconfigSetting setting = GlobalData.Instance.saveData.param.keyconfigSettings[(int)pad_id];
            int index = (int)selButton - 1 + ButtonTextIndex;

            // Keyboard overload: the key code itself is stored as the binding.
            setting.ChangeKeyConfigButton(padType, index, (int)keyCode);

            SetText();
            SetIcon();
        }

        private void SetButtonEdit(bool edit)
        {
            isButtonEdit = edit;

            if (editButtonTxt)
            {
                editButtonTxt.SetTextID((isButtonEdit) ? 371 : 363);
            }
        }

        public bool IsButtonEdit()
        {
            return isButtonEdit;
        }

        public void SelectedCursor(BUTTON_KIND kind)
        {
            if (kind >= BUTTON_KIND.NUM)
            {
                return;
            }

            // Rows without an edit cursor object are skipped.
            if(selectCursorCtrl[(int)kind] == null)
            {
                return;
            }

            // キーを入力中にする
            selectCursorCtrl[(int)kind].SetActive(true);
        }

        public void UnSelectedCursorAll()
        {
            foreach (GameObject ctrl in selectCursorCtrl)
            {
                // Null slots are allowed here, as they are in SelectedCursor.
                if(ctrl == null)
                {
                    continue;
                }

                ctrl.SetActive(false);
            }

        }
    }
}
