/*
 * Opens, closes and queries the Elmemex manual pages, a PlayManualUI instance created in Init.
 * Each call does nothing when that instance is absent.
 */
using UnityEngine;

namespace LORNEREX
{
    // -------------------------------------
    // システム周りUI管理用
    // - ゴッチマニュアル
    // -------------------------------------
    public partial class SystemUIManager : Singleton<SystemUIManager>
    {
        /// <summary>
        /// Page setup comes before Open: the start page, then the page count, then the page-end
        /// flag. The count is max when max is positive, or the component's own default when max is
        /// zero or negative. Unlike OpenPlayManualUI, there is no hard-mode page limit here.
        /// </summary>
        public void OpenElmemexManualUI(int start = 0, int max = 0, bool isPageEnd = false)
        {
            if (elmemexManualUI)
            {
                elmemexManualUI.SetPageNo(start);
                if (max > 0)
                {
                    elmemexManualUI.SetPageMax(max);
                }
                else
                {
                    elmemexManualUI.SetPageMax();
                }
                elmemexManualUI.SetPageEnd(isPageEnd);
                elmemexManualUI.Open();
            }
        }

        public void CloseElmemexManualUI()
        {
            if (elmemexManualUI)
            {
                elmemexManualUI.Close();
            }
        }

        public bool IsHideElmemexManualUI()
        {
            if (elmemexManualUI == null)
            {
                return true;
            }

            return elmemexManualUI.IsHide();
        }
    }
}
