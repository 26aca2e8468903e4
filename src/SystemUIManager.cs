/*
 * Creates and holds the shared system UI pieces: the settings UI, the movie player, the select,
 * error and achievement windows, the ranking view and three manuals. Init looks up each prefab
 * under one bundle key, instantiates it, takes its component and calls that component's Init with
 * this object's transform. The loading and connecting indicators come from the inspector instead.
 * The per-feature partial files read these fields and guard their calls, because a failed lookup
 * leaves a field null, and until Init runs every field except the inspector ones is null.
 */
using UnityEngine;

namespace LORNEREX
{
    // -------------------------------------
    // システム周りUI管理用
    // -------------------------------------
    public partial class SystemUIManager : Singleton<SystemUIManager>
    {
        SettingUIManager settingUI;
        UGUIMovie uguiMovie;
        PlayManualUI playManualUI;
        PlayManualUI elmemexManualUI;
        PlayManualUI challengeManualUI;
        RankingViewUI rankingViewUI;

        /// <summary>
        /// Set in the inspector, not loaded in Init; Init only initialises it when it is assigned.
        /// </summary>
        [SerializeField]
        LoadingUI loadingUI = null;

        [SerializeField]
        ConnectingUI connectingUI = null;

        SelectWindowUI selectWindowUI;
        ErrorWindowUI errorWindowUI;
        AchievementWindowUI achievementWindowUI;
        /// <summary>
        /// Found among this object's children at the end of Init and returned by UICamera(). It is
        /// null before Init, or when no such component is found.
        /// </summary>
        global::UICamera _uiCamera;

        /// <summary>
        /// Puts the settings UI into HIDE and closes the select window, the achievement window and
        /// all three manuals. The error window, the ranking view and the loading and connecting
        /// indicators are left as they are.
        /// </summary>
        public void Hide()
        {
            if (settingUI)
            {
                settingUI.SetMode(SettingUIManager.UI_MODE.HIDE, SettingUIManager.OPEN_SCENE.NONE);
            }
            CloseSelectWindow();
            CloseAchievementWindow();
            ClosePlayManualUI();
            CloseElmemexManualUI();
        }

        public void Init()
        {
            // Every prefab below is looked up with this bundle key under the Prefabs_Win folder,
            // and FindAsset's third argument is false each time.
            string abKey = "share_ui";
            string winPath = "Prefabs_Win";

            // 各UIの準備
            string targetPath = winPath + "/SettingUI.prefab";
            // Each block follows the same pattern. A missing prefab, or a prefab without the
            // expected component, leaves the field null, and the piece's Init runs only when the
            // component was found.
            GameObject prefab = ResourceManager.Instance.FindAsset<GameObject>(abKey, targetPath, false);
            if (prefab)
            {
                settingUI = GameObject.Instantiate(prefab).GetComponent<SettingUIManager>();
            }
            if (settingUI)
            {
                settingUI.Init(transform);
            }

            targetPath = winPath + "/UGUIMovie.prefab";
            prefab = ResourceManager.Instance.FindAsset<GameObject>(abKey, targetPath, false);
            if (prefab)
            {
                uguiMovie = GameObject.Instantiate(prefab).GetComponent<UGUIMovie>();
            }
            if (uguiMovie)
            {
                uguiMovie.Init(transform);
            }

            targetPath = winPath + "/SelectWindow.prefab";
            prefab = ResourceManager.Instance.FindAsset<GameObject>(abKey, targetPath, false);
            if (prefab)
            {
                selectWindowUI = GameObject.Instantiate(prefab).GetComponent<SelectWindowUI>();
            }
            if (selectWindowUI)
            {
                selectWindowUI.Init(transform);
            }

            targetPath = winPath + "/ErrorWindow.prefab";
            prefab = ResourceManager.Instance.FindAsset<GameObject>(abKey, targetPath, false);
            if (prefab)
            {
                errorWindowUI = GameObject.Instantiate(prefab).GetComponent<ErrorWindowUI>();
            }
            if (errorWindowUI)
            {
                errorWindowUI.Init(transform);
            }

            targetPath = winPath + "/AchievementWindow.prefab";
            prefab = ResourceManager.Instance.FindAsset<GameObject>(abKey, targetPath, false);
            if (prefab)
            {
                achievementWindowUI = GameObject.Instantiate(prefab).GetComponent<AchievementWindowUI>();
            }
            if (achievementWindowUI)
            {
                achievementWindowUI.Init(transform);
            }

            targetPath = winPath + "/RankingViewUI.prefab";
            prefab = ResourceManager.Instance.FindAsset<GameObject>(abKey, targetPath, false);
            if (prefab)
            {
                rankingViewUI = GameObject.Instantiate(prefab).GetComponent<RankingViewUI>();
            }
            if (rankingViewUI)
            {
                rankingViewUI.Init(transform);
                // The ranking view and the manuals are also set to page 0 with their default page
                // count here. Their open methods set the page state again each time they run.
                rankingViewUI.SetPageNo(0);
                rankingViewUI.SetPageMax();
            }

            targetPath = winPath + "/PlayManualUI.prefab";
            prefab = ResourceManager.Instance.FindAsset<GameObject>(abKey, targetPath, false);
            if (prefab)
            {
                playManualUI = GameObject.Instantiate(prefab).GetComponent<PlayManualUI>();
            }
            if (playManualUI)
            {
                playManualUI.Init(transform);
                playManualUI.SetPageNo(0);
                playManualUI.SetPageMax();
            }

            targetPath = winPath + "/ChallengeManualUI.prefab";
            prefab = ResourceManager.Instance.FindAsset<GameObject>(abKey, targetPath, false);
            if (prefab)
            {
                // The challenge and Elmemex manuals reuse the PlayManualUI component from different
                // prefabs. They are separate instances, so their page state is independent.
                challengeManualUI = GameObject.Instantiate(prefab).GetComponent<PlayManualUI>();
            }
            if (challengeManualUI)
            {
                challengeManualUI.Init(transform);
                challengeManualUI.SetPageNo(0);
                challengeManualUI.SetPageMax();
            }

            targetPath = winPath + "/ElmemexManualUI.prefab";
            prefab = ResourceManager.Instance.FindAsset<GameObject>(abKey, targetPath, false);
            if (prefab)
            {
                elmemexManualUI = GameObject.Instantiate(prefab).GetComponent<PlayManualUI>();
            }
            if (elmemexManualUI)
            {
                elmemexManualUI.Init(transform);
                elmemexManualUI.SetPageNo(0);
                elmemexManualUI.SetPageMax();
            }

            if (loadingUI)
            {
                loadingUI.Init(transform);
            }

            if (connectingUI)
            {
                connectingUI.Init(transform);
            }

            // Looked up after all the pieces are created. GetComponentInChildren returns the first
            // match on this object or its children, or null.
            _uiCamera = base.gameObject.GetComponentInChildren<global::UICamera>();
        }

        public global::UICamera UICamera()
        {
            return _uiCamera;
        }
    }
}
