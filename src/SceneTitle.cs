/*
 * Runs the title scene as a per-frame state machine. Start gets a TitleUI, either from the
 * serialized prefab or from the asynchronously loaded "title" asset bundle, and sets LOAD. Update
 * opens the UI and starts the title music once it is idle. In PLAY it waits for input that opens
 * the menu or picks an entry. A pick closes the UI, and the scene waits for it to hide before
 * calling Terminate with the world or stage-edit scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;

namespace LORNEREX
{
    /// <summary>
    /// タイトルシーン
    /// </summary>
    public class SceneTitle : SceneInterface
    {
        [SerializeField]
        GameObject titlePrefab;

        /// <summary>
        /// Static so the static Pause method can reach it; one of the two load paths in Start
        /// assigns it.
        /// </summary>
        static TitleUI title; // タイトルUI

        /// <summary>
        /// ステート
        /// </summary>
        private enum STATE
        {
            NONE = 0,   // 無し
            LOAD,       // ロード中
            OPEN,       // オープン
            PLAY,       // プレイ
            MOVE_WORLD, // ワールドへ遷移中
            MOVE_EDIT,  // ステージ編集てい

            NUM,        // ステートの数
        };
        /// <summary>
        /// Starts at NONE by default, so Update does nothing until a load path sets LOAD.
        /// </summary>
        STATE state;    // 現在の状態

        /// <summary>
        /// ポーズ
        /// </summary>
        /// <param name="tf">true=ポーズ中</param>
        static bool pause;
        /// <summary>
        /// Stores the flag and forwards it to the title UI only if one has been created.
        /// </summary>
        private static void Pause(bool tf)
        {
            pause = tf;
            if (title)
            {
                title.Pause(pause);
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            if (titlePrefab)
            {
                GameObject go = Instantiate(titlePrefab, transform);
                if (go)
                {
                    title = go.GetComponent<TitleUI>();
                    if (title)
                    {
                        title.Init(transform);
                    }
                }
                state = STATE.LOAD;
            }

            // Reached when no prefab is assigned or the prefab has no TitleUI; the bundle path
            // then supplies the UI.
            if(title == null)
            {
                // Errors become an empty sequence, so the Subscribe body never runs and state
                // stays NONE; AddTo ends the subscription when this game object is destroyed.
                ResourceManager.Instance.LoadAssetsAsync("title")
                .Catch((System.Exception exception) =>
                {
                    return Observable.Empty<int>();
                })
                .Subscribe(x =>
                {
                    GameObject go = Instantiate(ResourceManager.Instance.FindAsset<GameObject>("title", "UGUITitle.prefab"), new Vector3(0f, 0f, 0f), Quaternion.identity, transform);
                    if (go)
                    {
                        title = go.GetComponent<TitleUI>();
                        if (title)
                        {
                            title.Init(transform);
                            // Both Init overloads run on this path: first with the parent
                            // transform, then the parameterless one.
                            title.Init();
                        }
                    }
                    state = STATE.LOAD;
                }).AddTo(gameObject);
            }

        }

        // Update is called once per frame
        void Update()
        {
            switch (state)
            {
                case STATE.LOAD:
                    // When neither load path produced a TitleUI, LOAD skips the title and goes
                    // straight to the world scene.
                    if(title == null)
                    {
                        Terminate(SceneName.SceneID.SceneWorld);
                        return;
                    }
                    state = STATE.OPEN;
                    break;
                case STATE.OPEN:

                    // Open is called every frame while in OPEN; the state advances only once the
                    // UI reports idle, and the title BGM starts at that point.
                    title.Open();

                    if(title.IsIdle())
                    {
                        AudioManager.Instance.PlayBGM(BGM_ID.TITLE);
                        state = STATE.PLAY;
                    }
                    break;
                case STATE.PLAY:            // メイン画面

                    // Runs each frame in PLAY; the key config is refreshed only when
                    // SetPlayerController reports the 1P controller setting.
                    if (InputManager.Instance.SetPlayerController(PLAYER_CTRL.PL_1))  // コントローラー１Pを使用する設定にしているなら
                    {
                        GlobalData.Instance.UpdateButtonKeyConfig();  // RBのみのButtonKeyConfigにする
                    }

                    if (Input.GetKeyDown(KeyCode.Escape) || InputManager.Instance.IsNpadPressKey(InputManager.KeyID.PLUS, InputManager.PadID.PAD_1))
                    {
                        // ゲームを終了する
                        Application.Quit();
                        break;
                    }

                    //決定されたら
                    if (title != null)
                    {

                        // Two-step flow: while the menu is hidden, a decide input only opens it;
                        // once the menu is shown, its decided button picks the next state.
                        if (title.IsHideMenu())
                        {
                            //ゲームスタート
                            if (InputManager.Instance.DecideJoyConMode())
                            {
                                AudioManager.Instance.PlaySE(UI_SE.PUSH_LR);
                                title.SetOpenMenu(true);
                            }
                        }
                        else
                        {
                            if (title.GetDecideButton() == TitleMenuUI.BUTTON_KIND.BASIC_GAME)
                            {
                                AudioManager.Instance.PlaySE(UI_SE.PUSH_LR);
                                title.Close();
                                state = STATE.MOVE_WORLD;
                                //ゲームスタート
                                break;
                            }
                            if (title.GetDecideButton() == TitleMenuUI.BUTTON_KIND.STAGE_EDIT)
                            {
                                AudioManager.Instance.PlaySE(UI_SE.PUSH_LR);
                                title.Close();
                                state = STATE.MOVE_EDIT;
                                //ステージエディットモード
                                break;
                            }
                        }
                    }
                    else if(InputManager.Instance.DecideJoyConMode())
                    {
                        AudioManager.Instance.PlaySE(UI_SE.PUSH_LR);
                        title.Close();
                        //ゲームスタート
                        state = STATE.MOVE_WORLD;
                        break;
                    }

                    break;
                case STATE.MOVE_WORLD:
                    // Waits for the close animation to end, so Terminate runs only once the UI is
                    // hidden.
                    if (title.IsHide())
                    {
                        Terminate(SceneName.SceneID.SceneWorld);
                    }
                    break;
                case STATE.MOVE_EDIT:
                    if (title.IsHide())
                    {
                        Terminate(SceneName.SceneID.SceneStageEditMode);
                    }

                    break;
                default:
                    break;
            }
        }
        public override bool ShowControllerSupportStart(bool isForce)
        {
            // Returns true whatever isForce is; the matching end hook does nothing.
            return true;
        }

        public override void ShowControllerSupportEnd()
        {
        }

    }
}
