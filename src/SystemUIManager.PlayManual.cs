/*
 * Opens either the normal play manual or the challenge manual, both PlayManualUI instances made in
 * Init. Opening picks the instance by isChallenge and configures it the same way in both cases.
 * Closing targets both instances. The idle query asks whether either manual is idle, and the hide
 * query whether both are hidden.
 */
using UnityEngine;

namespace LORNEREX
{
    // -------------------------------------
    // システム周りUI管理用
    // - プレイマニュアル
    // -------------------------------------
    public partial class SystemUIManager : Singleton<SystemUIManager>
    {
        /// <summary>
        /// Both branches run the same steps in the same order: control-info flag, start page, page
        /// count, page-end flag, then Open. The page count is max when max is positive. Otherwise
        /// it is SetPageMaxNotOpenHard while GlobalData reports hard mode not open, and the plain
        /// SetPageMax once it is open.
        /// </summary>
        public void OpenPlayManualUI(bool isChallenge, int start = 0, int max = 0, bool isPageEnd = false, bool isDispCtrlInfo = false)
        {
            if (!isChallenge)
            {
                if (playManualUI)
                {
                    playManualUI.SetDispCtrlInfo(isDispCtrlInfo);
                    playManualUI.SetPageNo(start);
                    if (max > 0)
                    {
                        playManualUI.SetPageMax(max);
                    }
                    else if (!GlobalData.Instance.IsHardModeOpen())
                    {
                        playManualUI.SetPageMaxNotOpenHard();
                    }
                    else
                    {
                        playManualUI.SetPageMax();
                    }

                    playManualUI.SetPageEnd(isPageEnd);
                    playManualUI.Open();
                }
            }
            else
            {
                if (challengeManualUI)
                {
                    challengeManualUI.SetDispCtrlInfo(isDispCtrlInfo);
                    challengeManualUI.SetPageNo(start);
                    if (max > 0)
                    {
                        challengeManualUI.SetPageMax(max);
                    }
                    else if (!GlobalData.Instance.IsHardModeOpen())
                    {
                        challengeManualUI.SetPageMaxNotOpenHard();
                    }
                    else
                    {
                        challengeManualUI.SetPageMax();
                    }

                    challengeManualUI.SetPageEnd(isPageEnd);
                    challengeManualUI.Open();
                }
            }
        }

        public void ClosePlayManualUI()
        {
            if (playManualUI)
            {
                playManualUI.Close();
            }
            if (challengeManualUI)
            {
                challengeManualUI.Close();
            }
        }

        /// <summary>
        /// True as soon as either present manual is idle. False when neither is idle or both are
        /// missing.
        /// </summary>
        public bool IsIdlePlayManualUI()
        {
            if (playManualUI != null)
            {
                if (playManualUI.IsIdle())
                {
                    return true;
                }
            }

            if (challengeManualUI != null)
            {
                if (challengeManualUI.IsIdle())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True only if every present manual is hidden. A missing manual counts as hidden, so with
        /// both missing the result is true.
        /// </summary>
        public bool IsHidePlayManualUI()
        {
            if (playManualUI != null)
            {
                if (!playManualUI.IsHide())
                {
                    return false;
                }
            }

            if (challengeManualUI != null)
            {
                if (!challengeManualUI.IsHide())
                {
                    return false;
                }
            }

            return true;
        }
    }
}
