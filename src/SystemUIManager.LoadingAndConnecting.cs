/*
 * Toggles the loading and connecting indicators. These are assigned in the inspector rather than
 * loaded in Init, and each call is skipped when its indicator is unassigned.
 */
using UnityEngine;

namespace LORNEREX
{
    // -------------------------------------
    // システム周りUI管理用
    // - ロード&接続中UI
    // -------------------------------------
    public partial class SystemUIManager : Singleton<SystemUIManager>
    {
        public void SetLoadingDisp(bool tf)
        {
            if (loadingUI)
            {
                loadingUI.SetLoadingDisp(tf);
            }
        }

        public void SetConnectingDisp(bool tf)
        {
            if (connectingUI)
            {
                connectingUI.SetConnectingDisp(tf);
            }
        }

        public bool IsConnectingDisp()
        {
            // An unassigned indicator reads as not connecting.
            return (connectingUI && connectingUI.IsConnectingDisp());
        }
    }
}
