/*
 * Shows one tab of selectable edit items (image, block, enemy or wind) as a grid. Start creates
 * one icon per entry returned by StageEditModeUIManager, blanks hidden ones and works out the
 * grid's column and row counts. While the tab is active, Update moves selIdx around the grid with
 * wrap-around and eases the scroll view toward the selected row. It also places the cursor and
 * info text on that icon. SetDecide applies the selected icon's data to StageEditModeManager.
 * SetNext and SetPrev step to the nearest non-hidden icon and apply it. The "in use" marks and the
 * tab's new badge are refreshed when the tab is activated, and the badge also after each decision.
 */
using Coffee.UIEffects;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX
{
    /// <summary>
    ///     編集モードUI[ブロック,敵,風選択]
    /// </summary>
    public class EditTabObj : MonoBehaviour
    {
        //タブのアクティブ色(アニメーションはオフにしておくこと)
        [SerializeField]
        private Color tabActive = Color.white;
        /// <summary>
        /// Tint applied to tabImage while the tab is inactive; tabActive is used while active.
        /// </summary>
        [SerializeField]
        private Color tabDeActive = Color.gray;


        [SerializeField]
        private TranslationTMP infoTxt;//案内文
        [SerializeField]
        private Image newImg;//新規追加
        /// <summary>
        /// Decides which current edit data ID SetUsed compares against and which data SetDecide
        /// applies.
        /// </summary>
        [SerializeField]
        private EditIconData.ICON_KIND objKind;//ブロック敵風
        [SerializeField]
        private EditIconData.TAB_KIND tabKind;//タブ服割ごと
        [SerializeField]
        private GameObject contentPrefab;//オブジェクト
        [SerializeField]
        private GameObject contentBase;//オブジェクトの親
        [SerializeField]
        private ScrollRect scrollRect;//スクロールビュー
        [SerializeField]
        private Scrollbar scrollbar; //スクロールビューのスクロールバー


        [SerializeField]
        private Transform contentsTrans;//コンテンツの親
        /// <summary>
        /// Its constraintCount is read as the column count once the icons exist.
        /// </summary>
        [SerializeField]
        private GridLayoutGroup layout;//グリッドレイアウト
        [SerializeField]
        private ContentSizeFitter sizeFitter;//大きさ固定

        [SerializeField]
        private RectTransform cursorTrans;//カーソルの場所

        [SerializeField]
        private Image tabImage;//タブのイメージ
        [SerializeField]
        private Sprite tabActiveSprite;//タブのイメージアクティブ
        [SerializeField]
        private Sprite tabDeActiveSprite;//タブのイメージデアクティブ

        //オブジェクトデータリスト
        private List<EditIconData> iconDataList = new List<EditIconData>();

        //オブジェクトリスト
        private List<EditIconObj> iconList = new List<EditIconObj>();

        //参照用列数
        private int columnNum;
        //参照用行数
        private int rowNum;

        //選択中のインデックス
        public int selIdx = 0;
        //選択中の行
        public int rowIdx = 0;

        //スクロールポジションV
        public float scrollPosV = 1.0f;
        /// <summary>
        /// verticalNormalizedPosition target: 1 is the top of the scroll view, 0 the bottom.
        /// </summary>
        public float targetPosV = 1.0f;
        /// <summary>
        /// Multiplied by Time.deltaTime to give the Lerp factor each frame.
        /// </summary>
        public float sclollSpeed = 3.0f;

        /// <summary>
        /// Set only by SetActive; Update does nothing while this is false.
        /// </summary>
        private bool isTabActive;

        /// <summary>
        /// Layout and size fitter are turned off here and back on in Start, just before the icons
        /// are instantiated.
        /// </summary>
        private void Awake()
        {
            if (layout)
            {
                layout.enabled = false;
            }
            if (sizeFitter)
            {
                sizeFitter.enabled = false;
            }
        }

        /// <summary>
        /// A null entry gives NUM, which is not HIDDEN, so such an entry is not blanked.
        /// </summary>
        private StageEditModeManager.CONTENT_STATUS GetContentStatus(EditIconData data)
        {
            if (data == null)
            {
                return StageEditModeManager.CONTENT_STATUS.NUM;
            }
            return GlobalData.Instance.GetEditContentStatus(data.iconKind, data.id);
        }

        /// <summary>
        /// Runs as a coroutine that yields once after all setup is done.
        /// </summary>
        IEnumerator Start()
        {
            if (layout)
            {
                layout.enabled = true;
            }
            if (sizeFitter)
            {
                sizeFitter.enabled = true;
            }

            if(StageEditModeUIManager.Instance)
            {
                // Without the UI manager the list stays the empty list from the field initializer,
                // so no icons are made.
                iconDataList = StageEditModeUIManager.Instance.GetEditIconDataList(objKind, tabKind);
            }
            if (iconDataList != null)
            {
                for (int i = 0; i < iconDataList.Count; ++i)
                {
                    var status = GetContentStatus(iconDataList[i]);
                    //生成
                    var editIconObj = Instantiate(contentPrefab, contentsTrans);
                    if (editIconObj)
                    {
                        var obj = editIconObj.GetComponent<EditIconObj>();
                        if (obj)
                        {
                            obj.SetData(iconDataList[i]);
                            obj.SetNew();
                            if(status == StageEditModeManager.CONTENT_STATUS.HIDDEN)
                            {
                                // Hidden entries still get an icon, so grid positions line up with
                                // iconDataList indices.
                                obj.SetBlank();
                            }
                            iconList.Add(obj);
                        }
                    }
                }
            }
            SetUsed();

            SetTabNewImg();

            columnNum = layout.constraintCount;
            // Rounds up: 10 icons in 4 columns gives 2 full rows + 1 partial row = 3.
            rowNum = iconList.Count / columnNum + ((iconList.Count % columnNum) > 0 ? 1 : 0);
            yield return null;
        }

        /// <summary>
        /// アクティブ
        /// </summary>
        /// <param name="tf"></param>
        public void SetActive(bool tf)
        {
            isTabActive = tf;
            contentBase?.gameObject.SetActive(tf);
            //タブイメージフィルター
            tabImage.color = tf ? tabActive : tabDeActive;
            //タブイメージのイメージを変更
            if(tf && tabActiveSprite)
            {
                tabImage.sprite = tabActiveSprite;
            }
            else if (!tf && tabDeActiveSprite)
            {
                tabImage.sprite = tabDeActiveSprite;
            }
            //開くときのインデックス調整
            if (selIdx >= iconList.Count)
            {
                // Subtracts the count once, e.g. selIdx 12 with 10 icons becomes 2.
                selIdx -= iconList.Count;
            }

            SetUsed();

            SetTabNewImg();

            //スクロール更新
            
            ScrollUpdate();
        }

        //タブの新しいアイコンあるよ通知表示設定
        private void SetTabNewImg()
        {
            if (newImg == null)
            {
                return;
            }

            foreach (var ico in iconList)
            {
                // The badge shows if any icon's data has NEW status; an icon without data gives
                // null, which never equals NEW.
                if (ico.GetData()?.GetContentStatus() == StageEditModeManager.CONTENT_STATUS.NEW)
                {
                    newImg.enabled = true;
                    return;
                }
            }
            newImg.enabled = false;
        }

        /// <summary>
        /// 使用中
        /// </summary>
        private void SetUsed()
        {
            // Marks only the icon whose ID matches the current edit data of this tab's kind; an
            // unhandled kind leaves every mark unchanged.
            switch (objKind)
            {
                case EditIconData.ICON_KIND.IMAGE:
                    foreach (var ico in iconList)
                    {
                        ico.SetUsed(ico.GetID() == StageEditModeManager.Instance.GetEditImageDataID());
                    }
                    break;
                case EditIconData.ICON_KIND.BLOCK:
                    foreach (var ico in iconList)
                    {
                        ico.SetUsed(ico.GetID() == StageEditModeManager.Instance.GetEditBlockDataID());
                    }
                    break;
                case EditIconData.ICON_KIND.ENEMY:
                    foreach (var ico in iconList)
                    {
                        ico.SetUsed(ico.GetID() == StageEditModeManager.Instance.GetEditEnemyDataID());
                    }
                    break;
                case EditIconData.ICON_KIND.WIND:
                    foreach (var ico in iconList)
                    {
                        ico.SetUsed(ico.GetID() == StageEditModeManager.Instance.GetEditWindDataID());
                    }
                    break;
                default:
                    break;
            }
        }

        private void Update()
        {
            if (!isTabActive)
            {
                return;
            }
            //要素が無いとき
            if (iconList == null || iconList.Count <= 0)
            {
                // With no icons the cursor is hidden by scaling it to zero rather than
                // deactivating it.
                if (cursorTrans)
                {
                    //カーソル表示
                    cursorTrans.localScale = Vector3.zero;
                }
                return;
            }

            //インプットチェック
            GetInput();

            //スクロール更新
            ScrollUpdate();


            if (cursorTrans)
            {
                //カーソル表示
                cursorTrans.localScale = Vector3.one;
                //カーソル調整
                cursorTrans.position = iconList[selIdx].GetComponent<RectTransform>().position;
                // Position and size are copied every frame, so the cursor follows the icon while
                // the view scrolls.
                cursorTrans.sizeDelta = iconList[selIdx].GetComponent<RectTransform>().sizeDelta;
            }

            if (infoTxt)
            {
                infoTxt.SetTextID(iconList[selIdx].GetInfoTxtID());
            }
        }


        /// <summary>
        /// スクロール更新
        /// </summary>
        private void ScrollUpdate(bool fast = false)
        {
            //スクロール
            if (scrollRect  )
            {
                // On the first row, or with a single row, the view snaps to the top at once
                // because both current and target are set to 1.
                if(rowNum <= 1 || columnNum <= 0 || selIdx <= 0 || (selIdx / columnNum) <= 0)
                {
                    rowIdx = 0;
                    scrollPosV = 1.0f;
                    targetPosV = 1.0f;
                }
                else if(rowIdx != (selIdx / columnNum))
                {
                    // The target is recomputed only when the row changes: with 3 rows, row 1 gives
                    // 1 - 1/2 = 0.5 and row 2 gives 0.
                    rowIdx = (selIdx / columnNum);
                    targetPosV = 1.0f - ((float)rowIdx / (float)(rowNum - 1));
                }

                // Without fast, the view moves a fraction of the remaining distance each frame,
                // e.g. 3 × 1/60 = 5% at 60 fps; fast jumps straight to the target.
                scrollPosV = (fast) ? targetPosV : Mathf.Lerp(scrollPosV, targetPosV, Time.deltaTime * sclollSpeed);
                scrollRect.verticalNormalizedPosition = scrollPosV;
            }
        }

        /// <summary>
        /// 決定
        /// </summary>
        /// <returns>false:非表示のコンテンツを選択した</returns>
        public bool SetDecide()
        {
            // A hidden item returns false before anything is applied or its status is changed.
            if (GlobalData.Instance.GetEditContentStatus(iconList[selIdx].GetKind(), iconList[selIdx].GetID()) == StageEditModeManager.CONTENT_STATUS.HIDDEN)
            {
                return false;
            }

            switch (objKind)
            {
                case EditIconData.ICON_KIND.IMAGE:
                    {
                        var data = StageEditModeUIManager.Instance.GetEditImageData(iconList[selIdx].GetID());
                        GlobalData.Instance.SetEditContentStatus(EditIconData.ICON_KIND.IMAGE, iconList[selIdx].GetID(), StageEditModeManager.CONTENT_STATUS.HAVE);
                        StageEditModeManager.Instance.SetEditImageData(data);
                        iconList[selIdx].SetNew();
                    }
                    break;
                case EditIconData.ICON_KIND.BLOCK:
                    {
                        var data = StageEditModeUIManager.Instance.GetEditBlockData(iconList[selIdx].GetID());
                        GlobalData.Instance.SetEditContentStatus(EditIconData.ICON_KIND.BLOCK, iconList[selIdx].GetID(), StageEditModeManager.CONTENT_STATUS.HAVE);
                        StageEditModeManager.Instance.SetEditBlockData(data);
                        iconList[selIdx].SetNew();
                    }
                    break;
                case EditIconData.ICON_KIND.ENEMY:
                    {
                        var data = StageEditModeUIManager.Instance.GetEditEnemyData(iconList[selIdx].GetID());
                        GlobalData.Instance.SetEditContentStatus(EditIconData.ICON_KIND.ENEMY, iconList[selIdx].GetID(), StageEditModeManager.CONTENT_STATUS.HAVE);
                        StageEditModeManager.Instance.SetEditEnemyData(data);
                        iconList[selIdx].SetNew();
                    }
                    break;
                case EditIconData.ICON_KIND.WIND:
                    {
                        // Unlike the other kinds, a wind choice only applies its data and does not
                        // set HAVE status.
                        var data = StageEditModeUIManager.Instance.GetEditWindData(iconList[selIdx].GetID());
                        StageEditModeManager.Instance.SetEditWindData(data);
                    }
                    break;

            }

            // The badge is refreshed after the decision because the status set above may change
            // whether any icon is still NEW.
            SetTabNewImg();

            return true;
        }

        /// <summary>
        /// Picks and applies the first non hidden icon at or after the start, from the top or one
        /// past the current index. On failure selIdx is clamped to the last index.
        /// </summary>
        public bool SetNext(bool top)
        {
            //最初から
            if (top)
            {
                selIdx = 0;
            }
            //delta選択
            else
            {
                selIdx++;
            }

            //有効なコンテンツに一致するまで検索
            for (int i = selIdx; i < iconList.Count; ++i)
            {
                if (GlobalData.Instance.GetEditContentStatus(iconList[i].GetKind(), iconList[i].GetID()) != StageEditModeManager.CONTENT_STATUS.HIDDEN)
                {
                    selIdx = i;
                    // Example: from selIdx 3 with icons 4 and 5 hidden and icon 6 visible, selIdx
                    // becomes 6 and icon 6 is applied.
                    SetDecide();
                    return true;
                }
            }

            // With 5 icons a failed search from index 5 leaves selIdx at 4; an empty list leaves
            // it at 0.
            selIdx = Mathf.Min(selIdx, Mathf.Max(iconList.Count - 1, 0));
            return false;
        }

        /// <summary>
        /// Steps back from the last icon or one before the current one, and applies the nearest
        /// non-hidden icon at or below that index.
        /// </summary>
        public bool SetPrev(bool bottom)
        {
            //最後から
            if (bottom)
            {
                selIdx = iconList.Count - 1;
            }
            //delta選択
            else
            {
                selIdx--;
            }

            //有効なコンテンツに一致するまで検索
            if (selIdx < 0)
            {
                // Covers stepping back from index 0 and an empty list with bottom set (Count - 1 =
                // -1); both report false.
                selIdx = 0;
                return false;
            }

            for (int i = selIdx; i >= 0; --i)
            {
                if (GlobalData.Instance.GetEditContentStatus(iconList[i].GetKind(), iconList[i].GetID()) != StageEditModeManager.CONTENT_STATUS.HIDDEN)
                {
                    selIdx = i;
                    SetDecide();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 入力取得
        /// </summary>
        private void GetInput()
        {
            //カーソル移動
            if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.UP))
            {
                AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                MoveCursorUp();
            }
            else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.DOWN))
            {
                AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                MoveCursorDown();
            }
            if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.RIGHT))
            {
                AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                MoveCursorRight();
            }
            else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.LEFT))
            {
                AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                MoveCursorLeft();
            }
        }

        /// <summary>
        /// カーソル移動
        /// </summary>
        public void MoveCursorUp()
        {
            //1列のときはupdown移動ない
            if (rowNum <= 1)
            {
                return;
            }
            if (iconList == null || iconList.Count <= 0)
            {
                return;
            }
            //最上段行にいる時は最下段行に移動
            if (selIdx < columnNum)
            {
                // Wraps to the same column on the last row: 10 icons, 4 columns, 3 rows, so selIdx
                // 1 goes to 9 and selIdx 3 goes to 11, clamped to 9.
                selIdx = ((rowNum - 1) * columnNum) + ((selIdx % columnNum));
                if (selIdx >= iconList.Count)
                {
                    selIdx = (iconList.Count - 1);
                }
            }
            //それ以外
            else
            {
                selIdx -= columnNum;
            }

            if (selIdx < 0)
            {
                selIdx = 0;
            }
        }

        /// <summary>
        /// カーソル移動
        /// </summary>
        public void MoveCursorDown()
        {
            //1列のときはupdown移動ない
            if (rowNum <= 1)
            {
                return;
            }
            if (iconList == null || iconList.Count <= 0)
            {
                return;
            }
            //最下段行にいる時は最上段行に移動
            if (selIdx + columnNum >= iconList.Count)
            {
                // Wraps to the top row in the same column: with 10 icons and 4 columns, 9 goes to
                // 1, and 6 (whose column has no bottom-row icon) goes to 2.
                selIdx %= columnNum;
                if (selIdx < 0)
                {
                    selIdx = 0;
                }
                if (selIdx >= iconList.Count)
                {
                    selIdx = (iconList.Count - 1);
                }
            }
            //それ以外
            else
            {
                selIdx += columnNum;
            }
            if (selIdx >= iconList.Count)
            {
                selIdx = (iconList.Count - 1);
            }
            if (selIdx < 0)
            {
                selIdx = 0;
            }
        }

        public void MoveCursorRight()
        {
            if (iconList == null || iconList.Count <= 0)
            {
                return;
            }
            // Moves through the list in order across row ends and wraps from the last icon to the
            // first.
            selIdx++;
            if (selIdx >= iconList.Count)
            {
                selIdx = 0;
            }
        }
        public void MoveCursorLeft()
        {
            if (iconList == null || iconList.Count <= 0)
            {
                return;
            }
            selIdx--;
            if (selIdx < 0)
            {
                // Wraps from the first icon to the last.
                selIdx = (iconList.Count - 1);
            }
        }
    }
}
