/*
 * Evaluation tab of the workshop screen. When shown, it queues a fetch of workshop items the
 * player has not yet rated and lists them. The player moves a row cursor with up and down and
 * picks the good or bad button with left and right. Update starts the fetch coroutine that
 * UpdateList built. Once loading ends, Update reads pad input through the base class, eases the
 * scroll toward the selected row and lays the cursor over it. Deciding sends a vote for the
 * selected item, and the vote callback queues a new fetch of the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using UnityEngine.UI;
using TMPro;
using UniRx;
using DG.Tweening;
namespace LORNEREX
{
    public class EditWorkshopEvaluationTabObj : EditWorkshopTabObj
    {
        /// <summary>
        /// ボタンの種類
        /// </summary>
        public enum BUTTON_KIND
        {
            GOOD,
            BAD,
            /// <summary>
            /// NUM is the count of the two real buttons and also serves as NONE; both selection
            /// fields start at it, so no button is highlighted until left or right is pressed.
            /// </summary>
            NUM,

            NONE = NUM,
        }

        /// <summary>
        /// ボタン
        /// </summary>
        [SerializeField]
        private UIButtonController[] buttonCtrl;

        /// <summary>
        /// 選択位置
        /// </summary>
        private BUTTON_KIND selButton= BUTTON_KIND.NUM;
        /// <summary>
        /// 決定位置
        /// </summary>
        private BUTTON_KIND decideButton = BUTTON_KIND.NUM;

        /// <summary>
        /// 入力待ち
        /// </summary>
        private bool _inputWait = false;

        /// <summary>
        /// 投票中か
        /// </summary>
        private bool isVote = false;
        
        /// <summary>
        /// 決定位置ボタンの取得
        /// </summary>
        public BUTTON_KIND GetDecideButton()
        {
            // Returns the last kind passed through SetDecide, NUM included, until EndVote or
            // SetActive(true) resets it to NUM.
            return decideButton;
        }

        // Start is called before the first frame update
        private IEnumerator Start()
        {
            // Init turns the base layout components back on; rowNum read here is the count before
            // any fetch has filled iconList.
            Init();
            // 行数自動取得
            rowNum = iconList.Count;

            yield return null;
        }
        /// <summary>
        /// リストの更新
        /// </summary>
        private void UpdateList()
        {
            // SteamWorkShopから作者名とステージ情報を取得
            OnGetWorkshopItems = GetWorkshopItems(EUGCQuery.k_EUGCQuery_NotYetRated);
            // 項目の取得を開始
            isRefresh = true;
        }

        public override void SetActive(bool tf)
        {
            if (tf)
            {
                // UpdateList assigns a new iterator each time because a finished iterator cannot
                // be rerun, and it sets isRefresh before base.SetActive makes the tab active.
                UpdateList();
            }
            base.SetActive(tf);
            // Every activation or deactivation sends the cursor back to the first row and snaps
            // the scroll to the top.
            selIdx = 0;
            ScrollUpdate(false);
            if (tf)
            {
                SetEnabledButton();
                // On the first activation selButton is still NUM, so this only clears every
                // button's highlight.
                SetButton(selButton);
                decideButton = BUTTON_KIND.NUM;
                // Makes the next Update return at once, so the fetch and pad input start one frame
                // after the tab is shown.
                _inputWait = true;
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (!isTabActive)
            {
                return;
            }

            if (_inputWait)
            {
                _inputWait = false;
                return;
            }

            // A fetch starts only when none is running; its first step runs inside StartCoroutine
            // and empties iconList, so the check below already hides the cursor on this frame.
            if (isRefresh && !isGetItems)
            {
                isRefresh = false;
                isGetItems = true;
                StartCoroutine(OnGetWorkshopItems);
            }

            // An empty list, whether from no results or a failed fetch, hides the cursor by
            // scaling it to zero and skips input.
            if (iconList == null || iconList.Count <= 0)
            {
                if (cursorTrans)
                {
                    cursorTrans.localScale = Vector3.zero;
                }
                return;
            }

            // Input, scrolling and cursor placement wait until the fetch has finished.
            if (isRefresh || isGetItems)
            {
                return;
            }

            GetInput();

            // スクロールの更新
            ScrollUpdate();

            // ボタンの有効処理
            SetEnabledButton();

            // カーソルの座標補正
            if (cursorTrans)
            {
                cursorTrans.localScale = Vector3.one;
                // The cursor copies the world position and size of the selected row's
                // RectTransform every frame.
                cursorTrans.position = iconList[selIdx].GetComponent<RectTransform>().position;
                cursorTrans.sizeDelta = iconList[selIdx].GetComponent<RectTransform>().sizeDelta;
            }
        }

        /// <summary>
        /// スクロール位置の更新
        /// </summary>
        private void ScrollUpdate(bool fast = false)
        {
            if (scrollRect)
            {
                // ターゲットの位置
                if (rowNum <= 1 || selIdx <= 0)
                {
                    // With a single row, or the first row selected, the view pins to the top,
                    // where verticalNormalizedPosition is 1.
                    rowIdx = 0;
                    scrollPosV = 1.0f;
                    targetPosV = 1.0f;
                }
                else if (rowIdx != selIdx)
                {
                    rowIdx = selIdx;
                    // Example: rowNum 5 and selIdx 2 give 1 - 2/4 = 0.5, the middle; selIdx 4
                    // gives 0, the bottom.
                    targetPosV = 1.0f - (float)rowIdx / (rowNum - 1);
                }

                // With fast the view jumps; otherwise each frame covers deltaTime*sclollSpeed of
                // the remaining gap, e.g. 1/60*3 = 5% at 60 fps.
                scrollPosV = fast ? targetPosV : Mathf.Lerp(scrollPosV, targetPosV, Time.deltaTime * sclollSpeed);
                scrollRect.verticalNormalizedPosition = scrollPosV;
            }
        }

        /// <summary>
        /// 決定処理
        /// </summary>
        public override void SetDecide()
        {
            // Both cases require an enabled button and data on the selected row; SetEnabledButton
            // sets every button from IsData each frame, so these two checks agree.
            switch (selButton)
            {
                case BUTTON_KIND.GOOD:
                    if (buttonCtrl[0].IsEnable() && IsData())
                    {
                        isVote = true;
                        SystemUIManager.Instance.SetConnectingDisp(true);
                        // The connecting display stays on until EndVote runs; true sends a
                        // positive vote, while the BAD case sends false.
                        CSteamWorkshop.Instance.VoteContent(dataList[selIdx].publishedFileId, true, EndVote);
                    }
                    break;
                case BUTTON_KIND.BAD:
                    if (buttonCtrl[0].IsEnable() && IsData())
                    {
                        isVote = true;
                        SystemUIManager.Instance.SetConnectingDisp(true);
                        CSteamWorkshop.Instance.VoteContent(dataList[selIdx].publishedFileId, false, EndVote);
                    }
                    break;
                default:
                    break;
            }
            // Recorded even when no vote was sent, e.g. when the row had no data.
            decideButton = selButton;
        }
        /// <summary>
        /// 投票完了時のコールバック
        /// </summary>
        private void EndVote()
        {
            // Clears the decision and queues UpdateList; Update starts the reload on a later frame
            // once no fetch is running.
            isVote = false;
            decideButton = BUTTON_KIND.NUM;
            SystemUIManager.Instance.SetConnectingDisp(false);
            UpdateList();
        }

        /// <summary>
        /// 有効なデータか判定
        /// </summary>
        private bool IsData()
        {
            // Expects selIdx to index into dataList; a null or empty list, or a null entry, gives
            // false.
            if (dataList == null || dataList.Count <= 0 || dataList[selIdx] == null)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// ボタンの有効にする
        /// </summary>
        private void SetEnabledButton()
        {
            foreach (var b in buttonCtrl)
            {
                // Every button gets the same enabled state, driven only by the selected row.
                b.SetEnable(IsData());
            }
        }

        /// <summary>
        /// カーソルの移動
        /// </summary>
        public override void MoveCursorUp()
        {
            // The move sound plays even when the list is empty and nothing moves.
            AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
            if (iconList == null || iconList.Count <= 0)
            {
                return;
            }

            selIdx-=1;
            if( selIdx < 0 )
            {
                // Wraps to the last row, e.g. 4 rows and selIdx 0 give 3.
                selIdx = iconList.Count - 1;
            }
        }
        public override void MoveCursorDown()
        {
            AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
            if (iconList == null || iconList.Count <= 0)
            {
                return;
            }

            selIdx+=1;
            if( selIdx>=iconList.Count )
            {
                // Moving down from the last row returns to the first.
                selIdx=0;
            }
        }
        public override void MoveCursorRight()
        {
            AddButton();
        }
        public override void MoveCursorLeft()
        {
            SubButton();
        }
        /// <summary>
        /// ボタン選択の移動
        /// </summary>
        private void AddButton()
        {
            selButton++;
            // From BAD, or from the starting NUM, the step reaches NUM or beyond and wraps to
            // GOOD.
            if (selButton >= BUTTON_KIND.NUM)
            {
                selButton = BUTTON_KIND.GOOD;
            }
            SetButton(selButton);
        }
        private void SubButton()
        {
            selButton--;
            if (selButton < 0)
            {
                // From GOOD the value becomes -1 and wraps to BAD; from the starting NUM one step
                // back already lands on BAD.
                selButton = BUTTON_KIND.BAD;
            }
            SetButton(selButton);
        }

        /// <summary>
        /// ボタンの設定
        /// </summary>
        public void SetButton(BUTTON_KIND kind)
        {
            // Clearing every highlight first leaves at most one button selected.
            UnSelectedButtonAll();
            SelectButton(kind);
        }
        /// <summary>
        /// ボタンの選択
        /// </summary>
        public void SelectButton(BUTTON_KIND kind)
        {
            // NUM or above is ignored, so SetButton(NUM) leaves no button selected.
            if (kind >= BUTTON_KIND.NUM)
            {
                return;
            }
            buttonCtrl[(int)kind].Select();
        }
        /// <summary>
        /// 全てのボタン選択
        /// </summary>
        public void SelectButtonAll()
        {
            foreach (var b in buttonCtrl)
            {
                b.Select();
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
        /// 全てのボタン選択解除
        /// </summary>
        public void UnSelectedButtonAll()
        {
            foreach (var b in buttonCtrl)
            {
                b.UnSelected();
            }
        }
        /// <summary>
        /// 全てのボタン有効
        /// </summary>
        public void SetEnableButtonAll(bool tf)
        {
            foreach (var b in buttonCtrl)
            {
                b.SetEnable(tf);
            }
        }
        /// <summary>
        /// ボタン有効
        /// </summary>
        public void SetEnableButton(bool tf, BUTTON_KIND kind)
        {
            if (kind >= BUTTON_KIND.NUM)
            {
                return;
            }
            buttonCtrl[(int)kind].SetEnable(tf);
        }
    }
}
