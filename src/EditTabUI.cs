/*
 * Drives a row of edit tabs from pad 1: L1 and R1 cycle the active tab with wraparound, ENTER asks
 * the active tab to decide, and CANCEL switches the edit-mode UI manager to returnUIMode.
 * activeTab is the state every method shares, and TabUpdete must run after each change so that
 * only the tab at activeTab is shown as active. AddSelData and SubSelData let callers step the
 * selection across tab boundaries, moving activeTab to whichever tab accepts the step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace LORNEREX
{
    public class EditTabUI : UIPartController
    {
        /// <summary>
        /// Mode set when the active tab's SetDecide returns true; returnUIMode below is set on
        /// CANCEL.
        /// </summary>
        [SerializeField] StageEditModeUIManager.UI_MODE enterUIMode = StageEditModeUIManager.UI_MODE.EDIT;
        [SerializeField] StageEditModeUIManager.UI_MODE returnUIMode = StageEditModeUIManager.UI_MODE.MENU;

        [SerializeField] List<EditTabObj> tabList = new List<EditTabObj> ();

        int activeTab = 0;

        void Start ()
        {
            TabUpdete ();
        }

        public override void Init ()
        {
            base.Init ();
            TabUpdete ();
        }

        void Update ()
        {
            // CANCEL is checked before ENTER, and tab switching runs only when neither was
            // triggered this frame.
            if ( !IsIdle () ) return;

            if ( InputManager.Instance.IsNpadTriggerKey (InputManager.KeyID.CANCEL,
                                                                    InputManager.PadID.PAD_1, false ) ) {
                AudioManager.Instance.PlaySE ( UI_SE.RETURN );
                Singleton<StageEditModeUIManager>.Instance.SetMode (returnUIMode);
            }
            else if ( InputManager.Instance.IsNpadTriggerKey (InputManager.KeyID.ENTER,
                                                                        InputManager.PadID.PAD_1, false ) ) {
                AudioManager.Instance.PlaySE ( UI_SE.ITEM_DECIDE );
                // The mode changes only if the tab accepts the decision; the decide sound plays
                // either way.
                if ( tabList[activeTab].SetDecide ()) {
                    Singleton<StageEditModeUIManager>.Instance.SetMode (enterUIMode);
                }
            }
            else {
                ChangeTab ();
            }
        }

        void ChangeTab ( )
        {
            if ( InputManager.Instance.IsNpadRepeatKey (InputManager.KeyID.R1,
                                                                            InputManager.PadID.PAD_1)) {
                AudioManager.Instance.PlaySE ( UI_SE.TAB_CHANGE );
                activeTab++;
                // Wraps forward, so with 3 tabs index 2 goes to 0.
                if ( activeTab >= tabList.Count ) {
                    activeTab = 0;
                }
                TabUpdete ();
            }
            else if ( InputManager.Instance.IsNpadRepeatKey (InputManager.KeyID.L1,
                                                                            InputManager.PadID.PAD_1)) {
                AudioManager.Instance.PlaySE ( UI_SE.TAB_CHANGE );
                activeTab--;
                // Wraps backward, so index 0 goes to Count - 1.
                if ( activeTab < 0 ) {
                    activeTab = tabList.Count - 1;
                }
                TabUpdete ();
            }
        }

        void TabUpdete ()
        {
            for ( int i = 0; i < tabList.Count; i++) {
                // Null slots in the list are skipped.
                if ( tabList[i] != null ) {
                    tabList[i].SetActive ( i == activeTab);
                }
            }
        }

        public void AddSelData () {
            // Searches from the current tab to the end, passing false only for the tab it starts
            // on; the first tab whose SetNext returns true becomes active.
            for ( int i = activeTab; i < tabList.Count; i++) {
                if ( tabList[i].SetNext ( i != activeTab ) ) {
                    activeTab = i;
                    TabUpdete ();
                    return;
                }
            }
            
            // Wraps to the start and retries up to and including the starting tab, now with true;
            // with 3 tabs and activeTab 1 the calls go 1(false), 2, 0, 1. If no tab accepts,
            // activeTab is unchanged.
            for ( int i = 0; i <= activeTab; i++) {
                if ( tabList[i].SetNext ( true ) ) {
                    activeTab = i;
                    TabUpdete ();
                    return;
                }
            }
        }
        public void SubSelData () {
            // Mirror of AddSelData using SetPrev: with 3 tabs and activeTab 1 the order is
            // 1(false), 0, then 2 and 1 from the end.
            for ( int i = activeTab; i >= 0; i--) {
                if ( tabList[i].SetPrev ( i != activeTab ) ) {
                    activeTab = i;
                    TabUpdete ();
                    return;
                }
            }

            for ( int i = tabList.Count - 1; i >= activeTab; i--) {
                if ( tabList[i].SetPrev ( true ) ) {
                    activeTab = i;
                    TabUpdete ();
                    return;
                }
            }
        }
    }
}
