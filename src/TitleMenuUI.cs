/*
 * Drives the title menu's basic-game and stage-edit entries from pad 1 input. Update acts only
 * while the animator is idle, nothing is decided yet, and the album and ranking screens are
 * hidden. It then moves the highlight with Up/Down, records the chosen entry on Enter, or hides
 * the menu on Cancel. The scene reads the choice through GetDecideButton, and Init clears it so
 * the menu can be used again.
 */
using UnityEngine;

namespace LORNEREX {
    public class TitleMenuUI : UIPartController
    {

        /// <summary>
        /// ボタン種類
        /// </summary>
        public enum BUTTON_KIND
        {
            /// <summary>
            /// Values double as indices into buttonCtrl, so the array must hold basic game at 0 and
            /// stage edit at 1; NONE shares NUM's value 2, and RETURN is 3.
            /// </summary>
            BASIC_GAME = 0,     // 1.ベーシックゲーム
            STAGE_EDIT,         // 2.ステージエディット
            NUM,                // 3.総数
            NONE = NUM,            // 4.無し
            RETURN,             // 5.タイトルに戻る
        };

        [SerializeField]
        UIButtonController[] buttonCtrl;          //ボタンコントローラー

        [SerializeField]
        TranslationTMP buttonInfoTxt;           // ボタン情報

        private BUTTON_KIND selButton;  // 選択ボタン

        /// <summary>
        /// NUM means nothing is decided; it stays NUM until Enter is pressed while the menu is
        /// active.
        /// </summary>
        private BUTTON_KIND decideButton = BUTTON_KIND.NUM; // 決定されたボタン

        public BUTTON_KIND GetDecideButton()
        {
            return decideButton;
        }

        void Awake()
        {
            selButton = BUTTON_KIND.BASIC_GAME;
            Init();
        }

        /// <summary>
        /// Re-highlights the current selection and clears the decision; the selection itself is
        /// kept, and only Awake resets it to BASIC_GAME.
        /// </summary>
        public override void Init()
        {
            SetButton(selButton);
            decideButton = BUTTON_KIND.NUM;
        }


        void Update()
        {
            //アニメ名更新
            AnimatorStateUpdate();
            if (!IsIdle())
            {
                return;
            }

            if (decideButton != BUTTON_KIND.NUM)
            {
                return;
            }

            //アルバムまたはランキング画面が開かれていたら飛ばす
            if(!Singleton<SettingUIManager>.Instance.IsHide(SettingUIManager.UI_KIND.ALBUM))
            {
                return;
            }
            //アルバムまたはランキング画面が開かれていたら飛ばす
            if (!Singleton<SettingUIManager>.Instance.IsHide(SettingUIManager.UI_KIND.RANKING))
            {
                return;
            }

            if(decideButton != BUTTON_KIND.NUM)
            {
                return;
            }


            // The highlight is reapplied every frame before input is read, keeping the button
            // visuals in step with selButton.
            SetButton(selButton);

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

            if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1))
            {
                // Enter records the highlighted entry; the two menu entries only play the decide
                // sound and leave the scene to react, while any other value plays the return sound
                // and closes the menu.
                decideButton = selButton;
                switch(decideButton)
                {
                    case BUTTON_KIND.BASIC_GAME:
                        AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                        break;
                    case BUTTON_KIND.STAGE_EDIT:
                        AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                        break;
                    default:
                        AudioManager.Instance.PlaySE(UI_SE.RETURN);
                        Close();
                        break;
                }
                return;
            }


            if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1))
            {
                AudioManager.Instance.PlaySE(UI_SE.RETURN);
                SetHide();
            }
        }

        /// <summary>
        /// 選択ボタンを１増やす
        /// </summary>
        private void AddButton()
        {
            selButton = selButton + 1;

            // Wraps downward: from STAGE_EDIT (1), adding one gives 2, which equals NUM, so the
            // selection returns to BASIC_GAME (0).
            if (selButton >= BUTTON_KIND.NUM)
            {
                selButton = BUTTON_KIND.BASIC_GAME;
            }
            SetButton(selButton);
        }
        /// <summary>
        /// 選択ボタンを1減らす
        /// </summary>
        private void SubButton()
        {
            selButton = selButton - 1;

            // Wraps upward: from BASIC_GAME (0), subtracting one gives -1, so the selection moves
            // to STAGE_EDIT.
            if (selButton < 0)
            {
                selButton = BUTTON_KIND.STAGE_EDIT;
            }

            SetButton(selButton);
        }

        /// <summary>
        /// ボタンセット
        /// </summary>
        public void SetButton(BUTTON_KIND kind)
        {
            // Clears every button first, so afterwards at most the given button stays highlighted.
            UnSelectedButtonAll();

            SelectButton(kind);
        }


        /// <summary>
        /// 指定のボタンを選択する
        /// </summary>
        /// <param name="kind"></param>
        public void SelectButton(BUTTON_KIND kind)
        {
            // NUM and above (NONE, RETURN) have no button, so they are ignored rather than
            // indexing past the array; otherwise the info text shows that button's text ID.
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
        /// ボタン全てをセレクトモードにする
        /// </summary>
        public void SelectButtonAll()
        {
            foreach(var button in buttonCtrl)
            {
                button.Select();
            }
        }

        /// <summary>
        /// 指定のボタンを非選択にする
        /// </summary>
        /// <param name="kind"></param>
        public void UnSelectedButton(BUTTON_KIND kind)
        {
            if (kind >= BUTTON_KIND.NUM)
            {
                return;
            }

            buttonCtrl[(int)kind].UnSelected();
        }

        /// <summary>
        /// ボタン全てを非選択にする
        /// </summary>
        public void UnSelectedButtonAll()
        {
            foreach (var button in buttonCtrl)
            {
                button.UnSelected();
            }
        }

    }
}
