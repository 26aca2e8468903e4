// Stand-in for Steamworks.NET's companion script SteamManager (global namespace): one per game, kept across scenes;
// Awake runs SteamAPI.Init (the stand-in's Steam client), Update runs SteamAPI.RunCallbacks, OnDestroy shuts down.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    private static SteamManager s_instance;

    public static bool Initialized { get; private set; }

    private void Awake()
    {
        if (s_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        s_instance = this;
        DontDestroyOnLoad(gameObject);
        Initialized = SteamAPI.Init();
        if (!Initialized)
        {
            Debug.LogError("[Steamworks.NET] SteamAPI.Init() failed.");
        }
    }

    private void OnDestroy()
    {
        if (s_instance != this)
        {
            return;
        }
        s_instance = null;
        if (Initialized)
        {
            SteamAPI.Shutdown();
            Initialized = false;
        }
    }

    private void Update()
    {
        if (!Initialized)
        {
            return;
        }
        SteamAPI.RunCallbacks();
    }
}
