/*
 * Runs a three-button continue menu (continue, invisible, give up) on pad 1. Update moves the
 * cursor with wrap-around and records the chosen button in decideButton, which callers poll
 * through GetDecideButton; NUM there means nothing is decided yet. Give up is confirmed through
 * the shared select window in SystemUIManager, so that decision arrives on a later frame from the
 * window's stored decide state. Input is ignored while the button setting menu or the select
 * window is shown, or before the panel is idle.
 */
using UnityEngine;

using LORNEREX;

namespace LORNEREX
{
    public class ContinueUI : UIPartController
    {
        // ボタンの種類
        public enum BUTTON_KIND
        {
            // エリアスタートへ
            CONTINUE = 0,
            // 透明化
            INVISIBLE = 1,
            // ギブアップ
            GIVEUP = 2,
            // ボタン数
            NUM,
            /// <summary>
            /// NONE shares the value of NUM, so either one marks no button.
            /// </summary>
            NONE = NUM,
        };

        [SerializeField]
        private UIButtonController[] buttonCtrl = null;

        private BUTTON_KIND decideButton = BUTTON_KIND.NUM;

        // 今選んでるボタン
        private BUTTON_KIND selButton;
        // Noを押して選択ウィンドウが消えている間に、Decideが押されるとき
        private bool isSelect;
        // 起動直後静止した瞬間なので少し開けるまでのディレイ
        private int cnt;

        public void SetEnableInvisible(bool tf)
        {
            // A disabled invisible button can still be highlighted, but Enter on it is ignored in
            // Update.
            buttonCtrl[(int)BUTTON_KIND.INVISIBLE].SetEnable(tf, true);
        }
        public BUTTON_KIND GetDecideButton()
        {
            return decideButton;
        }

        private void Awake()
        {
            Init();
        }

        public override void Init()
        {
            selButton = BUTTON_KIND.CONTINUE;
            SetButton(selButton);
            decideButton = BUTTON_KIND.NUM;
            isSelect = false;
            cnt = 0;
            // Clears any leftover select window result so an earlier answer cannot decide give up
            // on this menu.
            SystemUIManager.Instance.ResetSelectDecideState();
        }

        private void Update()
        {
            AnimatorStateUpdate();

            if(!SettingUIManager.Instance.IsHide(SettingUIManager.UI_KIND.BUTTON_SETTING_MENU))
            {
                return;
            }

            if (IsIdle())
            {
                // Once a button is decided, all input handling stops until Init runs again.
                if(decideButton == BUTTON_KIND.NUM)
                {
                    // 選択ウィンドウが開いている限り押すことはできない
                    if (SystemUIManager.Instance.IsHideSelectWindow())
                    {
                        // Noを押して選択ウィンドウが消えた瞬間、ここにくるまでの間にDecideが押されていたらすぐに処理しない
                        if (isSelect)
                        {
                            isSelect = false;
                            return;
                        }
                        else
                        {   // 起動直後静止した瞬間なので無視
                            // 起動時ちょっと上行ったような音が一瞬鳴るのはこれ
                            cnt++;
                            // cnt is reset only by Init, so the first frame that reaches here
                            // after Init returns (cnt 1) and input is read from the second (cnt 2)
                            // on.
                            if(cnt <= 1)
                            {
                                return;
                            }
                        }

                        // 前回のチェック中に決定を押していたらウィンドウ表示後に決定を取得できないのでここで判別
                        if (SystemUIManager.Instance.IsSelectDecideState())
                        {
                            // Only GIVEUP reads the select window here; a RIGHT answer decides it
                            // and clears the stored state, other answers leave decideButton unset.
                            var navi = selButton;
                            switch (navi)
                            {
                                case BUTTON_KIND.GIVEUP:
                                    {
                                        if(SystemUIManager.Instance.GetSelectDecideState() == SelectWindowUI.DECIDE_STATE.RIGHT)
                                        {
                                            decideButton = selButton;
                                            SystemUIManager.Instance.ResetSelectDecideState();
                                        }
                                    }
                                    break;
                            }
                        }

                        // Stops this frame once give up is decided, so the cursor is not moved
                        // afterwards.
                        if (decideButton != BUTTON_KIND.NUM)
                        {
                            return;
                        }

                        // メニュー操作
                        if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.UP, InputManager.PadID.PAD_1))
                        {
                            AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                            SubButton();
                        }
                        else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.DOWN, InputManager.PadID.PAD_1))
                        {
                            AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                            AddButton();
                        }

                        if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1, false))
                        {
                            var navi = selButton;
                            switch (navi)
                            {
                                case BUTTON_KIND.CONTINUE:
                                case BUTTON_KIND.INVISIBLE:
                                    {
                                        // Enter on a disabled continue or invisible button plays
                                        // no sound and decides nothing.
                                        if (buttonCtrl[(int)selButton].IsEnable())
                                        {
                                            AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                                            decideButton = selButton;
                                        }
                                    }
                                    break;

                                // 選択ウィンドウを開いているのでここでは判定できない。判別できるところは↑
                                case BUTTON_KIND.GIVEUP:
                                    {
                                        AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                                        // The decision stays pending here; isSelect makes the
                                        // first frame on which the window reports hidden skip all
                                        // input, and the answer is read from the select decide
                                        // state after that.
                                        SystemUIManager.Instance.OpenSelectWindow(56, 57, 59, 58, isSelectedLeft: true);
                                        isSelect = true;
                                    }
                                    break;
                            }
                        }
                        else if(InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1, false))
                        {
                            AudioManager.Instance.PlaySE(UI_SE.CANCEL);
                            // Cancel does not close the menu; it only moves the cursor back to
                            // continue.
                            selButton = BUTTON_KIND.CONTINUE;
                        }

                        // Reapplied on every handled frame, so the highlight always matches
                        // selButton after moves or cancel.
                        SetButton(selButton);
                    }
                }
            }
        }

        private void AddButton()
        {
            // Wraps past the end: GIVEUP (2) plus one is 3, equal to NUM, so the cursor returns to
            // CONTINUE (0).
            selButton += 1;
            if (selButton >= BUTTON_KIND.NUM)
            {
                selButton = BUTTON_KIND.CONTINUE;
            }
            SetButton(selButton);
        }
        private void SubButton()
        {
            // Wraps below zero: CONTINUE (0) minus one is -1, so the cursor jumps to GIVEUP.
            selButton -= 1;
            if (selButton < 0)
            {
                selButton = BUTTON_KIND.GIVEUP;
            }
            SetButton(selButton);
        }

        public void SetButton(BUTTON_KIND kind)
        {
            // Clearing every button first leaves exactly one highlighted.
            UnSelectedButtonAll();
            SelectButton(kind);
        }

        public void SelectButton(BUTTON_KIND kind)
        {
            // NUM and above, including NONE, select nothing.
            if (kind >= BUTTON_KIND.NUM)
            {
                return;
            }

            buttonCtrl[(int)kind].Select();
        }

        public void SelectButtonAll()
        {
            foreach (var ctrl in buttonCtrl)
            {
                ctrl.Select();
            }
        }

        public void UnSelectedButton(BUTTON_KIND kind)
        {
            if (kind >= BUTTON_KIND.NUM)
            {
                return;
            }

            buttonCtrl[(int)kind].UnSelected();
        }

        public void UnSelectedButtonAll()
        {
            foreach (var ctrl in buttonCtrl)
            {
                ctrl.UnSelected();
            }
        }
    }
}
