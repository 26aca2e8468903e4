/*
 * Picker for wind entries laid out as an icon grid five wide, driven by pad 1. Arrow input moves
 * selIdx with wraparound and skips icons whose ID is negative; ENTER commits the selected icon's
 * wind data to the edit manager and switches to EDIT mode, CANCEL switches to MENU. The cursor
 * rect and info text follow iconList[selIdx] after each move. AddSelData and SubSelData let other
 * code step right or left and commit in one call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX
{
    //********************
    // オブジェクト選択用クラス
    //********************
    public class EditWindSelectObj : UIPartController
    {
        /// <summary>
        /// Up and down step by columnNum, so list order is read row by row.
        /// </summary>
        [SerializeField] List<EditIconObj> iconList = new List<EditIconObj>();
        [SerializeField] TranslationTMP infoTxt;
        [SerializeField] RectTransform cursorTrans;

        /// <summary>
        /// Index into iconList of the highlighted icon.
        /// </summary>
        public int selIdx = 0;

        int columnNum = 5;  // 列数
        int rowNum = 4;     // 行数
        public int rowIdx = 0;

        public float scrollPosV = 1f;
        public float targetPosV = 1f;
        public float sclollSpeed = 3f;

        void Awake ()
        {
            // Every icon gets SetNew, but only the first starts marked as used.
            bool first = true;
            foreach ( var icon in iconList ) {
                icon.SetNew ();
                icon.SetUsed ( first );
                first = false;
            }

            if ( cursorTrans ) {
                cursorTrans.localScale = Vector3.one;
                cursorTrans.position = iconList[selIdx].GetComponent<RectTransform>().position;
                cursorTrans.sizeDelta = iconList[selIdx].GetComponent<RectTransform>().sizeDelta;
            }
            // Info text stays hidden until Update fills it in.
            infoTxt.enabled = false;
        }

        public void SetActive ( bool tf )
        {
            // Pulls selIdx back into range by one wrap, e.g. 21 with 20 icons becomes 1.
            if ( selIdx >= iconList.Count ) {
                selIdx -= iconList.Count;
            }

            // Activating calls SetNew on every icon; deactivating leaves them as they are.
            if ( tf ) {
                foreach ( var icon in iconList ) {
                    icon.SetNew ();
                }
            }
        }

        void Update ()
        {
            // ENTER takes precedence over CANCEL, and both over cursor movement; with an empty
            // list the cursor is only hidden.
            if ( !IsIdle () ) {
                return;
            }
            else if ( InputManager.Instance.IsNpadTriggerKey (InputManager.KeyID.ENTER,
                                                                    InputManager.PadID.PAD_1, false ) ) {
                SetDecide ();
                AudioManager.Instance.PlaySE ( UI_SE.DECIDE );
                Singleton<StageEditModeUIManager>.Instance.SetMode ( StageEditModeUIManager.UI_MODE.EDIT );
            }
            else if ( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.CANCEL, 
                                                                            InputManager.PadID.PAD_1,false)) {
                AudioManager.Instance.PlaySE ( UI_SE.RETURN );
                Singleton<StageEditModeUIManager>.Instance.SetMode ( StageEditModeUIManager.UI_MODE.MENU );
            }

            else if ( iconList == null 
                                    || iconList.Count <= 0) {
                if ( cursorTrans ) {
                    cursorTrans.localScale = Vector3.zero;
                }
            }
            else {
                GetInput ();

                if ( cursorTrans ) {
                    cursorTrans.localScale = Vector3.one;
                    cursorTrans.position = iconList[selIdx].GetComponent<RectTransform>().position;
                    cursorTrans.sizeDelta = iconList[selIdx].GetComponent<RectTransform>().sizeDelta;
                }
                if ( infoTxt ) {
                    // Info text is shown only when the icon has a non-negative text ID.
                    infoTxt.enabled = iconList[selIdx].GetInfoTxtID () >= 0;
                    infoTxt.SetTextID(iconList[selIdx].GetInfoTxtID ());
                }
            }
        }

        public void AddSelData ()
        {
            // Moves and commits at once, with no sound or mode change, then snaps the cursor and
            // text to the new icon.
            MoveCursorRight ();
            SetDecide ();

            if ( cursorTrans ) {
                cursorTrans.localScale = Vector3.one;
                cursorTrans.position = iconList[selIdx].GetComponent<RectTransform>().position;
                cursorTrans.sizeDelta = iconList[selIdx].GetComponent<RectTransform>().sizeDelta;
            }
            if ( infoTxt ) {
                infoTxt.SetTextID(iconList[selIdx].GetInfoTxtID ());
            }
        }
        public void SubSelData ()
        {
            // Same as AddSelData but steps left.
            MoveCursorLeft ();
            SetDecide ();

            if ( cursorTrans ) {
                cursorTrans.localScale = Vector3.one;
                cursorTrans.position = iconList[selIdx].GetComponent<RectTransform>().position;
                cursorTrans.sizeDelta = iconList[selIdx].GetComponent<RectTransform>().sizeDelta;
            }
            if ( infoTxt ) {
                infoTxt.SetTextID(iconList[selIdx].GetInfoTxtID ());
            }
        }

        public void SetEmptyWindData ()
        {
            // Commits the entry with ID 0 from the UI manager, regardless of the current
            // selection.
            var data = Singleton<StageEditModeUIManager>.Instance.GetEditWindData ( 0 );
            Singleton<StageEditModeManager>.Instance.SetEditWindData ( data );
        }
        
        public void SetDecide ()
        {
            // Icons with a negative ID are not selectable; the call then changes nothing.
            if ( iconList[selIdx].GetID () < 0 ) {
                return;
            }

            // Clears the used mark on all icons so only the chosen one keeps it.
            foreach ( var windObj in iconList ) {
                windObj.SetUsed ( false );
            }
            iconList[selIdx].SetUsed ( true );

            var data = Singleton<StageEditModeUIManager>.Instance.GetEditWindData (iconList[selIdx].GetID ());
            Singleton<StageEditModeManager>.Instance.SetEditWindData ( data );
        }

        void GetInput ()
        {
            // Vertical and horizontal keys are checked separately, so one frame can move both
            // ways; UP wins over DOWN and RIGHT over LEFT.
            if ( InputManager.Instance.IsNpadRepeatKey (InputManager.KeyID.UP,
                                                                InputManager.PadID.PAD_1) ) {
                AudioManager.Instance.PlaySE ( UI_SE.MOVE_CURSOR );
                MoveCursorUp ();
            }
            else if ( InputManager.Instance.IsNpadRepeatKey (InputManager.KeyID.DOWN,
                                                                InputManager.PadID.PAD_1) ) {
                AudioManager.Instance.PlaySE ( UI_SE.MOVE_CURSOR );
                MoveCursorDown ();
            }
            if ( InputManager.Instance.IsNpadRepeatKey (InputManager.KeyID.RIGHT,
                                                                InputManager.PadID.PAD_1) ) {
                AudioManager.Instance.PlaySE ( UI_SE.MOVE_CURSOR );
                MoveCursorRight ();
            }
            else if ( InputManager.Instance.IsNpadRepeatKey (InputManager.KeyID.LEFT,
                                                    InputManager.PadID.PAD_1) ) {
                AudioManager.Instance.PlaySE ( UI_SE.MOVE_CURSOR );
                MoveCursorLeft ();
            }
        }

        void MoveCursorUp ()
        {   
            if ( iconList == null || iconList.Count <= 0 ) {
                return;
            }

            // Moves one row up; going past the top adds Count, so with 18 icons index 2 goes to -3
            // and then 15.
            selIdx -= columnNum;
            if ( selIdx < 0 ) {
                selIdx += iconList.Count;
            }

            // Keeps stepping in the same direction while the landing icon has a negative ID.
            if ( iconList[selIdx].GetID () < 0) {
                MoveCursorUp ();
            }
        }

        void MoveCursorDown ()
        {
            if ( iconList == null || iconList.Count <= 0 ) {
                return;
            }

            // Moves one row down; with 20 icons index 17 goes to 22 and then 2.
            selIdx += columnNum;
            if ( selIdx >= iconList.Count ) {
                selIdx -= iconList.Count;
            }
            
            if ( iconList[selIdx].GetID () < 0 ) {
                MoveCursorDown ();
            }
        }

        void MoveCursorRight ()
        {
            if ( iconList == null || iconList.Count <= 0 ) {
                return;
            }

            selIdx++;
            // Wraps from the last icon to the first; negative-ID icons are stepped over the same
            // way.
            if ( selIdx >= iconList.Count ) {
                selIdx = 0;
            }
            
            if ( iconList[selIdx].GetID () < 0 ) {
                MoveCursorRight ();
            }
        }

        void MoveCursorLeft ()
        {
            if ( iconList == null || iconList.Count <= 0 ) {
                return;
            }

            selIdx--;
            // Wraps from the first icon to the last.
            if ( selIdx < 0 ) {
                selIdx = iconList.Count - 1;
            }

            if ( iconList[selIdx].GetID () < 0 ) {
                MoveCursorLeft ();
            }
        }
    }
}
