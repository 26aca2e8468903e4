/*
 * Drives a settings screen for resolution, display mode, flow strength and player cursor
 * visibility, reading its starting values from GlobalData's save parameters and writing each
 * change straight back into them. Awake runs Init, which pushes the saved values through the same
 * setters used at runtime. Each Update, once the animator is idle and the button setting menu is
 * hidden, up and down move the selected row, left and right change that row's value, and cancel
 * applies a changed resolution or display mode and returns to the basic settings menu. After
 * input, the row highlight and the flow and cursor option buttons are redrawn every frame.
 */
using UnityEngine;
using TMPro;

namespace LORNEREX
{
    public class VideoSettingUI : UIPartController
    {
        /// <summary>
        /// Rows in buttonCtrl order; the first four index buttonCtrl directly. NONE shares NUM's
        /// value 4 and RETURN gets 5, so both fall outside the range that SelectButton and
        /// UnSelectedButton act on.
        /// </summary>
        public enum BUTTON_KIND
        {
            RESOLUTION = 0,		// 解像度
            DISPLAY,			// ウィンドウ/フルスクリーン
            FLOW_STRENGTH,		// 扉の動く力
            PLAYER_CURSOR,		// プレイヤーのカーソル表示
            NUM,
            NONE = NUM,
            RETURN				// もどる
        }

        // 解像度
        [SerializeField] private ResolutionType[] resolutionType;

        // UI関連
        // ボタンの中身
        [SerializeField] private UIButtonController[] buttonCtrl;
        /// <summary>
        /// Currently selected row; it starts at RESOLUTION, value 0, and AddButton and SubButton
        /// keep it within 0 to 3.
        /// </summary>
        private BUTTON_KIND selButton;

        // 風の強さ
        [SerializeField] private UIButtonController[] buttonCtrlWindCursor;
        // プレイヤーのカーソル表示
        [SerializeField] private UIButtonController[] buttonCtrlPlCursor;
        // テキスト
        [SerializeField] private TextMeshProUGUI resolutionTypeTxt;		// 解像度
        [SerializeField] private TextMeshProUGUI displayTypeTxt;		// ウィンドウ/フルスクリーン


        // 解像度
        private ResolutionType m_Resolution;
        // ウィンドウ/フルスクリーン
        private FullScreenMode m_ScreenMode;

        // お知らせ
        [SerializeField] private TranslationTMP buttonInfoTxt;

        // 解像度を更新したかどうか
        private bool isResolutionUpdate;

        // 解像度テーブルから取得する際のカレントの番号
        private int resolutionIndex;


        private void Awake()
        {
            Init();
        }

        private void Start()
        {
        }

        public override void Init()
        {
            // GlobalDataを参照して設定する
            SetResolution(GlobalData.Instance.saveData.param.resolutionType.index);
            SetDisplayType(GlobalData.Instance.saveData.param.displayType);
            SetPlayerCursor(GlobalData.Instance.saveData.param.playerCursor);
            SetFlowStrength(GlobalData.Instance.saveData.param.flowStrength);

            m_Resolution = GlobalData.Instance.saveData.param.resolutionType;
            // Cleared after the setters above, since SetResolution and SetDisplayType both raise
            // it; without this, cancelling right after opening would reapply the resolution.
            isResolutionUpdate = false;
            // Starting point for left and right stepping through resolutionType, taken from the
            // saved index so the first press moves from the saved entry.
            resolutionIndex = m_Resolution.index;
        }

