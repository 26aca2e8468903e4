/*
 * Base behaviour for one tab of the workshop screen. It owns the fetched WorkshopData list and the
 * matching row objects. Two coroutines fill them: one walks the subscribed items' file ids, and
 * the other runs a UGC query with a given filter and downloads each result. Both lock pad input
 * and show the connecting display while they run, and both cap the list at listLimit entries. A
 * subclass sets the flags and starts the coroutine. GetInput turns pad presses into virtual hooks
 * that subclasses override, and IsGetItems lets the owning UI wait while any busy flag is set.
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
	public class EditWorkshopTabObj : MonoBehaviour
    {
		#region "Field"
        #region UI
        /// <summary>
        /// The owning UI ignores all input while any tab has this set.
        /// </summary>
        public bool isTextInput = false;
        /// <summary>
        /// Shown and hidden together with the tab in SetActive.
        /// </summary>
        [SerializeField]
        protected GameObject contentBase;
        [SerializeField]
        protected ScrollRect scrollRect;
        [SerializeField]
        protected Scrollbar scrollbar;
        [SerializeField]
        protected Transform contentsTrans;
        [SerializeField]
        private VerticalLayoutGroup layout;
        [SerializeField]
        private ContentSizeFitter sizeFitter;
        /// <summary>
        /// The cursor is hidden by scaling it to zero rather than by disabling it.
        /// </summary>
        [SerializeField]
        protected RectTransform cursorTrans;
        // タブとして表示されているオブジェクト
        [SerializeField]
        private Image tabImage;
        [SerializeField]
        private Sprite tabActiveSprite;
        [SerializeField]
        private Sprite tabDeActiveSprite;
        /// <summary>
        /// Tint applied to tabImage in SetActive; the sprites are swapped only when they are
        /// assigned.
        /// </summary>
        [SerializeField]
        private Color tabActive = Color.white;
        [SerializeField]
        private Color tabDeActive = Color.gray;

        #endregion UI

        #region Class
        /// <summary>
        /// タブが有効か
        /// </summary>
        protected bool isTabActive;
        /// <summary>
        /// Instantiated under contentsTrans once per fetched entry; an instance is listed only if
        /// it carries a WorkshopDataObj.
        /// </summary>
        [SerializeField]
        protected GameObject contentPrefab;
        /// <summary>
        /// dataList and iconList are filled in the same order, so an index names the same item in
        /// both as long as every instance carried a WorkshopDataObj.
        /// </summary>
        protected List<WorkshopData> dataList = new List<WorkshopData>();
        protected List<WorkshopDataObj> iconList = new List<WorkshopDataObj>();
        /// <summary>
        /// The subscribed-items fetch replaces this list with the returned one rather than filling
        /// it.
        /// </summary>
        protected List<PublishedFileId_t> fileIds = new List<PublishedFileId_t>();
        #endregion Class 

        #region Cursor
        /// <summary>
        /// 行数
        /// </summary>
        protected int rowNum;
        /// <summary>
        /// 選択位置
        /// </summary>
        public int selIdx;
        /// <summary>
        /// Row that the scroll target was last computed for.
        /// </summary>
        public int rowIdx;
        #endregion Cursor

        #region Scroll
        /// <summary>
        /// Normalized vertical scroll values, where 1 is the top of the content; scrollPosV eases
        /// toward targetPosV.
        /// </summary>
        public float scrollPosV = 1.0f;
        public float targetPosV = 1.0f;
        public float sclollSpeed = 3;
        /// <summary>
        /// Set while a confirm window is open and cleared on the first frame after it closes. Besides
        /// the two flags, this is also checked in IsGetItems. Every fetch path shown here sets it to
        /// false.
        /// </summary>
        protected bool isWaitSelectWindow = false;
        #endregion Scroll

        #region Flag
        /// <summary>
        /// isRefresh marks a fetch as requested and isGetItems marks one as running; the coroutines
        /// clear isGetItems when they end.
        /// </summary>
        protected bool isRefresh = false;
        protected bool isGetItems = false;
        #endregion Flag

        #region Coroutine
        /// <summary>
        /// Holds the enumerator of the next fetch; an iterator runs only once, so a new one must be
        /// assigned before each start.
        /// </summary>
        protected IEnumerator OnGetWorkshopItems;
        #endregion Coroutine

        #region Const
        /// <summary>
        /// Example: a query with 45 results stops after 30 entries.
        /// </summary>
        private int listLimit = 30;                 // 取得するステージの数
        private float timeoutTime = 60.0f;          // タイムアウトの時間
        /// <summary>
        /// Shared by every wait loop, including InstallUGCFile; each loop resets it first, so the
        /// limit applies to each wait rather than to the whole fetch.
        /// </summary>
        private float timeoutTimer = 0.0f;          // タイムアウト用のタイマー
        #endregion Const


        #endregion Field

        /// <summary>
        /// Layout and fitter stay off from Awake until Init turns them back on, and the cursor
        /// starts hidden.
        /// </summary>
        private void Awake()
        {
            // アクセスエラー回避のコンポーネントを約揺りにしておく
            if (layout)
            {
                layout.enabled = false;
            }
            if (sizeFitter)
            {
                sizeFitter.enabled = false;
            }
            if (cursorTrans)
            {
                cursorTrans.localScale = Vector3.zero;
            }
        }

        /// <summary>
        /// A subclass calls this to turn the layout components back on before rows are arranged.
        /// </summary>
        protected void Init()
        {
            // アクセスエラー回避のコンポーネントを約揺りにしておく
            if (layout)
            {
                layout.enabled = true;
            }
            if (sizeFitter)
            {
                sizeFitter.enabled = true;
            }
            if (cursorTrans)
            {
                cursorTrans.localScale = Vector3.zero;
            }
        }
        public virtual void SetActive(bool tf)
        {
            if (cursorTrans)
            {
                cursorTrans.localScale = Vector3.zero;
            }
            isTabActive = tf;
            contentBase?.gameObject?.SetActive(tf);


            // tabImage is used without a null check, so it has to be assigned.
            tabImage.color = tf ? tabActive : tabDeActive;

            // When the matching sprite is unassigned, the current sprite is kept and only the tint
            // changes.
            if (tf && tabActiveSprite)
            {
                tabImage.sprite = tabActiveSprite;
            }
            else if (!tf && tabDeActiveSprite)
            {
                tabImage.sprite = tabDeActiveSprite;
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (!isTabActive)
            {
                return;
            }

            // Input is forwarded only while the tab is active.
            GetInput();
        }

        public virtual void SetDecide()
        {

        }

        protected void GetInput()
        {
            // Decide, up and down exclude each other in that order; right and left are checked
            // separately, so one frame can act on both axes. Decide uses the trigger query, while
            // moves use the repeat query.
            if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1))
            {
                SetDecide();
            }
            else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.UP, InputManager.PadID.PAD_1))
            {
                MoveCursorUp();
            }
            else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.DOWN, InputManager.PadID.PAD_1))
            {
                MoveCursorDown();
            }

            if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1))
            {
                MoveCursorRight();
            }
            else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.LEFT, InputManager.PadID.PAD_1))
            {
                MoveCursorLeft();
            }
        }
        public virtual void MoveCursorUp()
        {

        }
        public virtual void MoveCursorDown()
        {

        }
        public virtual void MoveCursorRight()
        {
        }
        public virtual void MoveCursorLeft()
        {
        }

        /// <summary>
        /// リストの取得が終わったか
        /// </summary>
        public bool IsGetItems()
        {
            // Returns true while busy: a fetch is requested or running, or a window wait is
            // pending.
            return isGetItems || isRefresh ||isWaitSelectWindow;
        }

        protected IEnumerator GetWorkshopSubscribedItems()
        {
            // 重い処理前段階でメモリを解放しておく
            System.GC.Collect();
            yield return null;

            // ステージの取得中に操作をロックする
            InputManager.Instance.SetIsButtonSettingMenu(false);
            
            // ローディングアニメーションを表示
            SystemUIManager.Instance.SetConnectingDisp(true);

            // リストの初期化
            dataList.Clear();

            // UI要素と変数の初期化
            foreach (var i in iconList)
            {
                // Destroy takes effect at the end of the frame; the yield below lets the old rows
                // go before the new ones are made.
                Destroy(i.gameObject);
            }
            iconList.Clear();
            fileIds.Clear();

            yield return null;


            fileIds = CSteamWorkshop.Instance.GetListOfSubscribedItemsFileIds();

            if (fileIds == null || fileIds.Count <= 0)
            {
                // With no subscriptions the fetch ends at once with zero rows and unlocks input.
                rowNum = iconList.Count;
                selIdx = 0;
                ScrollUpdate(true);
                UpdateCommentTxt();
                isWaitSelectWindow = false;

                SystemUIManager.Instance.SetConnectingDisp(false);
                isGetItems = false;

                // 入力受付シーケンスを開始
                InputManager.Instance.SetIsButtonSettingMenu(true);
                // メモリを不要な場所を解放しておく
                System.GC.Collect();
            }
            else
            {

                // One details struct is reused and filled by ref for each item.
                SteamUGCDetails_t details = new SteamUGCDetails_t();
                foreach (var fileId in fileIds)
                {

                    CSteamWorkshop.Instance.GetUGCDetails(fileId);
                    // Gives the details request one frame before polling it. The poll that follows
                    // gives up once the timeout is reached.
                    yield return null;
                    // 情報の取得ができるまで待機
                    bool isTimeover = false;
                    timeoutTimer = 0.0f;
                    // Polls once a frame for up to timeoutTime seconds, about 3600 polls at 60
                    // fps.
                    while(!CSteamWorkshop.Instance.GetSteamUGCDetailsData(ref details))
                    {
                        timeoutTimer += Time.deltaTime;
                        if (timeoutTime < timeoutTimer)
                        {
                            isTimeover = true;
                            break;
                        }
                        yield return null;
                    }
                    if (isTimeover)
                    {
                        // A timeout stops the loop, but the entries gathered so far still become
                        // rows below, and no error window is shown.
                        break;
                    }
                    // 作者名とファイル名を高速で取得
                    WorkshopData data = new WorkshopData();
                    data.stageName = details.m_rgchTitle;
                    data.userName = SteamFriends.GetFriendPersonaName(new CSteamID(details.m_ulSteamIDOwner));
                    data.comment = details.m_rgchDescription;
                    data.stars = details.m_flScore;
                    data.m_unVotesUp = details.m_unVotesUp;
                    data.m_unVotesDown = details.m_unVotesDown;
                    data.m_flScore = details.m_flScore;
                    data.publishedFileId = details.m_nPublishedFileId;
                    // パス部分を取得
                    data.path = CSteamWorkshop.Instance.GetListOfSubscribedItemsPath(data.publishedFileId);
                    // データを登録
                    dataList.Add(data);

                    // データが上限まで溜まったら抜ける
                    if (dataList.Count >= listLimit)
                    {
                        // Caps the list, e.g. 45 subscriptions yield the first 30.
                        break;
                    }
                }

                // データに対応したオブジェクトを作成（プレハブをUnity側で設定してないと何もしない）
                // 作者名とステージ名は取得しているので先に作っておく
                if (dataList != null)
                {
                    for (int i = 0; i < dataList.Count; i++)
                    {
                        GameObject newObj = GameObject.Instantiate(contentPrefab, contentsTrans);
                        if (newObj)
                        {
                            WorkshopDataObj script = newObj.GetComponent<WorkshopDataObj>();
                            if (script)
                            {
                                script.SetData(dataList[i]);
                                iconList.Add(script);
                            }
                        }
                    }
                }

                // 行数自動取得
                rowNum = iconList.Count;
                selIdx = 0;
                ScrollUpdate(true);
                UpdateCommentTxt();
                isWaitSelectWindow = false;

                SystemUIManager.Instance.SetConnectingDisp(false);
                // Clearing isGetItems is what lets the subclass Update and the owning UI accept
                // input again.
                isGetItems = false;

                // 入力受付シーケンスを開始
                InputManager.Instance.SetIsButtonSettingMenu(true);
                // メモリを不要な場所を解放しておく
                System.GC.Collect();
            }
        }

        protected IEnumerator GetWorkshopItems(EUGCQuery filtering)
        {
            // 重い処理前段階でメモリを解放しておく
            System.GC.Collect();
            timeoutTimer = 0.0f;

            // ステージの取得中に操作をロックする
            InputManager.Instance.SetIsButtonSettingMenu(false);

            // ローディングアニメーションを表示
            SystemUIManager.Instance.SetConnectingDisp(true);

            // リストの初期化
            dataList.Clear();

            // UI要素と変数の初期化
            foreach (var i in iconList)
            {
                Destroy(i.gameObject);
            }
            iconList.Clear();


            // WorkShopからステージ情報を取得
            CSteamWorkshop.Instance.CreateUGCQuery(filtering);

            // isTimeover also marks a failed download; any timeout or failure skips row building
            // and leads to the error window at the end.
            bool isTimeover = false;
            timeoutTimer = 0.0f;
            while (!CSteamWorkshop.Instance.IsGetQueryUGCResult())
            {
                // 結果が取得できるまで待機
                timeoutTimer += Time.deltaTime;
                if (timeoutTime < timeoutTimer)
                {
                    isTimeover = true;
                    break;
                }
                yield return null;
            }

            if (!isTimeover)
            {
                // Results are read by index; at most listLimit of them are kept.
                uint rusultNum = CSteamWorkshop.Instance.GetQueryUGCResultNum();

                for (uint i = 0; i < rusultNum; i++)
                {
                    // 結果を取得して情報を抜き取る

                    // 情報取得用の空のデータを用意
                    SteamUGCDetails_t details = new SteamUGCDetails_t();
                    CSteamWorkshop.Instance.GetSteamUGCDetailsData(i, ref details);

                    // 作者名とファイル名を取得
                    WorkshopData data = new WorkshopData();

                    data.stageName = details.m_rgchTitle;


                    // When this call returns true, the coroutine waits for the user data; when it
                    // returns false, the persona name is read at once.
                    bool ret = CSteamWorkshop.Instance.GetUserInformation(new CSteamID(details.m_ulSteamIDOwner), true);
                    if (ret)
                    {
                        // ユーザー名を表示するために情報が返ってくるのを待つ
                        timeoutTimer = 0.0f;
                        while (!CSteamWorkshop.Instance.IsGetUserInformation())
                        {
                            // 結果が取得できるまで待機
                            timeoutTimer += Time.deltaTime;
                            if (timeoutTime < timeoutTimer)
                            {
                                isTimeover = true;
                                break;
                            }
                            yield return null;
                        }
                        if (isTimeover)
                        {
                            // Leaves the results loop so the failure path runs.
                            break;
                        }
                    }

                    data.userName = SteamFriends.GetFriendPersonaName(new CSteamID(details.m_ulSteamIDOwner));

                    data.comment = details.m_rgchDescription;
                    data.publishedFileId = details.m_nPublishedFileId;
                    data.stars = details.m_flScore;
                    data.m_unVotesUp = details.m_unVotesUp;
                    data.m_unVotesDown = details.m_unVotesDown;
                    data.m_flScore = details.m_flScore;

                    // UGCのステージデータをインストール
                    yield return InstallUGCFile(data.publishedFileId);
                    // Yielding the nested enumerator runs InstallUGCFile to its end first; if the
                    // flag is still false afterwards, the download did not finish in time and
                    // counts as a failure.
                    if (!CSteamWorkshop.Instance.IsDownloadItem())
                    {
                        isTimeover = true;
                        break;
                    }
                    // パス部分を取得
                    data.path = CSteamWorkshop.Instance.GetListOfSubscribedItemsPath(data.publishedFileId);

                    // データを登録
                    dataList.Add(data);

                    // データが上限まで溜まったら抜ける
                    if (dataList.Count >= listLimit)
                    {
                        break;
                    }
                }
            }

            // Rows are built only when the whole fetch succeeded; after a failure dataList may
            // hold partial entries, but iconList stays empty.
            if (!isTimeover)
            {
                // データに対応したオブジェクトを作成（プレハブをUnity側で設定してないと何もしない）
                // 作者名とステージ名は取得しているので先に作っておく
                if (dataList != null)
                {
                    for (int i = 0; i < dataList.Count; i++)
                    {
                        GameObject newObj = GameObject.Instantiate(contentPrefab, contentsTrans);
                        if (newObj)
                        {
                            WorkshopDataObj script = newObj.GetComponent<WorkshopDataObj>();
                            if (script)
                            {
                                script.SetData(dataList[i]);
                                iconList.Add(script);
                            }
                        }
                    }
                }

                // 行数自動取得
                rowNum = iconList.Count;
                selIdx = 0;
                ScrollUpdate(true);
                UpdateCommentTxt();
                isWaitSelectWindow = false;

                SystemUIManager.Instance.SetConnectingDisp(false);
                isGetItems = false;

                // 入力受付シーケンスを開始
                InputManager.Instance.SetIsButtonSettingMenu(true);
                // メモリを不要な場所を解放しておく
                System.GC.Collect();
                // Ends here so the error window is shown only on failure.
                yield break;
            }

            // ステージの取得が失敗した場合にウィンドウを出す
            AudioManager.Instance.PlaySE(UI_SE.WINDOW_OPEN);
            // The connecting display goes off while the error window is open, and input stays
            // locked until the window closes.
            SystemUIManager.Instance.OpenErrorWindow(212, 593, 160);
            SystemUIManager.Instance.SetConnectingDisp(false);

            // エラーウィンドウのはい選択を待つ
            while (SystemUIManager.Instance.GetErrorDecideState() == ErrorWindowUI.DECIDE_STATE.NONE)
            {
                yield return null;
            }

            // Any decision other than NONE ends the wait; the window is closed and its hide
            // finishes before the flags are cleared.
            SystemUIManager.Instance.CloseErrorWindow();
            // ウィンドウが閉じるのを待つ
            while (!SystemUIManager.Instance.IsHideErrorWindow())
            {
                yield return null;
            }

            // isGetItems is cleared only after the window is gone, so the owning UI stays blocked
            // until then.
            isGetItems = false;
            isWaitSelectWindow = false;

            // 入力受付シーケンスを開始
            InputManager.Instance.SetIsButtonSettingMenu(true);
            // メモリを不要な場所を解放しておく
            System.GC.Collect();
        }

        /// <summary>
        /// Empty here, so calls from the coroutines do nothing unless a subclass overrides them.
        /// </summary>
        protected virtual void ScrollUpdate(bool fast = false)
        {
        }
        protected virtual void UpdateCommentTxt()
        {
        }
        /// <summary>
        /// ステージデータのダウンロード終了を待つ
        /// </summary>
        private IEnumerator InstallUGCFile(PublishedFileId_t fileId)
        {
            // Starts the download; InstallUGCFile then returns when the flag is set or when the
            // timeout is reached.
            CSteamWorkshop.Instance.DownloadItem(fileId);

            // Polls a single global flag. Items are installed one at a time, so the flag refers to
            // the latest request. Gives up once the timeout is reached; the flag then stays false.
            timeoutTimer = 0.0f;
            while (!CSteamWorkshop.Instance.IsDownloadItem())
            {
                timeoutTimer += Time.deltaTime;
                if (timeoutTime < timeoutTimer)
                {
                    yield break;
                }
                yield return null;
            }
        }
    }
}
