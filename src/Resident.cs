/*
 * Starts the resident managers one after another, each Initialize coroutine finishing before the
 * next begins, then loads the scene through WorldManager, runs the optional callback and marks
 * itself initialized.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX
{
    public class Resident : MonoBehaviour
    {
        private bool _init = false;

        public IEnumerator Initialize(UnityEngine.Events.UnityAction callback)
        {
            yield return null;

            yield return DebugUtility.Instance.Initialize();
            yield return ResourceManager.Instance.Initialize();
            yield return GlobalData.Instance.Initialize();
            yield return AudioManager.Instance.Initialize();
            yield return EffectManager.Instance.Initialize();
            yield return WorldManager.Instance.Initialize();
            yield return ModelManager.Instance.Initialize();
            yield return FlowManager.Instance.Initialize();
            yield return RankingManager.Instance.Initialize();
            yield return WorldManager.Instance.LoadScene();

            // The callback runs before _init is set, so IsInitialized still returns false inside
            // it.
            if (callback != null)
                callback();

            _init = true;
        }

        public bool IsInitialized()
        {
            return _init;
        }

    }
}