        private void Update()
        {
            AnimatorStateUpdate();
            // Input is taken only while the button setting menu is hidden and the animator reports
            // idle; AnimatorStateUpdate above still runs every frame.
            if(!Singleton<SettingUIManager>.Instance.IsHide(SettingUIManager.UI_KIND.BUTTON_SETTING_MENU))
                return;
            if(!IsIdle())
                return;
            if(InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1, false))
            {
                // 戻る
                if(isResolutionUpdate)
                {
                    // Applies the stored resolution with the saved display type; a display type
                    // change also reaches here because SetDisplayType raises the same flag.
                    GlobalData.Instance.SetScreenResolution(m_Resolution, GlobalData.Instance.saveData.param.displayType);
                }
                AudioManager.Instance.PlaySE(UI_SE.RETURN);
                // Goes back to the editor's basic settings when open in the stage edit scene in
                // editor mode, otherwise to the setting manager's basic settings; the return below
                // skips the redraw.
                if(Singleton<Mother>.Instance.CurrentSceneName() == SceneName.GetSceneName(SceneName.SceneID.SceneStageEditMode) && GlobalData.Instance.GetGameMode() == GAME_MODE.EDITOR)
                    Singleton<StageEditModeUIManager>.Instance.SetMode(StageEditModeUIManager.UI_MODE.BASIC_SETTING);
                else
                    Singleton<SettingUIManager>.Instance.SetMode(SettingUIManager.UI_MODE.BASIC_SETTING, SettingUIManager.OPEN_SCENE.DEFAULT);
                return;
            }
            else
            {
                // Only one direction is handled per frame, checked in the order up, down, left,
                // right.
                if(InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.UP, InputManager.PadID.PAD_1))
                {
                    AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                    SubButton();
                }
                else if(InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.DOWN, InputManager.PadID.PAD_1))
                {
                    AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                    AddButton();
                }
                else if(InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.LEFT, InputManager.PadID.PAD_1))
                {
                    AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                    SubSlider();
                }
                else if(InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1))
                {
                    AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                    AddSlider();
                }
            }

            // UIの更新
            SetButton(selButton);
            UpdateButton();
        }

        /// <summary>
        /// ボタンを次に進める
        /// </summary>
        private void AddButton()
        {
            // Enum arithmetic with wrap: PLAYER_CURSOR (3) plus one reaches NUM (4) and goes back
            // to RESOLUTION (0).
            selButton += 1;
            if(selButton >= BUTTON_KIND.NUM)
            {
                selButton = BUTTON_KIND.RESOLUTION;
            }
            SetButton(selButton);
        }

        /// <summary>
        /// ボタンを前に戻す
        /// </summary>
        private void SubButton()
        {
            // RESOLUTION (0) minus one gives -1, which wraps to PLAYER_CURSOR, the last real row.
            selButton -= 1;
            if(selButton < 0)
            {
                selButton = BUTTON_KIND.PLAYER_CURSOR;
            }
            SetButton(selButton);
        }

        /// <summary>
        /// ボタン選択
        /// </summary>
        public void SetButton(BUTTON_KIND kind)
        {
            // All rows are cleared first so that only the chosen row stays highlighted.
            UnSelectedButtonAll();
            SelectButton(kind);
        }

        /// <summary>
        /// ボタン選択
        /// </summary>
        public void SelectButton(BUTTON_KIND kind)
        {
            // NONE and RETURN are at or past NUM and have no entry in buttonCtrl, so they select
            // nothing.
            if(kind >= BUTTON_KIND.NUM)
                return;
            // The info text below then follows the selected button's text ID, when an info text
            // object is assigned.
            buttonCtrl[(int)kind].Select();
            // 説明文変更
            if(buttonInfoTxt)
                buttonInfoTxt.SetTextID(buttonCtrl[(int)kind].GetInfoTxtID());
        }

        /// <summary>
        /// ボタン選択(すべて)
        /// </summary>
        public void SelectButtonAll()
        {
            foreach(var ctrl in buttonCtrl)
            {
                ctrl.Select();
            }
        }

        /// <summary>
        /// ボタン非選択
        /// </summary>
        public void UnSelectedButton(BUTTON_KIND kind)
        {
            if(kind >= BUTTON_KIND.NUM)
                return;
            buttonCtrl[(int)kind].UnSelected();
        }

        /// <summary>
        /// ボタン非選択(すべて)
        /// </summary>
        public void UnSelectedButtonAll()
        {
            foreach(var ctrl in buttonCtrl)
            {
                ctrl.UnSelected();
            }
        }

        /// <summary>
        /// スライダーを次に進める
        /// </summary>
        private void AddSlider()
        {
            switch(selButton)
            {
                // 解像度
                case BUTTON_KIND.RESOLUTION:
                    // Resolution steps clamp rather than wrap: with five entries, index 4 plus one
                    // stays 4.
                    resolutionIndex += 1;
                    if(resolutionIndex > resolutionType.Length - 1)
                    {
                        resolutionIndex = resolutionType.Length - 1;
                    }
                    SetResolution(resolutionIndex);
                    break;
                // ウィンドウ/フルスクリーン
                case BUTTON_KIND.DISPLAY:
                    {
                        // Display type runs from 0 to 2 and is written to save data here, since
                        // SetDisplayType only updates the label, mode and flag.
                        int display = GlobalData.Instance.saveData.param.displayType + 1;
                        if(display > 2)
                        {
                            display = 2;
                        }
                        GlobalData.Instance.saveData.param.displayType = display;
                        SetDisplayType(display);
                    }
                    break;
                // 扉の動く力
                case BUTTON_KIND.FLOW_STRENGTH:
                    {
                        // Flow strength runs from 0 to 3; SetFlowStrength stores the result in
                        // save data.
                        int strength = GlobalData.Instance.saveData.param.flowStrength + 1;
                        if(strength > 3)
                        {
                            strength = 3;
                        }
                        SetFlowStrength(strength);
                    }
                    break;
                // プレイヤーのカーソル表示
                case BUTTON_KIND.PLAYER_CURSOR:
                    {
                        // Left and right both simply toggle the saved boolean.
                        var on = GlobalData.Instance.saveData.param.playerCursor ? false : true;
                        SetPlayerCursor(on);
                    }
                    break;
            }
        }

        /// <summary>
        /// スライダーを前の戻る
        /// </summary>
        private void SubSlider()
        {
            switch(selButton)
            {
                // 解像度
                case BUTTON_KIND.RESOLUTION:
                    // The lower bound is 0, so a press at the first entry keeps it there.
                    resolutionIndex -= 1;
                    if(resolutionIndex < 0)
                    {
                        resolutionIndex = 0;
                    }
                    SetResolution(resolutionIndex);
                    break;
                // ウィンドウ/フルスクリーン
                case BUTTON_KIND.DISPLAY:
                    {
                        // Written to save data here for the same reason as in AddSlider.
                        int display = GlobalData.Instance.saveData.param.displayType - 1;
                        if(display < 0)
                        {
                            display = 0;
                        }
                        GlobalData.Instance.saveData.param.displayType = display;
                        SetDisplayType(display);
                    }
                    break;
                // 扉の動く力
                case BUTTON_KIND.FLOW_STRENGTH:
                    {
                        int strength = GlobalData.Instance.saveData.param.flowStrength - 1;
                        if(strength < 0)
                        {
                            strength = 0;
                        }
                        SetFlowStrength(strength);
                    }
                    break;
                // プレイヤーのカーソル表示
                case BUTTON_KIND.PLAYER_CURSOR:
                    {
                        var on = GlobalData.Instance.saveData.param.playerCursor ? false : true;
                        SetPlayerCursor(on);
                    }
                    break;
            }
        }

        /// <summary>
        /// 解像度を設定
        /// </summary>
        public void SetResolution(int type)
        {
            // Any index at or past the table length falls back to entry 0.
            if(type >= resolutionType.Length)
            {
                type = 0;
            }
            ResolutionType	result;
            result = resolutionType[type];

            m_Resolution = result;
            resolutionTypeTxt.text = result.Text;
            // 解像度のセーブデータを更新
            GlobalData.Instance.saveData.param.resolutionType = m_Resolution;
            // Marks the change so that cancel will apply it to the screen.
            isResolutionUpdate = true;
        }

        /// <summary>
        /// ウィンドウ/フルスクリーンを設定
        /// </summary>
        public void SetDisplayType(int type)
        {
            // An unlisted type leaves mojiId at 0 and m_ScreenMode as it was, yet the label is
            // still rewritten and the flag raised.
            int mojiId = 0;
            switch(type)
            {
                case 0:
                    m_ScreenMode = FullScreenMode.FullScreenWindow;
                    mojiId = 376;	// ウィンドウ
                    break;
                case 1:
                    m_ScreenMode = FullScreenMode.Windowed;
                    mojiId = 377;	// フルスクリーン
                    break;
                case 2:
                    m_ScreenMode = FullScreenMode.Windowed;
                    mojiId = 378;	// フルスクリーン(外部モニター設定)
                    break;
            }
            // The label text is looked up from the translation table by this ID.
            displayTypeTxt.text = GlobalData.Instance.GetTransTxt(mojiId);
            isResolutionUpdate = true;
        }

        /// <summary>
        /// UIの更新
        /// </summary>
        private void UpdateButton()
        {
            // Re-runs both setters with their saved values, which rewrites the same data but
            // refreshes which option cursors are shown for the current row.
            SetFlowStrength(GlobalData.Instance.saveData.param.flowStrength);
            SetPlayerCursor(GlobalData.Instance.saveData.param.playerCursor);
        }

        /// <summary>
        /// 風の力(ボタンカーソル)の更新
        /// </summary>
        public void SetFlowStrength(int strength)
        {
            // Stores the value first; then the button at index strength is selected and all others
            // unselected, so a value at or past the array length leaves none selected.
            GlobalData.Instance.saveData.param.flowStrength = strength;
            for(int i = 0; i < buttonCtrlWindCursor.Length; i++)
            {
                if(i == strength)
                {
                    buttonCtrlWindCursor[i].Select();
                }
                else
                {
                    buttonCtrlWindCursor[i].UnSelected();
                }
                // Option cursors are shown only while the flow strength row is the selected row.
                buttonCtrlWindCursor[i].SetActiveCursor(selButton == BUTTON_KIND.FLOW_STRENGTH);
            }
        }

        /// <summary>
        /// プレイヤーのカーソル表示の更新
        /// </summary>
        public void SetPlayerCursor(bool tf)
        {
            // Index 0 is the on option and index 1 the off option; exactly one of them is
            // selected.
            GlobalData.Instance.saveData.param.playerCursor = tf;
            if(tf)
            {
                buttonCtrlPlCursor[0].Select();
                buttonCtrlPlCursor[1].UnSelected();
            }
            else
            {
                buttonCtrlPlCursor[0].UnSelected();
                buttonCtrlPlCursor[1].Select();
            }
            // Both cursors are visible only while the player cursor row is selected.
            buttonCtrlPlCursor[0].SetActiveCursor(selButton == BUTTON_KIND.PLAYER_CURSOR);
            buttonCtrlPlCursor[1].SetActiveCursor(selButton == BUTTON_KIND.PLAYER_CURSOR);
        }
    }
}
