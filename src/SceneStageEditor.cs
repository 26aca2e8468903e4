/*
 * Caps this scene at 30 frames per second with vsync off while it exists, then raises the target
 * back to 60 when destroyed.
 */
using DG.Tweening;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace LORNEREX
{
  public class SceneStageEditor : SceneInterface
  {
    bool _ready = false;
    void Start()
    {
      QualitySettings.vSyncCount = 0;
      Application.targetFrameRate = 30;
      _ready = true;
    }


    void Update()
    {
      if (!_ready) return;
    }

    new void OnDestroy()
    {
      QualitySettings.vSyncCount = 0;
      Application.targetFrameRate = 60;
    }
  }
}
