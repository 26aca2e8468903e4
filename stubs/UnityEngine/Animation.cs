// Stand-in for UnityEngine's animation types: Animator (parameters held by name hash, the state last played and
// its time), AnimatorStateInfo, AnimatorClipInfo, AnimatorControllerParameter, the legacy Animation component and
// AnimationClip. No controller graph or clip curves are loaded: a trigger is taken
// at the animator's next step (the frame after it was set) and restarts the current state; a state without a clip
// lasts one second, as an empty state does in Unity; no clips are playing.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9,
    }

    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0,
        CullUpdateTransforms = 1,
        CullCompletely = 2,
    }

    public class AnimationClip : Object
    {
    }

    public class AnimatorControllerParameter
    {
        private readonly int hash;

        internal AnimatorControllerParameter(int hash, string name, AnimatorControllerParameterType type)
        {
            this.hash = hash;
            this.name = name;
            this.type = type;
        }

        public string name { get; }

        public int nameHash => hash;

        public AnimatorControllerParameterType type { get; }
    }

    public struct AnimatorClipInfo
    {
        private readonly AnimationClip heldClip;

        public AnimationClip clip => heldClip;
    }

    public struct AnimatorStateInfo
    {
        private readonly int stateHash;
        private readonly float time;

        internal AnimatorStateInfo(int stateHash, float normalizedTime)
        {
            this.stateHash = stateHash;
            time = normalizedTime;
        }

        public int fullPathHash => stateHash;

        public float normalizedTime => time;

        public bool IsName(string name)
        {
            return Animator.StringToHash(name) == stateHash;
        }
    }

    public class Animator : Behaviour
    {
        private const float EmptyStateLength = 1f;

        private static readonly Dictionary<int, string> names = new Dictionary<int, string>();

        private readonly Dictionary<int, AnimatorControllerParameterType> types = new Dictionary<int, AnimatorControllerParameterType>();
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        private readonly Dictionary<int, int> triggerFrames = new Dictionary<int, int>();
        private readonly Dictionary<int, State> layers = new Dictionary<int, State>();
        private float animatorSpeed = 1f;

        private sealed class State
        {
            public int hash;
            public float startTime;
            public float startNormalized;
        }

        public float speed
        {
            get { return animatorSpeed; }
            set
            {
                // The time played so far is kept; from now on it runs at the new speed.
                foreach (State s in layers.Values)
                {
                    s.startNormalized = Normalized(s);
                    s.startTime = Time.time;
                }
                animatorSpeed = value;
            }
        }

        public AnimatorCullingMode cullingMode { get; set; } = AnimatorCullingMode.AlwaysAnimate;

        public bool keepAnimatorControllerStateOnDisable { get; set; }

        // The parameters the game has set so far, each with the type its setter gives it.
        public AnimatorControllerParameter[] parameters
        {
            get
            {
                var list = new List<AnimatorControllerParameter>();
                foreach (KeyValuePair<int, AnimatorControllerParameterType> p in types)
                {
                    names.TryGetValue(p.Key, out string n);
                    list.Add(new AnimatorControllerParameter(p.Key, n, p.Value));
                }
                return list.ToArray();
            }
        }

        // CRC-32 of the UTF-8 name; the same name always gives the same id.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                }
            }
            int hash = (int)(crc ^ 0xFFFFFFFFu);
            names[hash] = name;
            return hash;
        }

        public void SetBool(string name, bool value)
        {
            SetBool(StringToHash(name), value);
        }

        public void SetBool(int id, bool value)
        {
            types[id] = AnimatorControllerParameterType.Bool;
            bools[id] = value;
        }

        // For a trigger: true while it waits to be taken.
        public bool GetBool(int id)
        {
            TakeTriggers();
            return bools.TryGetValue(id, out bool v) && v;
        }

        public void SetFloat(int id, float value)
        {
            types[id] = AnimatorControllerParameterType.Float;
            floats[id] = value;
        }

        public void SetInteger(string name, int value)
        {
            SetInteger(StringToHash(name), value);
        }

        public void SetInteger(int id, int value)
        {
            types[id] = AnimatorControllerParameterType.Int;
            ints[id] = value;
        }

        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        public void SetTrigger(int id)
        {
            TakeTriggers();
            types[id] = AnimatorControllerParameterType.Trigger;
            bools[id] = true;
            triggerFrames[id] = Time.frameCount;
        }

        public void ResetTrigger(string name)
        {
            ResetTrigger(StringToHash(name));
        }

        public void ResetTrigger(int id)
        {
            types[id] = AnimatorControllerParameterType.Trigger;
            bools[id] = false;
            triggerFrames.Remove(id);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            layers[layer] = new State
            {
                hash = stateNameHash,
                startTime = Time.time,
                startNormalized = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime,
            };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            TakeTriggers();
            State s = StateOf(layerIndex);
            return new AnimatorStateInfo(s.hash, Normalized(s));
        }

        // No clips are loaded, so no clip is playing on any layer.
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return Array.Empty<AnimatorClipInfo>();
        }

        // Without a controller graph there are no transitions to be in.
        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        private State StateOf(int layer)
        {
            if (!layers.TryGetValue(layer, out State s))
            {
                s = new State { hash = 0, startTime = Time.time, startNormalized = 0f };
                layers[layer] = s;
            }
            return s;
        }

        private float Normalized(State s)
        {
            return s.startNormalized + (Time.time - s.startTime) * animatorSpeed / EmptyStateLength;
        }

        // Triggers set before this frame have been through an animator step: they are taken, and the state they
        // lead to (unknown without the controller) starts over.
        private void TakeTriggers()
        {
            bool taken = false;
            foreach (KeyValuePair<int, int> t in new List<KeyValuePair<int, int>>(triggerFrames))
            {
                if (t.Value < Time.frameCount)
                {
                    bools[t.Key] = false;
                    triggerFrames.Remove(t.Key);
                    taken = true;
                }
            }
            if (taken)
            {
                State s = StateOf(0);
                s.startTime = Time.time;
                s.startNormalized = 0f;
            }
        }
    }

    // The legacy Animation component: Play starts its clip, which, having no curves, ends with the frame it
    // started in; Stop ends it at once.
    public sealed class Animation : Behaviour
    {
        private int playFrame = -1;

        public AnimationClip clip { get; set; }

        public bool isPlaying => playFrame >= 0 && playFrame == Time.frameCount;

        public bool Play()
        {
            if (clip == null)
            {
                return false;
            }
            playFrame = Time.frameCount;
            return true;
        }

        public bool Play(string animation)
        {
            if (clip == null || clip.name != animation)
            {
                return false;
            }
            playFrame = Time.frameCount;
            return true;
        }

        public void Stop()
        {
            playFrame = -1;
        }
    }
}
