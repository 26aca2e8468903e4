// Stand-in for Unity's serialization: JsonUtility (ToJson/FromJson/FromJsonOverwrite over public and [SerializeField]
// fields, [Serializable] nested types, arrays and List<T>, enums as numbers, no properties; handed on to
// Newtonsoft.Json) and the field copy that Object.Instantiate makes of a GameObject with its children and components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Decides which fields count as serialized (public or [SerializeField], and not static,
    /// readonly or constant) and which field types qualify. JsonUtility hands that field list to
    /// Newtonsoft.Json through a custom contract resolver. Cloner uses the same list to copy
    /// component fields during Instantiate, and it remaps references inside the copied hierarchy to
    /// their copies.
    /// </summary>
    internal static class UnitySerialization
    {
        private static readonly Type[] Plain = { typeof(string), typeof(decimal) };

        internal static bool IsSerializedField(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.Attributes.HasFlag(FieldAttributes.NotSerialized)
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || Plain.Contains(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(t.GetGenericArguments()[0]);
            }
            // Fields that hold engine objects are left out here, unlike Unity's JsonUtility, which
            // writes them as instance IDs.
            if (typeof(Object).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            if (t.IsGenericType && !t.IsValueType)
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) || t.Namespace == "UnityEngine";
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var names = new HashSet<string>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerializedField(f) && names.Add(f.Name))
                    {
                        yield return f;
                    }
                }
            }
        }
    }

    public static class JsonUtility
    {
        private sealed class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return UnitySerialization.SerializedFields(objectType)
                    .Where(f => UnitySerialization.IsSerializableType(f.FieldType))
                    .Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    c.OnSerializingCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    c.OnDeserializedCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return c;
            }
        }

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        };

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            // A top-level array, list or primitive is written as plain JSON here, unlike Unity,
            // which handles only objects at the top level.
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            // Any type is created here, including MonoBehaviour and ScriptableObject subclasses,
            // unlike Unity, which throws for those and needs FromJsonOverwrite on an existing
            // instance.
            object obj = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, Settings);
        }
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                return CloneAsset(original);
            }
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component from)
                {
                    CopyFields(from, pair.Value, map);
                }
            }
            if (parent != null)
            {
                copy.transform.SetParent(parent, worldSpace);
            }
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation.Value;
            }
            copy.SetActive(source.activeSelf);
            return original is Component c ? map[c] : copy;
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            copy.SetActiveAfterClone(false);
            copy.layer = source.layer;
            copy.tag = source.tag;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    Component cc = copy.Attach(c.GetType());
                    map[c] = cc;
                }
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.SetActiveAfterClone(child.gameObject.activeSelf);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        private static void CopyFields(Component from, Object to, Dictionary<Object, Object> map)
        {
            if (from is Transform ft)
            {
                var tt = (Transform)to;
                tt.localPosition = ft.localPosition;
                tt.localRotation = ft.localRotation;
                tt.localScale = ft.localScale;
                if (ft is RectTransform fr && tt is RectTransform tr)
                {
                    tr.anchoredPosition = fr.anchoredPosition;
                    tr.sizeDelta = fr.sizeDelta;
                    tr.anchorMin = fr.anchorMin;
                    tr.anchorMax = fr.anchorMax;
                    tr.pivot = fr.pivot;
                    tr.offsetMin = fr.offsetMin;
                    tr.offsetMax = fr.offsetMax;
                }
                return;
            }
            bool engineType = from.GetType().Assembly == typeof(Object).Assembly;
            for (Type t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t == typeof(MonoBehaviour) || (!engineType && !UnitySerialization.IsSerializedField(f)) || f.IsInitOnly)
                    {
                        continue;
                    }
                    // Values are copied field by field without calling
                    // ISerializationCallbackReceiver hooks, unlike Unity, whose Instantiate copies
                    // through serialization and runs them.
                    f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
                }
            }
            if (from is Behaviour fb)
            {
                ((Behaviour)to).EnabledAfterClone(fb.enabled);
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _:
                    return value;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        arr.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                    }
                    return arr;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        copy.Add(CopyValue(item, map, depth + 1));
                    }
                    return copy;
            }
            Type type = value.GetType();
            if (depth < 8 && !type.IsPrimitive && !type.IsEnum && type.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(type) && !type.IsValueType)
            {
                bool hasDefault = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
                object o = hasDefault ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                foreach (FieldInfo f in UnitySerialization.SerializedFields(type))
                {
                    f.SetValue(o, CopyValue(f.GetValue(value), map, depth + 1));
                }
                return o;
            }
            return value;
        }

        private static Object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            for (Type t = original.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly)
                    {
                        f.SetValue(copy, CopyValue(f.GetValue(original), new Dictionary<Object, Object>(), 0));
                    }
                }
            }
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject)
            {
                StandIn.SendMessage(copy, "Awake");
                StandIn.SendMessage(copy, "OnEnable");
            }
            return copy;
        }
    }
}
