// Stand-in for UnityEngine.SceneManagement. Scene files are not written: a scene named X loads as one root
// GameObject named X holding the project's MonoBehaviour whose class is named X, when there is one, else the scene is
// empty. The prefabs a scene file would name in that component's [SerializeField] GameObject fields are missing art:
// each gets a blank placeholder object.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Keeps loaded scenes as handle-to-name entries, with handle 1 preset and -1 for
    /// DontDestroyOnLoad. Objects created while a load runs join the scene being loaded, and a
    /// scene's content comes from a MonoBehaviour found by reflection, with placeholder objects for
    /// its prefab fields.
    /// </summary>
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public struct Scene
    {
        internal int handle;

        public string name => SceneManager.NameOf(handle);

        public bool IsValid()
        {
            return handle != 0 && SceneManager.IsLoaded(handle);
        }

        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return GameObject.All.Where(g => g.transform.parent == null && g.scene.handle == h).ToArray();
        }

        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        private static readonly Dictionary<int, string> loaded = new Dictionary<int, string>();
        private static int nextHandle = 2;
        private static Scene active;
        private static Scene loading;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        static SceneManager()
        {
            Reset();
        }

        internal static Scene DontDestroyOnLoadScene => new Scene { handle = -1 };

        internal static Scene SceneForNewObjects => loading.handle != 0 ? loading : active;

        internal static string NameOf(int handle)
        {
            return handle == -1 ? "DontDestroyOnLoad" : loaded.TryGetValue(handle, out string n) ? n : null;
        }

        internal static bool IsLoaded(int handle)
        {
            return handle == -1 || loaded.ContainsKey(handle);
        }

        internal static void Reset()
        {
            loaded.Clear();
            loaded[1] = "Boot";
            active = new Scene { handle = 1 };
            loading = default;
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (var pair in loaded)
            {
                if (pair.Value == name)
                {
                    return new Scene { handle = pair.Key };
                }
            }
            return default;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (int h in loaded.Keys.ToArray())
                {
                    Unload(h);
                }
            }
            // The scene is built and sceneLoaded is raised within this call, unlike Unity, where
            // LoadScene takes effect on the next frame.
            var scene = new Scene { handle = nextHandle++ };
            loaded[scene.handle] = sceneName;
            if (mode == LoadSceneMode.Single)
            {
                active = scene;
            }
            loading = scene;
            try
            {
                Populate(sceneName);
            }
            finally
            {
                loading = default;
            }
            sceneLoaded?.Invoke(scene, mode);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            Scene scene = GetSceneByName(sceneName);
            if (!scene.IsValid())
            {
                Debug.LogError("Scene to unload is invalid: " + sceneName);
                return null;
            }
            // The unload finishes before this returns, unlike Unity, which completes it over later
            // frames, and the returned operation reports done at once.
            Unload(scene.handle);
            return new AsyncOperation();
        }

        private static void Unload(int handle)
        {
            var scene = new Scene { handle = handle };
            foreach (GameObject go in scene.GetRootGameObjects())
            {
                StandIn.DestroyNow(go);
            }
            sceneUnloaded?.Invoke(scene);
            loaded.Remove(handle);
            if (active.handle == handle)
            {
                active = loaded.Count > 0 ? new Scene { handle = loaded.Keys.First() } : default;
            }
        }

        private static void Populate(string sceneName)
        {
            Type script = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(SafeTypes)
                .FirstOrDefault(t => t.Name == sceneName && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract);
            var root = new GameObject(sceneName);
            if (script == null)
            {
                return;
            }
            root.SetActive(false);
            Component c = root.AddComponent(script);
            for (Type t = script; t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (!serialized || f.GetValue(c) != null)
                    {
                        continue;
                    }
                    if (f.FieldType == typeof(GameObject))
                    {
                        f.SetValue(c, Placeholder(f.Name));
                    }
                    else if (f.FieldType == typeof(GameObject[]))
                    {
                        f.SetValue(c, new[] { Placeholder(f.Name) });
                    }
                }
            }
            root.SetActive(true);
        }

        private static GameObject Placeholder(string name)
        {
            return new GameObject(name, false, Type.EmptyTypes);
        }

        private static IEnumerable<Type> SafeTypes(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone => true;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
