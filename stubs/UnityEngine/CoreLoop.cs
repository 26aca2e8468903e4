// Stand-in for the Unity player loop: engine messages found by name (Awake, OnEnable, Start, FixedUpdate, Update,
// LateUpdate, OnDisable, OnDestroy), coroutines with their yield instructions, Time advanced by a fixed step, and
// end-of-frame destruction. StandIn.Step() runs one frame; the host and the tests drive the game with it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class StandIn
    {
        public const float FrameTime = 1.0f / 60.0f;
        private static readonly List<Coroutine> routines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        public static bool QuitRequested { get; internal set; }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Step()
        {
            Input.BeginFrame();
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (!mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    RunMessage(mb, "Start");
                }
            }
            // FixedUpdate runs exactly once per frame here, while Unity runs it zero or more times
            // per frame on its own fixed timestep.
            ForEachLive("FixedUpdate");
            ForEachLive("Update");
            ResumeRoutines(false);
            ForEachLive("LateUpdate");
            ResumeRoutines(true);
            ProcessDestroys();
            Time.Advance(FrameTime);
        }

        /// <summary>Feeds the state of one key; Input answers from it from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            Input.Feed(key, pressed);
        }

        /// <summary>Clears every object, scene, routine and the clock (tests start from here).</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.All.ToArray())
            {
                DestroyNow(go);
            }
            routines.Clear();
            pendingDestroys.Clear();
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            SceneManagement.SceneManager.Reset();
        }

        internal static void RequestQuit()
        {
            QuitRequested = true;
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                RunMessage(mb, "OnApplicationQuit");
            }
        }

        private static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            return GameObject.All.ToArray().SelectMany(g => g.components.OfType<MonoBehaviour>().ToArray());
        }

        private static void ForEachLive(string message)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.started && mb.isActiveAndEnabled && !mb.destroyed)
                {
                    RunMessage(mb, message);
                }
            }
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            if (!messageCache.TryGetValue((type, message), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.EmptyTypes, null);
                }
                messageCache[(type, message)] = m;
            }
            return m;
        }

        internal static void SendMessage(Object target, string message)
        {
            MethodInfo m = FindMessage(target.GetType(), message);
            if (m != null)
            {
                Invoke(target, m);
            }
        }

        private static void RunMessage(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMessage(mb.GetType(), message);
            if (m == null)
            {
                return;
            }
            object result = Invoke(mb, m);
            if (result is IEnumerator routine && mb.gameObject.activeInHierarchy)
            {
                mb.StartCoroutine(routine);
            }
        }

        private static object Invoke(Object target, MethodInfo m)
        {
            try
            {
                return m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy)
            {
                Wake(mb);
            }
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                RunMessage(mb, "Awake");
            }
            if (mb.enabled && !mb.enabledCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.enabledCalled = true;
                RunMessage(mb, "OnEnable");
            }
        }

        private static void Sleep(MonoBehaviour mb, bool stopRoutines)
        {
            if (mb.enabledCalled)
            {
                mb.enabledCalled = false;
                RunMessage(mb, "OnDisable");
            }
            if (stopRoutines)
            {
                mb.StopAllCoroutines();
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b is MonoBehaviour mb && b.gameObject.activeInHierarchy)
            {
                if (b.enabled)
                {
                    Wake(mb);
                }
                else
                {
                    Sleep(mb, false);
                }
            }
        }

        internal static void HierarchyActiveChanged(GameObject go, bool wasActive)
        {
            bool isActive = go.activeInHierarchy;
            if (isActive == wasActive)
            {
                return;
            }
            var all = go.GetComponentsInChildren<MonoBehaviour>(true);
            foreach (MonoBehaviour mb in all)
            {
                if (isActive && mb.gameObject.activeInHierarchy)
                {
                    Wake(mb);
                }
                else if (!isActive)
                {
                    Sleep(mb, true);
                }
            }
        }

        internal static void StartRoutine(Coroutine co)
        {
            routines.Add(co);
            co.Advance();
        }

        private static void ResumeRoutines(bool endOfFrame)
        {
            foreach (Coroutine co in routines.ToArray())
            {
                if (!co.done && co.WaitsForEndOfFrame == endOfFrame && co.Ready())
                {
                    co.Advance();
                }
            }
            routines.RemoveAll(c => c.done);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (!obj.destroyQueued)
            {
                obj.destroyQueued = delay <= 0.0f;
                pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
            }
        }

        private static void ProcessDestroys()
        {
            foreach (var pair in pendingDestroys.ToArray())
            {
                if (pair.Value <= Time.time + 0.0001f)
                {
                    pendingDestroys.Remove(pair);
                    DestroyNow(pair.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is Transform))
                    {
                        DestroyNow(c);
                    }
                }
                go.transform.RemoveFromParent();
                go.transform.destroyed = true;
                GameObject.All.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    Sleep(mb, true);
                    if (mb.awoken)
                    {
                        RunMessage(mb, "OnDestroy");
                    }
                }
                c.gameObject.RemoveComponent(c);
            }
            else if (obj is ScriptableObject)
            {
                SendMessage(obj, "OnDisable");
                SendMessage(obj, "OnDestroy");
            }
            obj.destroyed = true;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset()
        {
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingOn;
        private float waitUntil;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Runs(IEnumerator routine)
        {
            return stack.Contains(routine);
        }

        internal bool WaitsForEndOfFrame => waitingOn is WaitForEndOfFrame;

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        internal bool Ready()
        {
            switch (waitingOn)
            {
                case WaitForSeconds _:
                    return Time.time + 0.0001f >= waitUntil;
                case Coroutine co:
                    return co.done;
                case AsyncOperation op:
                    return op.isDone;
                case CustomYieldInstruction cy:
                    return !cy.keepWaiting;
                default:
                    return true;
            }
        }

        internal void Advance()
        {
            waitingOn = null;
            while (!done && stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    stack.Push(nested);
                    continue;
                }
                if (y is CustomYieldInstruction cy && !cy.keepWaiting)
                {
                    continue;
                }
                waitingOn = y;
                if (y is WaitForSeconds w)
                {
                    waitUntil = Time.time + w.seconds;
                }
                return;
            }
            if (stack.Count == 0)
            {
                Stop();
            }
        }
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1.0f;
        /// <summary>
        /// Every frame lasts exactly FrameTime in this stub, whereas in Unity this is the measured
        /// real duration of the last frame.
        /// </summary>
        public static float unscaledDeltaTime { get; private set; } = StandIn.FrameTime;
        public static float deltaTime => unscaledDeltaTime * timeScale;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            unscaledDeltaTime = step;
            time += step * timeScale;
            unscaledTime += step;
            frameCount++;
        }

        internal static void Reset()
        {
            time = 0.0f;
            unscaledTime = 0.0f;
            frameCount = 0;
            timeScale = 1.0f;
        }
    }
}
