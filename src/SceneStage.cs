/*
 * Controls the stage scene. Start loads the shared stage assets, creates a StageManager if none
 * exists, gives it the current area data, and then marks the scene ready. Update waits for ready
 * and for the stage to end, then moves to the next scene chosen by game mode. Controller-support
 * calls are passed to the stage, which is paused when the request is forced.
 */
using UnityEngine;
using UniRx;

namespace LORNEREX
{
    public class SceneStage : SceneInterface
    {
        /// <summary>
        /// -1 until Start reads the area chosen in GlobalData.
        /// </summary>
        private int areaID = -1;
        bool _ready = false;
        private AreaData areaData;
        void Start()
        {
            areaID = GlobalData.Instance.GetAreaID();

            areaData = GlobalData.Instance.GetAreaData(areaID);

            ResourceManager.Instance.LoadAssetsAsync("share_stage")
                .Catch((System.Exception ex) =>
                {
                    // A load error becomes an empty sequence, so the Subscribe handler never runs
                    // and _ready stays false.
                    return UniRx.Observable.Empty<int>();
                })
                .Subscribe(x =>
                {
                    // The handler may run for each value emitted, so this check keeps a second
                    // StageManager from being created.
                    if (Singleton<StageManager>.IsExist() == false)
                    {
                        var prefab = ResourceManager.Instance.FindAsset<GameObject>("share_stage", "Prefabs/StageManager.prefab");
                        // Parented to this scene object.
                        GameObject stage_manager = Instantiate(prefab, Vector3.zero, Quaternion.identity, transform);
                        stage_manager.SetActive(true);
                    }

                    if (StageManager.Instance)
                    {
                        StageManager.Instance.SetAreaData(areaData);
                    }

                    // Update does nothing until this is set.
                    _ready = true;
                }).AddTo(gameObject);
        }

        void Update()
        {
            if (!_ready) return;
            if (StageManager.Instance && StageManager.Instance.IsStageEnd() == true)
            {
                // Editor mode is checked first, so it takes priority over the other routes.
                if (GlobalData.Instance.GetGameMode() == GAME_MODE.EDITOR)
                {
                    this.Terminate(SceneName.SceneID.SceneStageEditMode);
                    return;
                }
                // Basic mode and challenge training both return to the world scene. Any other mode
                // goes to the challenge result.
                if (GlobalData.Instance.GetGameMode() == GAME_MODE.BASIC || StageManager.Instance.IsChallengeTraining())
                {
                    this.Terminate(SceneName.SceneID.SceneWorld);
                    return;
                }

                this.Terminate(SceneName.SceneID.SceneChallengeResult);
            }
        }

        public override bool ShowControllerSupportStart(bool isForce)
        {
            // Returns true when the stage allows controller support.
            if (StageManager.Instance && StageManager.Instance.EnableControllerSupport() == true)
            {
                return true;
            }
            else if ( isForce )
            {
                if (StageManager.Instance)
                {
                    // When forced, the stage is paused and the method still returns false.
                    StageManager.Instance.SetPause();
                }
                return false;
            }
            else
            {
                return false;
            }
        }


        public override void ShowControllerSupportEnd()
        {
        }
    }
}
