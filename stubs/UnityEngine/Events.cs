// Stand-in for UnityEngine.Events: the UnityAction delegates.

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    // UnityAction<T0, T1> is declared with the scene manager in CoreScenes.cs (SceneManager.sceneLoaded).
}
