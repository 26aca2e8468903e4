/*
 * Workshop download tab that lists items from one of three sources (newest, top voted, or
 * subscribed) and loads the chosen item's stage. Right and left switch the source, which stores a
 * coroutine in OnGetWorkshopItems and raises isRefresh; Update starts it once no fetch runs, and
 * input stays blocked while isRefresh or isGetItems is set. Up and down move selIdx, and decide
 * opens a confirm window; if it closes in the RIGHT state, the item's stage is loaded and the UI
 * returns to MENU. The comment text tracks dataList[selIdx].
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using TMPro;

namespace LORNEREX
{
    public class EditWorkshopDownloadTabObj : EditWorkshopTabObj
    {
        /// <summary>
        /// NEW, VOTE and SUBSCRIBE are the cyclable lists; TOP and BOTTOM alias the first and last
        /// of them, and NUM marks that no list has been chosen yet.
        /// </summary>
        enum FILTER
        {
            // 上から順に並べる
            NEW = 0,
            VOTE,
            SUBSCRIBE,

            NUM,

            TOP = 0,
            BOTTOM = 2,
        }
        /// <summary>
        /// Starts at NUM so the first UpdateList call always counts as a change.
        /// </summary>
        FILTER fliter = FILTER.NUM;

        [SerializeField] TranslationTMP listNameTxt;
        [SerializeField] Animation listAnimL;
        [SerializeField] Animation listAnimR;

        void ChangeList ( bool isLeft)
        {
            // Cycles within TOP..BOTTOM: right from SUBSCRIBE goes to NEW, left from NEW goes to
            // SUBSCRIBE.
            FILTER buf = fliter;
            if ( !isLeft ) {
                buf++;
                if ( buf > FILTER.BOTTOM) {
                    buf = FILTER.TOP;
                }
            }
            else {
                buf--;
                if ( buf < FILTER.TOP) {
                    buf = FILTER.BOTTOM;
                }
            }

            ListAnimPlay ( isLeft );
            UpdateList ( buf );
        }

        [SerializeField] TextMeshProUGUI commentTxt;

        void UpdateList ( FILTER _fliter )
        {
            // Nothing happens when the list is unchanged, so re-selecting the current list does
            // not refetch.
            if ( fliter != _fliter ) {
                fliter = _fliter;
                // Indexed by the filter value, so listNameID must keep the FILTER order.
                listNameTxt.SetTextID ( listNameID[(int)fliter] );
    
                switch ( fliter ) {
                    // 評価
                    case FILTER.VOTE :
                        OnGetWorkshopItems = GetWorkshopItems ( EUGCQuery.k_EUGCQuery_RankedByVote );
                        isRefresh = true;
                        break;
                        
                    // 新着順
                    case FILTER.NEW :
                        OnGetWorkshopItems = GetWorkshopItems ( EUGCQuery.k_EUGCQuery_RankedByPublicationDate );
                        isRefresh = true;
                        break;

                    // 購読
                    case FILTER.SUBSCRIBE :
                        OnGetWorkshopItems = GetWorkshopSubscribedItems ();
                        isRefresh = true;
                        break;

                    // Any other value, such as NUM, clears the pending refresh.
                    default :
                        isRefresh = false;
                        break;
                }
            }
        }

        int[] listNameID = {    595,    // New
                                596,    // Vote
                                597 ,    // Subscribe
                                -1 };

        void ListAnimPlay ( bool isLeft )
        {
            if ( isLeft ) {
                listAnimL?.Play ();
            }
            else {
                listAnimR?.Play ();
            }
        }

        /// <summary>
        /// Runs Init, waits one frame, then fills the comment text.
        /// </summary>
        IEnumerator Start ()
        {
            Init ();
            yield return null;
            UpdateCommentTxt ();
        }

        public override void SetActive (bool tf)
        {
            // The first activation picks NEW and later ones keep the last list; the selection
            // returns to the top and the scroll snaps there without easing.
            UpdateList (fliter == FILTER.NUM ? FILTER.NEW : fliter);
            base.SetActive ( tf );
            selIdx = 0;
            ScrollUpdate ( true );
            UpdateCommentTxt ();
            isWaitSelectWindow = false;
        }
        void Update ()
        {
            if ( !isTabActive ) {
                return;
            }
            else if ( !Singleton<StageEditModeUIManager>.Instance.IsIdle ( StageEditModeUIManager.UI_KIND.WORKSHOP )) {
                return;
            }

            // isGetItems is raised before the coroutine starts, so only one fetch runs at a time.
            if ( isRefresh && !isGetItems ) {
                isRefresh = false;
                isGetItems = true;
                StartCoroutine ( OnGetWorkshopItems );
            }
            if ( iconList == null || iconList.Count <= 0) {
                if ( cursorTrans ) {
                    cursorTrans.localScale = Vector3.zero;
                }
            }

            // While a fetch is pending or running, the select window and input are not handled.
            if (isRefresh || isGetItems) {
                return;
            }

            else if ( !Singleton<SystemUIManager>.Instance.IsHideSelectWindow ()) {
                return;
            }
            else if ( isWaitSelectWindow ) {
                // Set by SetDecide; skips the first frame in which the select window is seen
                // hidden, so its result is read on the following frame.
                isWaitSelectWindow = false;
                return;
            }
            else if ( Singleton<SystemUIManager>.Instance.IsSelectDecideState ()) {
                var descState = Singleton<SystemUIManager>.Instance.GetSelectDecideState ();
                // Only RIGHT loads the stage; any decided state is reset afterwards.
                if ( descState == SelectWindowUI.DECIDE_STATE.RIGHT ) {
                    if ( dataList == null 
                        || dataList.Count <= 0 ) {
                            return;
                        }

                    Singleton<StageEditModeManager>.Instance.LoadEditStageData (dataList[selIdx].path);
                    Singleton<StageEditModeUIManager>.Instance.SetMode ( StageEditModeUIManager.UI_MODE.MENU );
                }
                Singleton<SystemUIManager>.Instance.ResetSelectDecideState ();
            }

            else {
                GetInput ();
                ScrollUpdate ();

                // Clamps selIdx after input, e.g. to 4 if only 5 icons remain, or to 0 if none do.
                if ( selIdx >= iconList.Count ) {
                    selIdx = iconList.Count - 1;
                    if ( selIdx < 0 ) {
                        selIdx = 0;
                    }
                }

                if ( cursorTrans ) {
                    if ( iconList == null 
                                    || iconList.Count <= 0) {
                        cursorTrans.localScale = Vector3.zero;
                    }
                    else {
                        cursorTrans.localScale = Vector3.one;
                        cursorTrans.position = iconList[selIdx].GetComponent<RectTransform>().position;
                        cursorTrans.sizeDelta = iconList[selIdx].GetComponent<RectTransform>().sizeDelta;
                    }
                }
            }
        }

        protected override void ScrollUpdate (bool fast = false)
        {
            if ( scrollRect ) {
                // A selection at the top, or a single row, pins the view to the top.
                if ( rowNum <= 1 || selIdx <= 0 ) {
                    rowIdx = 0;
                    scrollPosV = 1f;
                    targetPosV = 1f;
                }
                else if ( rowIdx != selIdx ) {
                    rowIdx = selIdx;
                    // Maps selIdx to a normalized position where 1 is the top; with rowNum 5 and
                    // selIdx 2 the target is 1 - 2/4 = 0.5.
                    targetPosV = 1f - (float)(rowIdx / (float)(rowNum - 1));
                }

                // Eases toward the target each frame, with Lerp's factor clamped to 1; fast jumps
                // straight to it.
                scrollPosV = fast ? targetPosV : Mathf.Lerp ( scrollPosV, targetPosV, Time.deltaTime * sclollSpeed);
                scrollRect.verticalNormalizedPosition = scrollPosV;
            }
        }

        public override void SetDecide ()
        {
            // With no items only a sound plays and no window opens.
            if ( dataList == null
                || dataList.Count <= 0 ) {
                AudioManager.Instance.PlaySE ( UI_SE.ITEM_DECIDE );
                return;
            }
            AudioManager.Instance.PlaySE ( UI_SE.DECIDE );
            Singleton<SystemUIManager>.Instance.OpenSelectWindow ( 56, 500, 
                                                59, //Y
                                                58, //N
                                                true);
            // Makes Update wait for the window before reading its decision.
            isWaitSelectWindow = true;
        }

        public override void MoveCursorUp ()
        {   
            if ( iconList == null || iconList.Count <= 0 ) {
                return;
            }
            AudioManager.Instance.PlaySE ( UI_SE.MOVE_CURSOR );

            if ( iconList == null || iconList.Count <= 0 ) {
                return;
            }

            // Steps one item at a time with wraparound, not by rows.
            selIdx -= 1;
            if ( selIdx < 0 ) {
                selIdx = iconList.Count - 1;
            }
            
            UpdateCommentTxt ();
        }

        public override void MoveCursorDown ()
        {
            if ( iconList == null || iconList.Count <= 0 ) {
                return;
            }
            AudioManager.Instance.PlaySE ( UI_SE.MOVE_CURSOR );

            if ( iconList == null || iconList.Count <= 0 ) {
                return;
            }

            selIdx += 1;
            if ( selIdx >= iconList.Count ) {
                selIdx = 0;
            }

            UpdateCommentTxt ();
        }

        public override void MoveCursorRight ()
        {
            // Horizontal input switches the list instead of moving the cursor.
            AudioManager.Instance.PlaySE ( UI_SE.MOVE_CURSOR );

            ChangeList ( false );
        }

        public override void MoveCursorLeft ()
        {
            AudioManager.Instance.PlaySE ( UI_SE.MOVE_CURSOR );

            ChangeList ( true );
        }

        protected override void UpdateCommentTxt ()
        {
            // Falls back to an empty comment when the index is past the data or the item has none.
            if ( dataList == null || dataList.Count <= selIdx || dataList[selIdx].comment == null ) {
                SetCommentTxt ( "" );
            }
            else {
                SetCommentTxt ( dataList[selIdx].comment );
            }
        }

        void SetCommentTxt ( string str )
        {
            // CRLF is replaced before a lone CR so each break becomes one newline: "a\r\nb\rc"
            // gives "a\nb\nc".
            commentTxt?.SetText (str.Replace ( "\r\n", "\n" ).Replace ( "\r", "\n" ));
        }
    }
}
