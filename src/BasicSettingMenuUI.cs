/*
 * Runs the basic settings menu. Update reads direction and confirm input only while the
 * button-setting menu is hidden and the panel is idle. That input moves a highlight over the
 * BUTTON_KIND rows, steps the BGM, SE and voice volumes, flips the ranking and keyboard-multi
 * switches, or hands control to another screen. Each change is written into
 * GlobalData.Instance.saveData.param, and each volume change also goes to AudioManager, so the
 * sliders and switches are redrawn from the save data. In the stage-edit scene in editor mode the
 * routing goes to StageEditModeUIManager, and elsewhere to SettingUIManager. Init must run before
 * input is read, so that the last decision is cleared and the widgets match the saved values.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX
{
    /// <summary>
    /// 基本設定画面を制御するクラス
    /// </summary>
    public class BasicSettingMenuUI : UIPartController
    {
        /// <summary>
        /// Rows in display order. Each value indexes buttonCtrl, and BGM, SE and VOICE also index
        /// buttonSlider and the cursor animation arrays. NUM counts the seven selectable rows and,
        /// as NONE, means nothing is chosen. RETURN lies past it and marks leaving the menu.
        /// </summary>
        public enum BUTTON_KIND
        {
            BGM = 0,
            SE,

            VOICE,
            RANKING,
            KEYBOARD_MULTI,

            CTRL_TYPE,      // 操作方法
            VIDEO_TYPE,      // ビデオ設定
            NUM,

            NONE = NUM,
            RETURN = NONE + 1,
        }

        /// <summary>
        /// One controller per row, indexed by BUTTON_KIND. SelectButton also reads each row's info
        /// text ID from here.
        /// </summary>
        [SerializeField]
        private UIButtonController[] buttonCtrl;
        /// <summary>
        /// Sliders for the volume rows, indexed by BUTTON_KIND. Their maxValue converts between the
        /// stored 0-1 fraction and the slider scale, and wholeNumbers picks a step of 1 or 0.1.
        /// </summary>
        [SerializeField]
        private Slider[] buttonSlider;
        /// <summary>
        /// Cursor animations for the volume rows, indexed by BUTTON_KIND. The L entry plays when a
        /// volume rises and the R entry (next field) plays when it falls.
        /// </summary>
        [SerializeField]
        private Animation[] buttonCursorAnimL;
        [SerializeField]
        private Animation[] buttonCursorAnimR;
        [SerializeField]
        private UIButtonController[] buttonCtrlWindCursor;
        //スライダーじゃなくてオンオフ判定
        [SerializeField]
        private UIButtonController[] buttonCtrlPlCursor;
        //スライダーじゃなくてオンオフ判定
        [SerializeField]
        private UIButtonController[] buttonCtrlRankingOnOff;

        //スライダーじゃなくてオンオフ判定
        [SerializeField]
        private UIButtonController[] buttonCtrlKeyboardMultiOnOff;
        /// <summary>
        /// Optional description text. When it is assigned, it switches to the selected row's info
        /// text ID.
        /// </summary>
        [SerializeField]
        private TranslationTMP buttonInfoTxt;


        /// <summary>
        /// NUM means no choice has been made yet, and that is the only state in which Update reads
        /// input. ENTER or CANCEL sets this value, and input then stops until Init resets it.
        /// </summary>
        private BUTTON_KIND decideButton = BUTTON_KIND.NUM;
        /// <summary>
        /// The highlighted row. It is set to BGM only in Awake, so Init keeps the last row when the
        /// menu is reopened.
        /// </summary>
        private BUTTON_KIND selButton;
        /// <summary>
        /// True after each Init, so Update drops the input of the first idle frame.
        /// </summary>
        private bool _init = true;

        /// <summary>
        /// Lets a caller see the confirmed row, RETURN after leaving, or NUM while the choice is
        /// still open.
        /// </summary>
        public BUTTON_KIND GetDecideButton() { return decideButton; }

        private void Awake()
        {
            // Picks the first row before Init, because Init highlights whatever selButton holds.
            selButton = BUTTON_KIND.BGM;
            Init();
        }

        public override void Init()
        {
            decideButton = BUTTON_KIND.NUM;
            SetButton(selButton);

            // Redraws the sliders and switches from save data. Each volume passes through its
            // SetVol method, which also reapplies it to AudioManager.
            InitSlider();
            _init = true;
        }

        private void Update()
        {
            // Advances the animation state every frame, even when input is ignored below.
            AnimatorStateUpdate();

            // Input is read only while the button-setting menu is hidden, so this panel does
            // nothing while that submenu is open.
            if (!Singleton<SettingUIManager>.Instance.IsHide(SettingUIManager.UI_KIND.BUTTON_SETTING_MENU))
                return;
            if (!IsIdle())
                return;

            if (decideButton == BUTTON_KIND.NUM)
            {

                // On the first idle frame after Init, the flag is consumed and every key is
                // ignored once.
                if (_init)
                {
                    _init = false;
                    return;
                }
                // UP, DOWN, LEFT and RIGHT exclude each other within a frame. The ENTER/CANCEL
                // check below is separate, so one frame can both move and confirm.
                if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.UP))
                {
                    // カーソル移動音を鳴らす
                    AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                    SubButton();
                }
                else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.DOWN))
                {
                    // カーソル移動音を鳴らす
                    AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);

                    AddButton();
                }
                else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.LEFT))
                {
                    // カーソル移動音を鳴らす
                    AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);

                    // LEFT steps a volume down or flips an on/off switch. On CTRL_TYPE and
                    // VIDEO_TYPE it only plays the sound.
                    SubSlider();
                }
                else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.RIGHT))
                {
                    // カーソル移動音を鳴らす
                    AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);

                    AddSlider();
                }
                if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER))
                {
                    // Records the confirmed row. For CTRL_TYPE and VIDEO_TYPE it keeps that value,
                    // which blocks input here while the submenu is open.
                    decideButton = selButton;

                    switch (decideButton)
                    {
                        case BUTTON_KIND.CTRL_TYPE:
                            {
                                AudioManager.Instance.PlaySE(UI_SE.DECIDE);

                                // Inside the stage-edit scene in editor mode, submenus open
                                // through StageEditModeUIManager. Everywhere else,
                                // SettingUIManager handles them.
                                if (Singleton<Mother>.Instance.CurrentSceneName() == SceneName.GetSceneName(SceneName.SceneID.SceneStageEditMode) &&
                                    GlobalData.Instance.GetGameMode() == GAME_MODE.EDITOR)
                                {
                                    Singleton<StageEditModeUIManager>.Instance.SetMode(StageEditModeUIManager.UI_MODE.BUTTON_SETTING);
                                    Singleton<StageEditModeUIManager>.Instance.SetOpenMenuButtonSettingUI(true);
                                }
                                else
                                {
                                    Singleton<SettingUIManager>.Instance.SetMode(SettingUIManager.UI_MODE.BUTTON_SETTING_MENU, SettingUIManager.OPEN_SCENE.DEFAULT);
                                }
                            }
                            break;
                        case BUTTON_KIND.VIDEO_TYPE:
                            {
                                AudioManager.Instance.PlaySE(UI_SE.DECIDE);

                                if (Singleton<Mother>.Instance.CurrentSceneName() == SceneName.GetSceneName(SceneName.SceneID.SceneStageEditMode) &&
                                    GlobalData.Instance.GetGameMode() == GAME_MODE.EDITOR)
                                {
                                    Singleton<StageEditModeUIManager>.Instance.SetMode(StageEditModeUIManager.UI_MODE.VIDEO_SETTING);
                                }
                                else
                                {
                                    Singleton<SettingUIManager>.Instance.SetMode(SettingUIManager.UI_MODE.VIDEO_SETTING_MENU, SettingUIManager.OPEN_SCENE.DEFAULT);
                                }


                            }
                            break;
                        default:
                            AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                            // ENTER on a value row has nothing to open, so it leaves the menu
                            // exactly as CANCEL does.
                            decideButton = BUTTON_KIND.RETURN;
                            if (Singleton<Mother>.Instance.CurrentSceneName() == SceneName.GetSceneName(SceneName.SceneID.SceneStageEditMode) &&
                                GlobalData.Instance.GetGameMode() == GAME_MODE.EDITOR)
                            {
                                Singleton<StageEditModeUIManager>.Instance.SetMode(StageEditModeUIManager.UI_MODE.SETTING_MENU);
                            }
                            else
                            {
                                Singleton<SettingUIManager>.Instance.SetMode(SettingUIManager.UI_MODE.SETTING, SettingUIManager.OPEN_SCENE.DEFAULT);
                            }
                            break;

                    }
                }
                else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.CANCEL))
                {
                    AudioManager.Instance.PlaySE(UI_SE.RETURN);
                    decideButton = BUTTON_KIND.RETURN;

                    if (Singleton<Mother>.Instance.CurrentSceneName() == SceneName.GetSceneName(SceneName.SceneID.SceneStageEditMode) &&
                                GlobalData.Instance.GetGameMode() == GAME_MODE.EDITOR)
                    {
                        Singleton<StageEditModeUIManager>.Instance.SetMode(StageEditModeUIManager.UI_MODE.SETTING_MENU);
                    }
                    else
                    {
                        Singleton<SettingUIManager>.Instance.SetMode(SettingUIManager.UI_MODE.SETTING, SettingUIManager.OPEN_SCENE.DEFAULT);
                    } 
                }

                // This still runs on the frame a choice is confirmed, because it sits inside the
                // same block.
                SetButton(selButton);
                // Redraws the on/off switches so their cursors follow the row that just became
                // selected.
                UpdateButton();
            }

        }

        private void AddButton()
        {
            // Wraps past the last selectable row. VIDEO_TYPE + 1 equals NUM, so DOWN on VIDEO_TYPE
            // lands on BGM.
            selButton++;
            if (selButton >= BUTTON_KIND.NUM)
            {
                selButton = BUTTON_KIND.BGM;
            }
            SetButton(selButton);
        }

        private void SubButton()
        {
            // Decrementing BGM gives the enum value -1, which the check below wraps to VIDEO_TYPE.
            selButton--;
            if (selButton < 0)
            {
                selButton = BUTTON_KIND.VIDEO_TYPE;
            }
            SetButton(selButton);
        }

        private void AddSlider()
        {
            float vol = 0.0f;

            switch (selButton)
            {
                case BUTTON_KIND.BGM: // BGM調整
                    // Reads the stored fraction back on the slider scale. With BGMVol 0.5 and
                    // maxValue 10, vol is 5. A whole-number slider adds 1, giving 6. A result past
                    // 10 is held at 10 before SetVolBGM turns it back into a fraction.
                    vol = GlobalData.Instance.saveData.param.BGMVol * buttonSlider[(int)selButton].maxValue;
                    vol += buttonSlider[(int)selButton].wholeNumbers ? 1.0f : 0.1f;
                    if (vol > buttonSlider[(int)selButton].maxValue)
                    {
                        vol = buttonSlider[(int)selButton].maxValue;
                    }
                    SetVolBGM(vol);
                    break;

                case BUTTON_KIND.SE: // SE調整
                    // Same step and clamp as the BGM case, applied to the SE row's slider.
                    vol = GlobalData.Instance.saveData.param.SEVol * buttonSlider[(int)selButton].maxValue;
                    vol += buttonSlider[(int)selButton].wholeNumbers ? 1.0f : 0.1f;
                    if (vol > buttonSlider[(int)selButton].maxValue)
                    {
                        vol = buttonSlider[(int)selButton].maxValue;
                    }
                    SetVolSE(vol);
                    break;

                case BUTTON_KIND.VOICE: // ボイス調整
                    vol = GlobalData.Instance.saveData.param.VOICEVol * buttonSlider[(int)selButton].maxValue;
                    vol += buttonSlider[(int)selButton].wholeNumbers ? 1.0f : 0.1f;
                    if (vol > buttonSlider[(int)selButton].maxValue)
                    {
                        vol = buttonSlider[(int)selButton].maxValue;
                    }
                    SetVolVOICE(vol);
                    break;
                // The on/off rows flip their stored value. RIGHT here and LEFT in SubSlider both
                // toggle the switch rather than choosing a side.
                case BUTTON_KIND.RANKING://おんおふ
                    bool rankingONOFF = (GlobalData.Instance.saveData.param.rankingOnOff) ? false : true;
                    SetRankingOnOff(rankingONOFF);
                    break;
                case BUTTON_KIND.KEYBOARD_MULTI://おんおふ
                    bool keyboardMultiONOFF = (GlobalData.Instance.saveData.param.keyboardMultiOnOff) ? false : true;
                    SetKeyboardMultiOnOff(keyboardMultiONOFF);
                    break;
            }

        }

        private void SubSlider()
        {
            float vol = 0.0f;

            switch (selButton)
            {
                case BUTTON_KIND.BGM: // BGM調整
                    // One step down, floored at 0. With BGMVol 0.3 and maxValue 10, vol goes from
                    // 3 to 2, and a volume already at 0 stays at 0.
                    vol = GlobalData.Instance.saveData.param.BGMVol * buttonSlider[(int)selButton].maxValue;
                    vol -= buttonSlider[(int)selButton].wholeNumbers ? 1.0f : 0.1f;
                    if (vol < 0)
                    {
                        vol = 0.0f;
                    }
                    SetVolBGM(vol);
                    break;

                case BUTTON_KIND.SE: // SE調整
                    vol = GlobalData.Instance.saveData.param.SEVol * buttonSlider[(int)selButton].maxValue;
                    vol -= buttonSlider[(int)selButton].wholeNumbers ? 1.0f : 0.1f;
                    if (vol < 0)
                    {
                        vol = 0.0f;
                    }
                    SetVolSE(vol);
                    break;
                case BUTTON_KIND.VOICE: // ボイス調整
                    vol = GlobalData.Instance.saveData.param.VOICEVol * buttonSlider[(int)selButton].maxValue;
                    vol -= buttonSlider[(int)selButton].wholeNumbers ? 1.0f : 0.1f;
                    if (vol < 0)
                    {
                        vol = 0.0f;
                    }
                    SetVolVOICE(vol);
                    break;
                case BUTTON_KIND.RANKING://おんおふ
                    bool rankingONOFF = (GlobalData.Instance.saveData.param.rankingOnOff) ? false : true;
                    SetRankingOnOff(rankingONOFF);
                    break;
                case BUTTON_KIND.KEYBOARD_MULTI://おんおふ
                    bool keyboardMultiONOFF = (GlobalData.Instance.saveData.param.keyboardMultiOnOff) ? false : true;
                    SetKeyboardMultiOnOff(keyboardMultiONOFF);
                    break;
            }
        }


        /// <summary>
        /// 基本設定ボタン選択設定
        /// </summary>
        public void SetButton(BUTTON_KIND kind)
        {
            // Clears every row first, so at most one row stays highlighted.
            UnSelectedButtonAll();
            SelectButton(kind);
        }

        /// <summary>
        /// ボタン選択設定
        /// </summary>
        public void SelectButton(BUTTON_KIND kind)
        {
            // NONE and RETURN have no button, so they are ignored.
            if (kind >= BUTTON_KIND.NUM)
            {
                return;
            }

            buttonCtrl[(int)kind].Select();
            if (buttonInfoTxt)
            {
                buttonInfoTxt.SetTextID(buttonCtrl[(int)kind].GetInfoTxtID());
            }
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
                // Null entries in buttonCtrl are skipped.
                ctrl?.UnSelected();
            }
        }

        // スライダー初期設定
        private void InitSlider()
        {
            // Save data stores volumes as 0-1 fractions, so each is scaled to its slider range
            // before the SetVol method divides it back. For example, 0.7 with maxValue 10 is
            // passed in as 7.
            SetVolBGM(GlobalData.Instance.saveData.param.BGMVol * buttonSlider[(int)BUTTON_KIND.BGM].maxValue);
            SetVolSE(GlobalData.Instance.saveData.param.SEVol * buttonSlider[(int)BUTTON_KIND.SE].maxValue);
            SetVolVOICE(GlobalData.Instance.saveData.param.VOICEVol * buttonSlider[(int)BUTTON_KIND.VOICE].maxValue);

            SetFlowStrength(GlobalData.Instance.saveData.param.flowStrength);
            SetPlayerCursor(GlobalData.Instance.saveData.param.playerCursor);

            SetRankingOnOff(GlobalData.Instance.saveData.param.rankingOnOff);
            SetKeyboardMultiOnOff(GlobalData.Instance.saveData.param.keyboardMultiOnOff);
        }

        private void UpdateButton()
        {
            // Only the on/off switches are redrawn each frame. Volumes update their own sliders
            // when they change.
            SetFlowStrength(GlobalData.Instance.saveData.param.flowStrength);
            SetPlayerCursor(GlobalData.Instance.saveData.param.playerCursor);

            //おんおふ
            SetRankingOnOff(GlobalData.Instance.saveData.param.rankingOnOff);
            SetKeyboardMultiOnOff(GlobalData.Instance.saveData.param.keyboardMultiOnOff);
        }

        /// <summary>
        /// BGM音量の設定
        /// </summary>
        public void SetVolBGM(float vol)
        {
            // (0～10の整数で設定の音量を渡されるので割合にしてから音量調整)
            float newVol = (vol <= 0) ? 0.0f : vol / buttonSlider[(int)BUTTON_KIND.SE].maxValue;
            
            // newVol is the 0-1 fraction, and a vol of 0 or less gives exactly 0. The slider
            // comparison below must run before the slider value is overwritten: a lower value
            // plays the R animation, a higher one plays L, and an equal one plays neither.
            AudioManager.Instance.SetVolBGM(newVol);

            // 値を保存
            GlobalData.Instance.saveData.param.BGMVol = newVol;

            // 左右をスライドさせる
            if (buttonSlider[(int)BUTTON_KIND.BGM].value > vol)
            {
                buttonCursorAnimR[(int)BUTTON_KIND.BGM].Play();
            }
            else if (buttonSlider[(int)BUTTON_KIND.BGM].value < vol)
            {
                buttonCursorAnimL[(int)BUTTON_KIND.BGM].Play();
            }

            // スライダーをUIと合わせる
            buttonSlider[(int)BUTTON_KIND.BGM].value = vol;
        }

        /// <summary>
        /// SE音量の設定
        /// </summary>
        public void SetVolSE(float vol)
        {
            // (0～10の整数で設定の音量を渡されるので割合にしてから音量調整)
            float newVol = (vol <= 0) ? 0.0f : vol / buttonSlider[(int)BUTTON_KIND.SE].maxValue;

            // Same flow as SetVolBGM, using the SE row's slider and AudioManager's SE volume.
            AudioManager.Instance.SetVolSE(newVol);

            // 値を保存
            GlobalData.Instance.saveData.param.SEVol = newVol;

            // 左右をスライドさせる
            if (buttonSlider[(int)BUTTON_KIND.SE].value > vol)
            {
                buttonCursorAnimR[(int)BUTTON_KIND.SE].Play();
            }
            else if (buttonSlider[(int)BUTTON_KIND.SE].value < vol)
            {
                buttonCursorAnimL[(int)BUTTON_KIND.SE].Play();
            }

            // スライダーをUIと合わせる
            buttonSlider[(int)BUTTON_KIND.SE].value = vol;
        }

        //　ボイス音量の設定
        public void SetVolVOICE(float vol)
        {
            // (0～10の整数で設定の音量を渡されるので割合にしてから音量調整)
            float newVol = (vol <= 0) ? 0.0f : vol / buttonSlider[(int)BUTTON_KIND.VOICE].maxValue;

            // Same flow again, scaled by the VOICE slider's maxValue.
            AudioManager.Instance.SetVolVOICE(newVol);

            // 値を保存
            GlobalData.Instance.saveData.param.VOICEVol = newVol;

            // 左右をスライドさせる
            if (buttonSlider[(int)BUTTON_KIND.VOICE].value > vol)
            {
                buttonCursorAnimR[(int)BUTTON_KIND.VOICE].Play();
            }
            else if (buttonSlider[(int)BUTTON_KIND.VOICE].value < vol)
            {
                buttonCursorAnimL[(int)BUTTON_KIND.VOICE].Play();
            }

            // スライダーをUIと合わせる
            buttonSlider[(int)BUTTON_KIND.VOICE].value = vol;
        }

        /// <summary>
        /// 流れの強さの設定
        /// </summary>
        public void SetFlowStrength(int strength)
        {

        }


        // プレイヤーカーソル有無の設定
        public void SetPlayerCursor(bool tf)
        {

        }

        // ランキング通信切り替え
        public void SetRankingOnOff(bool tf)
        {
            // The save data is written first, so calling this with the stored value, as InitSlider
            // and UpdateButton do, only redraws the switch.
            GlobalData.Instance.saveData.param.rankingOnOff = tf;

            // Entry 0 is highlighted for true and entry 1 for false.
            if (tf)
            {
                buttonCtrlRankingOnOff[0].Select();
                buttonCtrlRankingOnOff[1].UnSelected();
            }
            else
            {
                buttonCtrlRankingOnOff[0].UnSelected();
                buttonCtrlRankingOnOff[1].Select();
            }

            //オンオフカーソル指定
            buttonCtrlRankingOnOff[0].SetActiveCursor(selButton == BUTTON_KIND.RANKING);
            // Both cursors show only while RANKING is the selected row.
            buttonCtrlRankingOnOff[1].SetActiveCursor(selButton == BUTTON_KIND.RANKING);
        }

        // キーボードのマルチ入力受付切り替え
        public void SetKeyboardMultiOnOff(bool tf)
        {
            // Same pattern as SetRankingOnOff: save data first, then entry 0 is highlighted for
            // true and entry 1 for false.
            GlobalData.Instance.saveData.param.keyboardMultiOnOff = tf;

            if (tf)
            {
                buttonCtrlKeyboardMultiOnOff[0].Select();
                buttonCtrlKeyboardMultiOnOff[1].UnSelected();
            }
            else
            {
                buttonCtrlKeyboardMultiOnOff[0].UnSelected();
                buttonCtrlKeyboardMultiOnOff[1].Select();
            }

            //オンオフカーソル指定
            buttonCtrlKeyboardMultiOnOff[0].SetActiveCursor(selButton == BUTTON_KIND.KEYBOARD_MULTI);
            // Both cursors show only while KEYBOARD_MULTI is the selected row.
            buttonCtrlKeyboardMultiOnOff[1].SetActiveCursor(selButton == BUTTON_KIND.KEYBOARD_MULTI);

        }

    }
}
