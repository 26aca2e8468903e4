// Stand-in for UnityEngine's platform services: Application (persistentDataPath from GAME_DATA_PATH,
// streamingAssetsPath from GAME_STREAMING_ASSETS, Quit ends the host's loop), Screen, QualitySettings, Cursor,
// Debug (prints to the console) and Input (answers from the keys fed through StandIn.SetKey; nothing pressed
// unless fed, no joysticks).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's platform statics with plain stored values. Paths come from environment
    /// variables with local fallbacks, Quit hands off to StandIn, and Input answers from a fed key
    /// set that BeginFrame copies once per frame.
    /// </summary>
    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "LORNEREX");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_STREAMING_ASSETS");
                return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "StreamingAssets") : path;
            }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            StandIn.RequestQuit();
        }
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        MaximizedWindow = 2,
        Windowed = 3,
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        public static bool fullScreen
        {
            get { return fullScreenMode != FullScreenMode.Windowed; }
            set { fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed; }
        }

        /// <summary>
        /// The refresh rate is fixed at 60, and the size is whatever SetResolution last stored,
        /// unlike Unity, which reports the monitor's current mode.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };

        public static void SetResolution(int w, int h, FullScreenMode mode)
        {
            width = w;
            height = h;
            fullScreenMode = mode;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> fed = new HashSet<KeyCode>();
        private static HashSet<KeyCode> now = new HashSet<KeyCode>();
        private static HashSet<KeyCode> before = new HashSet<KeyCode>();

        internal static void Feed(KeyCode key, bool pressed)
        {
            if (pressed)
            {
                fed.Add(key);
            }
            else
            {
                fed.Remove(key);
            }
        }

        internal static void BeginFrame()
        {
            before = now;
            now = new HashSet<KeyCode>(fed);
        }

        internal static void Reset()
        {
            fed.Clear();
            now.Clear();
            before.Clear();
        }

        public static bool GetKey(KeyCode key) => now.Contains(key);
        public static bool GetKeyDown(KeyCode key) => now.Contains(key) && !before.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !now.Contains(key) && before.Contains(key);

        /// <summary>
        /// Always 0 in this stub, whatever the name, unlike Unity, which reads the named axis from
        /// its input settings.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            return 0.0f;
        }

        public static string[] GetJoystickNames()
        {
            return Array.Empty<string>();
        }
    }
}

namespace UnityEngine
{
    // Stand-in for the immediate-mode GUI: nothing is drawn and no button is ever clicked (no pointer input).
    public static class GUI
    {
        public static bool Button(Rect position, string text)
        {
            return false;
        }
    }
}
