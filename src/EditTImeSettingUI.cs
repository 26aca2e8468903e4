/*
 * Edits two clear-time thresholds in whole seconds, excellent and good, and keeps excellent from
 * exceeding good. Up/down switches between the two rows, and left/right changes the selected value
 * by one second within 1–999. Every change is written straight to StageEditModeManager through
 * SetTimeRank, so nothing else needs saving afterwards. Init reloads both values from
 * StageEditModeManager and makes the next idle frame skip input. Enter or cancel sets decideButton
 * to RETURN and switches the edit UI back to MENU, which stops all further input until Init runs
 * again.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX
{
    /// <summary>
    ///     編集モードUI[クリア設定]  
    /// </summary>
    public class EditTImeSettingUI : UIPartController
    {
        /// <summary>
        /// NUM (2) is the row count and also NONE; RETURN follows it with value 3, so it is out of
        /// range for every index guard and only marks that the panel is finished.
        /// </summary>
        public enum BUTTON_KIND
        {
            EXCELLENT = 0,
            GOOD,
            NUM,
            NONE = NUM,
            RETURN,
        }

        //エクセレントとグッド、時間短い方がエクセレント
        public float excellentTime = 30.0f;
        /// <summary>
        /// Both times are defaults that Init overwrites with the values held by
        /// StageEditModeManager.
        /// </summary>
        public float goodTime = 60.0f;

        /// <summary>
        /// Bounds applied by AddSec and SubSec; SetExcellentTime and SetGoodTime themselves do not
        /// clamp.
        /// </summary>
        private const float timeMin = 1.0f;
        private const float timeMax = 999.0f;


        /// <summary>
        /// This array and secText, buttonCursorAnimL and buttonCursorAnimR are all indexed 0 for
        /// excellent and 1 for good.
        /// </summary>
        [SerializeField] UIButtonController[] buttonCtrl;
        [SerializeField] TextMeshProUGUI[] secText;

        [SerializeField] Animation[] buttonCursorAnimL;
        [SerializeField] Animation[] buttonCursorAnimR;
        /// <summary>
        /// Optional; when assigned it shows the info text of the selected row.
        /// </summary>
        [SerializeField] TranslationTMP buttonInfoTxt;

        private BUTTON_KIND selButton;

        private BUTTON_KIND decideButton = BUTTON_KIND.NUM;

        public BUTTON_KIND GetDecideButton()
        {
            return decideButton;
        }

        void Awake()
        {
            // Set only here, so later Init calls keep whichever row was last selected.
            selButton = BUTTON_KIND.EXCELLENT;
            Init();
        }

        public override void Init()
        {
            decideButton = BUTTON_KIND.NUM;
            SetButton(selButton);
            InitSec();
            // The first idle frame after Init only clears this flag and returns, so no input is
            // read on that frame.
            m_init = true;
        }

        private bool m_init = true;//フレーム落ち対策

        // Update is called once per frame
        void Update()
        {
            AnimatorStateUpdate();
            if(!IsIdle())
            {
                return;
            }
            //戻る処理
            if (decideButton != BUTTON_KIND.NUM)
            {
                // Once a decision is set (RETURN after enter or cancel), the panel ignores input
                // until Init clears it.
                return;
            }
            if (m_init)
            {
                m_init = false;
                return;
            }
            //ボタン移動
            if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.UP))
            {
                AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                SubButton();
            }
            else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.DOWN))
            {
                AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                AddButton();
            }
            else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.LEFT))
            {
                AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                SubSec();
            }
            else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.RIGHT))
            {
                AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                AddSec();
            }

            // Enter and cancel both end with RETURN and MENU mode; since values were already saved
            // on every change, they differ only in the sound played.
            if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER))
            {
                {
                    decideButton = selButton;
                    switch (decideButton)
                    {
                        case BUTTON_KIND.EXCELLENT:
                        case BUTTON_KIND.GOOD:
                            {
                                AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                            }
                            break;
                    }
                }
                decideButton = BUTTON_KIND.RETURN;
                StageEditModeUIManager.Instance.SetMode(StageEditModeUIManager.UI_MODE.MENU);
            }
            else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.CANCEL))
            {
                AudioManager.Instance.PlaySE(UI_SE.RETURN);
                decideButton = BUTTON_KIND.RETURN;
                StageEditModeUIManager.Instance.SetMode(StageEditModeUIManager.UI_MODE.MENU);
            }
            SetButton(selButton);

        }

        /// <summary>
        /// ボタン移動[加算]
        /// </summary>
        private void AddButton()
        {
            //ボタン移動
            selButton++;
            // With two rows, GOOD (1) + 1 reaches NUM (2) and wraps to EXCELLENT (0).
            if (selButton >= BUTTON_KIND.NUM)
            {
                selButton = BUTTON_KIND.EXCELLENT;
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
            if (selButton < 0)
            {
                // EXCELLENT (0) - 1 gives -1, which wraps to GOOD.
                selButton = BUTTON_KIND.GOOD;
            }

            SetButton(selButton);
        }

        /// <summary>
        /// 秒[加算]
        /// </summary>
        private void AddSec()
        {
            // Example: excellent 60 and good 60, right pressed on excellent gives 61;
            // SetExcellentTime then raises good to 61 as well. At 999 the value stays 999.
            float _sec = 0;
            switch (selButton)
            {
                case BUTTON_KIND.EXCELLENT:
                    _sec = excellentTime;
                    _sec += 1.0f;
                    if (_sec > timeMax)
                    {
                        _sec = timeMax;
                    }
                    SetExcellentTime(_sec);
                    break;
                case BUTTON_KIND.GOOD:
                    _sec = goodTime;
                    _sec += 1.0f;
                    if (_sec > timeMax)
                    {
                        _sec = timeMax;
                    }
                    SetGoodTime(_sec);
                    break;
            }
        }

        /// <summary>
        /// 秒[減算]
        /// </summary>
        private void SubSec()
        {
            // Example: good 30 and excellent 30, left pressed on good gives 29; SetGoodTime then
            // lowers excellent to 29. At 1 the value stays 1.
            float _sec = 0;
            switch (selButton)
            {
                case BUTTON_KIND.EXCELLENT:
                    _sec = excellentTime;
                    _sec -= 1.0f;
                    if (_sec < timeMin)
                    {
                        _sec = timeMin;
                    }
                    SetExcellentTime(_sec);
                    break;
                case BUTTON_KIND.GOOD:
                    _sec = goodTime;
                    _sec -= 1.0f;
                    if (_sec < timeMin)
                    {
                        _sec = timeMin;
                    }
                    SetGoodTime(_sec);
                    break;
            }
        }


        /// <summary>
        /// ボタン設定
        /// </summary>
        /// <param name="kind"></param>

        public void SetButton(BUTTON_KIND kind)
        {
            UnSelectedButtonAll();
            SelectButton(kind);
        }

        //ボタンを選択する
        public void SelectButton(BUTTON_KIND kind)
        {
            if (kind >= BUTTON_KIND.NUM)
            {
                return;
            }
            buttonCtrl[(int)kind].Select();
            // The info text is optional, so it is updated only when assigned.
            if (buttonInfoTxt)
            {
                buttonInfoTxt.SetTextID(buttonCtrl[(int)kind].GetInfoTxtID());
            }
        }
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
                // Null entries in the array are skipped instead of throwing.
                ctrl?.UnSelected();
            }
        }

        //秒の初期化
        private void InitSec()
        {
            //取得
            StageEditModeManager.Instance.GetTimeRank(ref excellentTime, ref goodTime);
            //再設定
            SetExcellentTime(excellentTime);
            SetGoodTime(goodTime);
        }

        //秒
        public void SetExcellentTime(float sec)
        {
            // Compares against the old value before assigning it, to pick the right arrow when
            // increasing and the left arrow when decreasing.
            if (sec > excellentTime)
            {
                buttonCursorAnimR[0].Play();
            }
            else if (sec < excellentTime)
            {
                buttonCursorAnimL[0].Play();
            }
            excellentTime = sec;
            // "##0" prints the value as a whole number with at least one digit, e.g. 30.0 shows as
            // "30".
            secText[0].SetText(excellentTime.ToString("##0"));
            // Keeps excellent ≤ good by raising good; the nested SetGoodTime receives a value
            // equal to goodTime, so it plays no animation and does not call back here.
            if (excellentTime > goodTime)
            {
                goodTime = excellentTime;
                SetGoodTime(goodTime);
            }
            SetTimeStageData();
        }

        //秒
        public void SetGoodTime(float sec)
        {
            if (sec > goodTime)
            {
                buttonCursorAnimR[1].Play();
            }
            else if (sec < goodTime)
            {
                buttonCursorAnimL[1].Play();
            }
            goodTime = sec;
            secText[1].SetText(goodTime.ToString("##0"));
            // Mirrors the rule in SetExcellentTime: a good time set below excellent pulls
            // excellent down to match.
            if (excellentTime > goodTime)
            {
                excellentTime = goodTime;
                SetExcellentTime(excellentTime);
            }
            SetTimeStageData();
        }

        //ステージデータにセット
        private void SetTimeStageData()
        {
            // Called on every change, including from the nested calls, so StageEditModeManager
            // always holds the latest pair.
            StageEditModeManager.Instance.SetTimeRank(excellentTime, goodTime);
        }
    }
}
