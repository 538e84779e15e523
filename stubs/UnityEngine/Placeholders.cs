// Stand-in for the scene content Unity would deserialize into components: blank placeholders for null serialized fields.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// When a component is added, each null field Unity would serialize (public or [SerializeField]) gets a blank value:
    /// a UnityEngine.Object type gets a blank object (GameObject: a blank GameObject; component T: a blank GameObject
    /// holding a T; asset: a blank asset), a list or array an empty one, a string "", a [Serializable] class of the
    /// game a new instance. Placeholders made while filling placeholders stop at depth 2. Nothing else is made up.
    /// </summary>
    internal static class Placeholders
    {
        internal const int MaxDepth = 1;     // components on placeholders deeper than this are left unfilled
        private const int MaxNesting = 7;    // [Serializable] classes inside [Serializable] classes

        internal const BindingFlags FieldFlags =
            BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static bool CanAddBlank(Type t)
        {
            return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters;
        }

        // The engine's own base classes: their fields are lifecycle state, not serialized data.
        internal static bool IsCoreType(Type k)
        {
            return k == typeof(object) || k == typeof(Object) || k == typeof(Component) || k == typeof(Behaviour)
                || k == typeof(MonoBehaviour) || k == typeof(ScriptableObject) || k == typeof(Transform)
                || k == typeof(RectTransform) || k == typeof(GameObject);
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        internal static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && t.IsSerializable
                && t.Assembly == typeof(Object).Assembly
                && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t);
        }

        internal static void FillFields(object target, int depth)
        {
            Fill(target, target, depth, 0);
        }

        // owner: the component or ScriptableObject whose fields (or nested [Serializable] fields) are filled.
        private static void Fill(object owner, object target, int depth, int nesting)
        {
            for (Type k = target.GetType(); k != null && !IsCoreType(k); k = k.BaseType)
            {
                foreach (FieldInfo f in k.GetFields(FieldFlags))
                {
                    if (!IsSerialized(f) || f.FieldType.IsValueType || f.GetValue(target) != null)
                    {
                        continue;
                    }
                    object blank = MakeBlank(owner, f.FieldType, f.Name, depth, nesting);
                    if (blank != null)
                    {
                        f.SetValue(target, blank);
                    }
                }
            }
        }

        private static object MakeBlank(object owner, Type t, string fieldName, int depth, int nesting)
        {
            if (t == typeof(string))
            {
                return "";
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 ? Array.CreateInstance(t.GetElementType(), 0) : null;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(t);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return MakeBlankObject(t, fieldName, depth + 1, owner);
            }
            if (IsSerializableClass(t) && nesting < MaxNesting)
            {
                object o = New(t);
                if (o != null)
                {
                    Fill(owner, o, depth, nesting + 1);
                }
                return o;
            }
            return null;
        }

        /// <summary>
        /// A blank object of type t, or null when t cannot be made. Blank GameObjects made for a component are kept in
        /// its ownedPlaceholders (Instantiate copies them with it, Destroy takes them along); those made for a prefab
        /// asset's component or for a ScriptableObject are assets themselves (no lifecycle until instantiated).
        /// </summary>
        internal static Object MakeBlankObject(Type t, string name, int depth, object owner)
        {
            if (t == typeof(GameObject))
            {
                return NewPlaceholderObject(name, depth, false, owner);
            }
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (t == typeof(RectTransform))
                {
                    return NewPlaceholderObject(name, depth, true, owner).transform;
                }
                if (t.IsAssignableFrom(typeof(Transform)))
                {
                    return NewPlaceholderObject(name, depth, false, owner).transform;
                }
                if (!CanAddBlank(t))
                {
                    return null;
                }
                // A blank game script behind a field stands for a prefab reference: an asset with no lifecycle
                // until it is instantiated.
                bool prefab = typeof(MonoBehaviour).IsAssignableFrom(t) && !IsEngineType(t);
                return NewPlaceholderObject(name, depth, false, prefab ? null : owner, prefab).AddComponent(t);
            }
            if (t == typeof(Object) || t.IsAbstract || t.ContainsGenericParameters)
            {
                return null;
            }
            var obj = New(t) as Object;
            if (obj == null)
            {
                return null;
            }
            obj.name = name;
            var so = obj as ScriptableObject;
            if (so != null)
            {
                if (depth <= MaxDepth)
                {
                    Fill(so, so, depth, 0);
                }
                EngineLoop.SendToScriptable(so, "Awake");
                EngineLoop.SendToScriptable(so, "OnEnable");
            }
            return obj;
        }

        private static bool IsEngineType(Type t)
        {
            return t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace == "TMPro");
        }

        private static GameObject NewPlaceholderObject(string name, int depth, bool rect, object owner, bool prefab = false)
        {
            var ownerComponent = owner as Component;
            bool asset = prefab || owner is ScriptableObject || (ownerComponent != null && ownerComponent._gameObject.isAsset);
            var go = new GameObject(name, rect, asset);
            go.isPlaceholder = true;
            go.placeholderDepth = depth;
            if (ownerComponent != null)
            {
                ownerComponent.ownedPlaceholders.Add(go);
            }
            return go;
        }

        /// <summary>A blank prefab asset (Resources.Load): not in the scene until instantiated.</summary>
        internal static GameObject NewPrefabAsset(string name)
        {
            var go = new GameObject(name, false, true);
            go.isPlaceholder = true;
            go.placeholderDepth = 1;
            return go;
        }

        internal static object New(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return null;
            }
        }
    }
}
