/*
 * Runs the settings screens as one singleton. Each panel is a serialized reference addressed by
 * UI_KIND, and SetMode turns a UI_MODE into a fixed set of Open and Close calls on those panels.
 * openScene records where the settings were opened from, so that hiding everything can give
 * control back to the world map or the stage pause screen. Open calls each panel's Init before its
 * Open, so every reopen starts from a reset state; SettingMenuUI depends on this to clear its
 * decision lock. After SetMode, callers can poll IsSetModeWait until the panels of the current
 * mode report idle, or report hidden for HIDE.
 */
using UnityEngine;

namespace LORNEREX
{
    /// <summary>
    /// ExecuteInEditMode makes Unity run this component's callbacks in the editor as well as in
    /// play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class SettingUIManager : Singleton<SettingUIManager>
    {
        //==============================
        // public
        //==============================

        public enum OPEN_SCENE
        {
            /// <summary>
            /// SetMode treats DEFAULT as "keep the stored scene" and never stores it itself. Any
            /// other value replaces openScene.
            /// </summary>
            DEFAULT = 0,    //指定なし
            MAP,            //ワールドマップ
            PAUSE,          //ステージ内一時停止中
            EDITOR_PAUSE,   //エディタ内一時停止中
            NONE,           //指定なし（シーン情報引き継ぎ）
            NUM,
        };

        /// <summary>
        /// Panel identifiers. NONE and NUM only mark the ends of the range, so loops from NONE + 1
        /// to below NUM cover all nine panels.
        /// </summary>
        public enum UI_KIND
        {
            NONE = 0,
            SETTING_MENU,                       //設定項目
            CTRL_INFO,
            BASIC_SETTING_MENU,                 //基本設定
            CTRL_TYPE_SETTING_MENU,
            ALBUM,                              //アルバム
            RANKING,                            //ランキング
            CREDIT,                             //クレジット
            BUTTON_SETTING_MENU,
            VIDEO_SETTING_MENU,                 //表示設定
            NUM,
        };

        /// <summary>
        /// Each mode except HIDE and ALL opens and closes only the panels listed for it in SetMode.
        /// Panels that are not listed keep their current state.
        /// </summary>
        public enum UI_MODE
        {
            HIDE,                               //非表示
            SETTING,                            //設定
            BASIC_SETTING,                      //基本設定開く
            CTRL_TYPE_SETTING,                  //操作設定開く
            ALBUM,                              //アルバムを開く
            RANKING,                            //ランキングを開く
            CREDIT,                             //クレジットを開く
            BUTTON_SETTING_MENU,                //操作設定メニュー
            VIDEO_SETTING_MENU,                 //表示設定メニュー
            ALL,                                //全開く
            NUM,
        };

        //==============================
        // private,protected
        //==============================

        //シーン情報
        private OPEN_SCENE openScene;

        //UIモード
        private UI_MODE UIMode;

        /// <summary>
        /// Must be assigned for GetDecideButtonSetting, which reads it without a check. Every other
        /// access here tests the reference first.
        /// </summary>
        [SerializeField]
        private SettingMenuUI settingMenuUI;                //設定項目

        /// <summary>
        /// Typed only as UIPartController. The SETTING, BASIC_SETTING and CTRL_TYPE_SETTING modes
        /// wait on it along with their main panel.
        /// </summary>
        [SerializeField]
        private UIPartController ctrlInfoUI;                //操作情報

        [SerializeField]
        private BasicSettingMenuUI basicSettingMenuUI;                  //基本設定

        [SerializeField]
        private CtrlTypeSettingUI ctrlTypeSettingMenuUI;                //操作設定

        [SerializeField]
        private AlbumUI albumUI;                            //Albumウィンドウ

        [SerializeField]
        private RankingMenuUI rankingMenuUI;                //Rankingウィンドウ

        [SerializeField]
        private CreditUI creditUI;                          //クレジットウィンドウ

        [SerializeField]
        private ButtonSettingUI buttonSettingMenuUI;                    //操作設定メニュー

        [SerializeField]
        private VideoSettingUI videoSettingMenuUI;          //表示設定メニュー

        //==============================
        // function
        //==============================

        public UI_MODE GetUIMode()
        {
            return UIMode;
        }

        // 初期化
        public void Init(Transform parent)
        {
            // The second argument, true, keeps the world position while reparenting.
            GetComponent<RectTransform>().SetParent(parent, true);
            // Zero offsets put the rect's edges exactly on its anchors, so it fills the area the
            // anchors mark in the new parent.
            GetComponent<RectTransform>().offsetMin = Vector2.zero;
            GetComponent<RectTransform>().offsetMax = Vector2.zero;
            GetComponent<RectTransform>().localScale = Vector3.one;
            // Starts hidden, with the source scene set to MAP so that a later HIDE gives control
            // back to the world map.
            SetMode(UI_MODE.HIDE, OPEN_SCENE.MAP);
        }

        // セットモードウェイト中か？
        public bool IsSetModeWait()
        {
            // Returns true while the panels for the current mode are still changing state. Modes
            // without a case here, such as BUTTON_SETTING_MENU and VIDEO_SETTING_MENU, never
            // report waiting.
            switch (UIMode)
            {
                case UI_MODE.HIDE:
                    // HIDE waits until all nine panels are hidden. An unassigned panel counts as
                    // not hidden in IsHide, so every panel must be assigned for this loop to
                    // finish.
                    for (UI_KIND i = UI_KIND.NONE + 1; i < UI_KIND.NUM; i++)
                    {
                        if (!IsHide(i))
                        {
                            return true;
                        }
                    }
                    break;

                case UI_MODE.SETTING:
                    // Both the control info panel and the menu itself must be idle before the mode
                    // counts as settled.
                    if (!IsIdle(UI_KIND.CTRL_INFO) ||
                        !IsIdle(UI_KIND.SETTING_MENU))
                    {
                        return true;
                    }
                    break;

                case UI_MODE.BASIC_SETTING:
                    if (!IsIdle(UI_KIND.CTRL_INFO) ||
                        !IsIdle(UI_KIND.BASIC_SETTING_MENU))
                    {
                        return true;
                    }
                    break;
                case UI_MODE.ALBUM:
                    if (!IsIdle(UI_KIND.ALBUM))
                    {
                        return true;
                    }
                    break;
                case UI_MODE.RANKING:
                    if (!IsIdle(UI_KIND.RANKING))
                    {
                        return true;
                    }
                    break;
                case UI_MODE.CREDIT:
                    if (!IsIdle(UI_KIND.CREDIT))
                    {
                        return true;
                    }
                    break;
                case UI_MODE.CTRL_TYPE_SETTING:
                    if (!IsIdle(UI_KIND.CTRL_INFO) ||
                        !IsIdle(UI_KIND.CTRL_TYPE_SETTING_MENU))
                    {
                        return true;
                    }
                    break;

                // ALL opened every panel, so it waits until each one is idle.
                case UI_MODE.ALL:
                    for (UI_KIND i = UI_KIND.NONE + 1; i < UI_KIND.NUM; i++)
                    {
                        if (!IsIdle(i))
                        {
                            return true;
                        }
                    }
                    break;
            }

            return false;
        }

        // モード設定
        public void SetMode(UI_MODE mode, OPEN_SCENE open = OPEN_SCENE.DEFAULT)
        {
            //シーン更新
            if (open != OPEN_SCENE.DEFAULT)
            {
                // DEFAULT leaves openScene alone. Screens that pass DEFAULT, like SettingMenuUI,
                // therefore keep the scene stored when the settings were first opened.
                openScene = open;
            }

            switch (mode)
            {
                //全非表示
                case UI_MODE.HIDE:
                    // Everything is closed before the previous scene's UI is reopened, so the two
                    // never show together.
                    CloseAllUI();
                    OpenPrevUI(openScene, mode);
                    break;

                //設定
                case UI_MODE.SETTING:
                    //ポーズシーンからなら普通に隠す
                    if (openScene == OPEN_SCENE.PAUSE)
                    {
                        // The nested HIDE call closes all panels and reopens the pause screen. The
                        // cursor is then put on its settings entry, which is where the player came
                        // from.
                        SetMode(UI_MODE.HIDE, open);
                        StageUIManager.Instance.Open(StageUIManager.UI_KIND.PAUSE);
                        StageUIManager.Instance.SetSelectPauseCursor(PauseUI.BUTTON_KIND.BASIC_SETTING);

                    }
                    //エディタポーズシーンからなら
                    else if (openScene == OPEN_SCENE.EDITOR_PAUSE)
                    {
                        // Same as the pause case but for the editor pause screen. OpenPrevUI has
                        // no EDITOR_PAUSE case, so that screen is reopened here.
                        SetMode(UI_MODE.HIDE, open);
                        StageUIManager.Instance.Open(StageUIManager.UI_KIND.EDITOR_PAUSE);
                        StageUIManager.Instance.SetSelectPauseCursor(PauseUI.BUTTON_KIND.BASIC_SETTING);
                    }
                    else
                    {
                        Open( UI_KIND.CTRL_INFO);
                        // Opening SETTING_MENU also closes the basic settings panel and calls
                        // SettingMenuUI.Init, which resets that menu's decision lock.
                        Open(UI_KIND.SETTING_MENU);
                        Close(UI_KIND.BASIC_SETTING_MENU);
                        Close( UI_KIND.ALBUM);
                        Close( UI_KIND.RANKING);
                        Close( UI_KIND.CREDIT);
                    }
                    break;
                //基本設定
                case UI_MODE.BASIC_SETTING:
                    // The settings menu and control info are not touched here, so whatever showed
                    // them before keeps them visible.
                    Close(UI_KIND.CTRL_TYPE_SETTING_MENU);
                    Open(UI_KIND.BASIC_SETTING_MENU);
                    Close(UI_KIND.ALBUM);
                    Close(UI_KIND.RANKING);
                    Close(UI_KIND.CREDIT);
                    Close(UI_KIND.BUTTON_SETTING_MENU);
                    Close(UI_KIND.VIDEO_SETTING_MENU);
                    break;
                //アルバム
                case UI_MODE.ALBUM:
                    Open( UI_KIND.CTRL_INFO);
                    Close(UI_KIND.CTRL_TYPE_SETTING_MENU);
                    Close(UI_KIND.BASIC_SETTING_MENU);
                    Open( UI_KIND.ALBUM);
                    Close( UI_KIND.RANKING);
                    Close( UI_KIND.CREDIT);
                    break;
                //ランキング
                case UI_MODE.RANKING:
                    Open(UI_KIND.CTRL_INFO);
                    Close(UI_KIND.CTRL_TYPE_SETTING_MENU);
                    Close(UI_KIND.BASIC_SETTING_MENU);
                    Close( UI_KIND.ALBUM);
                    Open(UI_KIND.RANKING);
                    Close( UI_KIND.CREDIT);
                    break;
                //クレジット
                case UI_MODE.CREDIT:
                    Open( UI_KIND.CTRL_INFO);
                    Close(UI_KIND.CTRL_TYPE_SETTING_MENU);
                    Close(UI_KIND.BASIC_SETTING_MENU);
                    Close( UI_KIND.ALBUM);
                    Close( UI_KIND.RANKING);
                    Open( UI_KIND.CREDIT);
                    break;
                //操作設定
                case UI_MODE.CTRL_TYPE_SETTING:
                    // The basic settings panel and settings menu keep their current state while
                    // the control type screen opens.
                    Open(UI_KIND.CTRL_TYPE_SETTING_MENU);
                    Close(UI_KIND.ALBUM);
                    Close(UI_KIND.RANKING);
                    Close(UI_KIND.CREDIT);
                    break;
                //全開く
                case UI_MODE.ALL:
                    // Opens every panel in UI_KIND order.
                    OpenAllUI();
                    break;
                //操作設定メニュー
                case UI_MODE.BUTTON_SETTING_MENU:
                    Open(UI_KIND.CTRL_INFO);
                    // Opening this kind goes through OpenButtonSettingMenu(true). That call does
                    // nothing if the menu is already showing.
                    Open(UI_KIND.BUTTON_SETTING_MENU);
                    Close(UI_KIND.CTRL_TYPE_SETTING_MENU);
                    Close(UI_KIND.ALBUM);
                    Close(UI_KIND.RANKING);
                    Close(UI_KIND.CREDIT);
                    break;
                //表示設定メニュー
                case UI_MODE.VIDEO_SETTING_MENU:
                    Open(UI_KIND.VIDEO_SETTING_MENU);
                    Close(UI_KIND.CTRL_TYPE_SETTING_MENU);
                    Close(UI_KIND.ALBUM);
                    Close(UI_KIND.RANKING);
                    Close(UI_KIND.CREDIT);
                    break;
            }

            

            // Stored last, so after the nested HIDE call inside SETTING the stored mode is still
            // SETTING, not HIDE.
            UIMode = mode;
        }

        //前のシーンを開く（非表示のみに使う）
        private void OpenPrevUI(OPEN_SCENE open, UI_MODE mode)
        {
            // Only MAP and PAUSE reopen anything. For any other scene, HIDE simply leaves every
            // settings panel closed.
            switch (open)
            {
                //マップ
                case OPEN_SCENE.MAP:
                    // IsExist is checked first, so reaching Instance does not depend on that
                    // manager being in the current scene.
                    if (WorldUIManager.IsExist())
                    {
                        WorldUIManager.Instance.SetMode(WorldUIManager.UI_MODE.MAP);
                    }
                    break;

                //ステージ内ポーズ画面
                case OPEN_SCENE.PAUSE:
                    if (StageUIManager.IsExist())
                    {
                        StageUIManager.Instance.Open(StageUIManager.UI_KIND.PAUSE);
                    }
                    break;

            }
        }

        // UIの準備ができたかどうか
        public bool IsIdle(UI_KIND kind)
        {
            // Each case returns false when the panel reference is unassigned or destroyed, because
            // of Unity's bool conversion. Kinds outside the nine panels, such as NONE and NUM,
            // count as idle.
            switch (kind)
            {
                case UI_KIND.SETTING_MENU: return settingMenuUI && settingMenuUI.IsIdle();
                case UI_KIND.CTRL_INFO: return ctrlInfoUI && ctrlInfoUI.IsIdle();
                case UI_KIND.BASIC_SETTING_MENU: return basicSettingMenuUI && basicSettingMenuUI.IsIdle();
                case UI_KIND.ALBUM: return albumUI && albumUI.IsIdle();
                case UI_KIND.RANKING: return rankingMenuUI && rankingMenuUI.IsIdle();
                case UI_KIND.CREDIT: return creditUI && creditUI.IsIdle();
                case UI_KIND.CTRL_TYPE_SETTING_MENU: return ctrlTypeSettingMenuUI && ctrlTypeSettingMenuUI.IsIdle();
                case UI_KIND.BUTTON_SETTING_MENU: return buttonSettingMenuUI && buttonSettingMenuUI.IsIdle();
                case UI_KIND.VIDEO_SETTING_MENU: return videoSettingMenuUI && videoSettingMenuUI.IsIdle();
            }

            return true;
        }

        // UIが非表示かどうか
        public bool IsHide(UI_KIND kind)
        {
            // An unassigned panel counts as not hidden, while NONE and NUM count as hidden.
            switch (kind)
            {
                case UI_KIND.SETTING_MENU: return settingMenuUI && settingMenuUI.IsHide();
                case UI_KIND.CTRL_INFO: return ctrlInfoUI && ctrlInfoUI.IsHide();
                case UI_KIND.BASIC_SETTING_MENU: return basicSettingMenuUI && basicSettingMenuUI.IsHide();
                case UI_KIND.ALBUM: return albumUI && albumUI.IsHide();
                case UI_KIND.RANKING: return rankingMenuUI && rankingMenuUI.IsHide();
                case UI_KIND.CREDIT: return creditUI && creditUI.IsHide();
                case UI_KIND.CTRL_TYPE_SETTING_MENU: return ctrlTypeSettingMenuUI && ctrlTypeSettingMenuUI.IsHide();
                case UI_KIND.BUTTON_SETTING_MENU: return buttonSettingMenuUI && buttonSettingMenuUI.IsHide();
                case UI_KIND.VIDEO_SETTING_MENU: return videoSettingMenuUI && videoSettingMenuUI.IsHide();
            }

            return true;
        }

        // UIが開いているかどうか
        public bool IsOpen(UI_KIND kind)
        {
            // As in IsIdle and IsHide, a kind that is not a panel returns true and a missing panel
            // returns false.
            switch (kind)
            {
                case UI_KIND.SETTING_MENU: return settingMenuUI && settingMenuUI.IsOpen();
                case UI_KIND.CTRL_INFO: return ctrlInfoUI && ctrlInfoUI.IsOpen();
                case UI_KIND.BASIC_SETTING_MENU: return basicSettingMenuUI && basicSettingMenuUI.IsOpen();
                case UI_KIND.ALBUM: return albumUI && albumUI.IsOpen();
                case UI_KIND.RANKING: return rankingMenuUI && rankingMenuUI.IsOpen();
                case UI_KIND.CREDIT: return creditUI && creditUI.IsOpen();
                case UI_KIND.CTRL_TYPE_SETTING_MENU: return ctrlTypeSettingMenuUI && ctrlTypeSettingMenuUI.IsOpen();
                case UI_KIND.BUTTON_SETTING_MENU: return buttonSettingMenuUI && buttonSettingMenuUI.IsOpen();
                case UI_KIND.VIDEO_SETTING_MENU: return videoSettingMenuUI && videoSettingMenuUI.IsOpen();
            }

            return true;
        }

        // UI開く
        public void Open(UI_KIND kind)
        {
            // Each panel gets Init and then Open, so reopening a panel resets it instead of
            // resuming it. Unassigned panels are skipped without error.
            switch (kind)
            {
                case UI_KIND.SETTING_MENU:
                    if (settingMenuUI)
                    {
                        //基本設定が開いていたら閉じる
                        if (basicSettingMenuUI)
                        {
                            // The basic settings panel is closed so it does not stay on top when
                            // the settings menu comes back.
                            basicSettingMenuUI.Close();
                        }

                        settingMenuUI.Init();
                        settingMenuUI.Open();
                    }
                    break;

                case UI_KIND.CTRL_INFO:
                    if (ctrlInfoUI)
                    {
                        ctrlInfoUI.Init();
                        ctrlInfoUI.Open();
                    }
                    break;

                case UI_KIND.BASIC_SETTING_MENU:
                    if (basicSettingMenuUI)
                    {
                        basicSettingMenuUI.Init();
                        basicSettingMenuUI.Open();
                    }
                    break;
                case UI_KIND.ALBUM:
                    if (albumUI)
                    {
                        albumUI.Init();
                        albumUI.Open();
                    }
                    break;
                case UI_KIND.RANKING:
                    if (rankingMenuUI)
                    {
                        //ランキングシステム初期化
                        rankingMenuUI.Init();
                        rankingMenuUI.Open();
                    }
                    break;
                case UI_KIND.CREDIT:
                    if (creditUI)
                    {
                        creditUI.Init();
                        creditUI.Open();
                    }
                    break;
                case UI_KIND.CTRL_TYPE_SETTING_MENU:
                    if (ctrlTypeSettingMenuUI)
                    {
                        ctrlTypeSettingMenuUI.Init();
                        ctrlTypeSettingMenuUI.Open();
                    }
                    break;
                case UI_KIND.BUTTON_SETTING_MENU:
                    // This goes through the helper so control info opens too and the menu-mode
                    // flag is set.
                    OpenButtonSettingMenu(true);
                    break;
                case UI_KIND.VIDEO_SETTING_MENU:
                    if (videoSettingMenuUI)
                    {
                        videoSettingMenuUI.Init();
                        videoSettingMenuUI.Open();
                    }
                    break;
            }

        }

        public void OpenAllUI()
        {
            // Opens all nine panels in enum order, each with its own Init.
            for (UI_KIND i = UI_KIND.NONE + 1; i < UI_KIND.NUM; i++)
            {
                Open(i);
            }
        }

        // UI閉じる
        public void Close(UI_KIND kind)
        {
            // Only Close is called, not Init, so a closed panel keeps its state until the next
            // Open.
            switch (kind)
            {
                case UI_KIND.SETTING_MENU:
                    if (settingMenuUI)
                    {
                        settingMenuUI.Close();
                    }
                    break;

                case UI_KIND.CTRL_INFO:
                    if (ctrlInfoUI)
                    {
                        ctrlInfoUI.Close();
                    }
                    break;
                case UI_KIND.BASIC_SETTING_MENU:
                    if (basicSettingMenuUI)
                    {
                        basicSettingMenuUI.Close();
                    }
                    break;
                case UI_KIND.ALBUM:
                    if (albumUI)
                    {
                        albumUI.Close();
                    }
                    break;
                case UI_KIND.RANKING:
                    if (rankingMenuUI)
                    {
                        rankingMenuUI.Close();
                    }
                    break;
                case UI_KIND.CREDIT:
                    if (creditUI)
                    {
                        creditUI.Close();
                    }
                    break;
                case UI_KIND.CTRL_TYPE_SETTING_MENU:
                    if (ctrlTypeSettingMenuUI)
                    {
                        ctrlTypeSettingMenuUI.Close();
                    }
                    break;
                case UI_KIND.BUTTON_SETTING_MENU:
                    if (buttonSettingMenuUI)
                    {
                        buttonSettingMenuUI.Close();
                    }
                    break;
                case UI_KIND.VIDEO_SETTING_MENU:
                    if (videoSettingMenuUI)
                    {
                        videoSettingMenuUI.Close();
                    }
                    break;
            }
        }

        public void CloseAllUI()
        {
            // Closes all nine panels. Unassigned ones are skipped.
            for (UI_KIND i = UI_KIND.NONE + 1; i < UI_KIND.NUM; i++)
            {
                Close(i);
            }
        }
        // 設定項目で決定したボタン
        public SettingMenuUI.BUTTON_KIND GetDecideButtonSetting()
        {
            // Gives the current decision lock from SettingMenuUI to callers outside the settings
            // screens.
            return settingMenuUI.GetDecideButton();
        }

        // 操作設定メニューを開く
        public bool OpenButtonSettingMenu(bool menu)
        {
            // Opens only when the menu is currently hidden and assigned. The return value tells
            // the caller whether it opened.
            if (IsHide( UI_KIND.BUTTON_SETTING_MENU) && buttonSettingMenuUI)
            {
                // Control info is opened with the button settings menu, in the same way as the
                // other full-screen modes.
                Open(UI_KIND.CTRL_INFO);
                buttonSettingMenuUI.Init();
                buttonSettingMenuUI.Open();
                // The flag is passed on after Init, so Init does not overwrite it.
                buttonSettingMenuUI.SetOpenMenu(menu);
                return true;
            }

            return false;
        }
    }
}
