/*
 * Opens, closes and queries the ranking view created in Init. Each call is skipped when the view
 * is absent, and the queries then report idle and hidden.
 */
using UnityEngine;

namespace LORNEREX
{
    // -------------------------------------
    // システム周りUI管理用
    // - ランキング表示の周り
    // -------------------------------------
    public partial class SystemUIManager : Singleton<SystemUIManager>
    {
        /// <summary>
        /// Every open resets the view to page 0 with the default page count and the control info
        /// shown. It sets the title from areaID, the multi flag and the area name sprite, and
        /// requests the ranking data for that areaID and multi flag before Open.
        /// </summary>
        public void OpenRankingViewUI(int areaID, bool multi)
        {
            if (rankingViewUI)
            {
                rankingViewUI.SetTitleImage(areaID, multi, GlobalData.Instance.GetAreaNameSprite(areaID));
                rankingViewUI.SetDispCtrlInfo(true);
                rankingViewUI.SetPageNo(0);
                rankingViewUI.SetPageMax();
                rankingViewUI.SetPageEnd(false);
                rankingViewUI.GetRankingData(areaID, multi);
                rankingViewUI.Open();
            }
        }

        public void CloseRankingViewUI()
        {
            if (rankingViewUI)
            {
                rankingViewUI.Close();
            }
        }

        public bool IsIdleRankingViewUI()
        {
            if (rankingViewUI == null)
            {
                return true;
            }

            return rankingViewUI.IsIdle();
        }

        public bool IsHideRankingViewUI()
        {
            if (rankingViewUI == null)
            {
                return true;
            }

            return rankingViewUI.IsHide();
        }
    }
}
