/*
 * Runs the button-settings screen and closes it. Each frame, once idle, it checks pad 1 for cancel
 * and scans pads for a press that needs a controller-type change; otherwise it forwards updates to
 * each player controller with its own pad ID. Closing is refused while any player is editing a
 * button. Otherwise it returns either to the basic settings page or to the previous menu, and then
 * saves global data.
 */
using UnityEngine;

namespace LORNEREX{
    public class ButtonSettingUI : UIPartController
    {
        /// <summary>
        /// Array order matters: element n is driven by PAD_1 + n in Update, and OpenKeyConfig
        /// indexes it directly.
        /// </summary>
        [SerializeField] private ButtonSettingController[] player = default;

        // メニューを開いたかどうか
        private bool is_openMenu;

        private void Start()
        {
            // 初期化
            Init();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Init()
        {
            foreach( var c in player )
                c.Init();
        }

        private void Update()
        {
            AnimatorStateUpdate();
            // All input handling is skipped until IsIdle reports true.
            if( !IsIdle() )
                return;

            // A cancel press does not end the frame, so the pad scan and player updates below
            // still run after a close attempt.
            if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1) )
                CloseButtonSettingMenu();

            // 接続したコントローラー種類変更チェック
            if( InputManager.Instance.IsFreeControllerType() )
            {
                bool changed = false;
                var pad = InputManager.PadID.HANDHELD;
                // Scans pad IDs 0 through 4 and stops at the first pad that pressed any key while
                // IsControllerType2 returned -1.
                for( int i = 0; i < 5; ++i )
                {
                    pad = (InputManager.PadID)i;
                    if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.ANY, pad, true )
                        && InputManager.Instance.IsControllerType2( pad ) == -1 )
                    {
                        changed = true;
                        break;
                    }
                }
                if( changed )
                {
                    // The returned value selects the pad type to switch to and, minus one, the
                    // player page to open.
                    int now = InputManager.Instance.SetControllerType( pad, -1 );
                    // 現在のパッドと同じならSEを鳴らさない
                    if( now == -1 )
                        return;
                    // パッド入力のみの場合のSE再生
                    AudioManager.Instance.PlaySE( UI_SE.DECIDE );
                    // 対応するPadの設定を変える
                    InputManager.Instance.ChangePadType( pad, (InputManager.PadID)now );
                    // 変更したコントローラーのメニューにする
                    OpenKeyConfig( now-1 );
                    // Only a result equal to PAD_1 refreshes the global button key config.
                    if( now == (int)InputManager.PadID.PAD_1 )
                        GlobalData.Instance.UpdateButtonKeyConfig();
                    // Returning here skips the per-player updates for this frame.
                    return;
                }
            }
            

            int n = 0;
            foreach (var c in player)
            {
                // For example, the third element receives PAD_1 + 2.
                c.UpdateController( InputManager.PadID.PAD_1 + n );
                ++n;
            }
        }
        /// <summary>
        /// メニューを開いたか設定する関数
        /// </summary>
        public void SetOpenMenu(bool menu)
        {
            is_openMenu = menu;
        }

        public bool IsButtonEdit()
        {
            foreach(var c in player)
            {
                if(c.IsButtonEdit())
                    return true;
            }
            return false;
        }
        /// <summary>
        /// キーコンフィグのページを開く
        /// </summary>
        /// <param name="idx">キーコンフィグを開くプレイヤー</param>
        public void OpenKeyConfig(int idx)
        {
            // There is no bounds check, so an idx outside the array throws
            // IndexOutOfRangeException.
            player[idx].OpenKeyConfig();
        }
        /// <summary>
        /// ボタン設定画面を閉じる
        /// </summary>
        public bool CloseButtonSettingMenu()
        {
            // ボタンを設定中なら閉じない
            if (IsButtonEdit())
            {
                AudioManager.Instance.PlaySE(UI_SE.CANCEL);
                // False tells the caller the screen stayed open.
                return false;
            }

            // メニューで開いた設定画面なら閉じて設定メニューをもう一回表示する
            if (is_openMenu)
            {
                // Clearing the flag makes the next close take the normal path unless SetOpenMenu
                // sets it again.
                is_openMenu = false;
                AudioManager.Instance.PlaySE(UI_SE.RETURN);
                if (Mother.Instance.CurrentSceneName() == SceneName.GetSceneName(SceneName.SceneID.SceneStageEditMode)
                    && GlobalData.Instance.GetGameMode() == GAME_MODE.EDITOR)
                    StageEditModeUIManager.Instance.SetMode(StageEditModeUIManager.UI_MODE.BASIC_SETTING);
                else
                    SettingUIManager.Instance.SetMode(SettingUIManager.UI_MODE.BASIC_SETTING, SettingUIManager.OPEN_SCENE.DEFAULT);
                InputManager.Instance.SetIsButtonSettingMenu( true, true );
            }
            // 通常の閉じる処理
            else
            {
                // エディットで開いたら設定メニューを開く
                if (Mother.Instance.CurrentSceneName() == SceneName.GetSceneName(SceneName.SceneID.SceneStageEditMode)
                    && GlobalData.Instance.GetGameMode() == GAME_MODE.EDITOR)
                    StageEditModeUIManager.Instance.SetMode(StageEditModeUIManager.UI_MODE.MENU);
                else
                {
                    SettingUIManager.Instance.Close(
                        SettingUIManager.UI_KIND.BUTTON_SETTING_MENU);
                    // The controller info panel is closed only when the setting menu is not also
                    // open.
                    if (!SettingUIManager.Instance.IsOpen(
                        SettingUIManager.UI_KIND.SETTING_MENU))
                        SettingUIManager.Instance.Close(
                            SettingUIManager.UI_KIND.CTRL_INFO);
                }
            }
            
            // Saving runs on both successful close paths but not when closing was refused.
            GlobalData.Instance.DataSave();
            return true;
        }
    }
}
