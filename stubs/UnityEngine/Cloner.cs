// Stand-in for Unity's Object.Instantiate copying (engine runtime): hierarchy, component fields, inner references remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Copies a GameObject's hierarchy (or a component's GameObject) like Unity: each component is a new instance of its
    /// type whose serialized fields (public or [SerializeField]) are copied from the original, lists and arrays and the
    /// game's [Serializable] classes as copies; the engine stand-ins' own fields are copied too (Unity keeps that state
    /// in serialized fields); references into the copied hierarchy point to the copies; the game's other private
    /// fields keep their initial values; delegates and event listeners are not copied. Blank placeholders a component
    /// owns are copied with it.
    /// </summary>
    internal static class ObjectCloner
    {
        /// <summary>
        /// Nested [Serializable] objects are copied only down to seven levels. Deeper ones keep the
        /// copy's fresh value, or get a new instance when the field is serialized and still null.
        /// Unity's serializer goes ten levels deep.
        /// </summary>
        private const int MaxNesting = 7;

        internal static Object Clone(Object original, Transform parent, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (ReferenceEquals(original, null))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var srcGo = original as GameObject;
            var srcComponent = original as Component;
            if (srcGo == null && srcComponent != null)
            {
                srcGo = srcComponent._gameObject;
            }
            if (srcGo == null)
            {
                return CloneAsset(original);
            }

            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            var extraRoots = new List<GameObject>();
            GameObject root = CloneTree(srcGo, map, pairs);
            root.name = srcGo.name + "(Clone)";

            // Blank placeholders owned by copied components are copied too (a prefab's insides).
            for (int i = 0; i < pairs.Count; i++)
            {
                Component src = pairs[i].Key;
                Component dst = pairs[i].Value;
                foreach (GameObject owned in src.ownedPlaceholders)
                {
                    if (owned.destroyed || map.ContainsKey(owned))
                    {
                        continue;
                    }
                    GameObject copy = CloneTree(owned, map, pairs);
                    dst.ownedPlaceholders.Add(copy);
                    extraRoots.Add(copy);
                }
            }

            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map, 0);
            }

            Transform rt = root._transform;
            Transform srcT = srcGo._transform;
            if (!ReferenceEquals(parent, null))
            {
                rt._parent = parent;
                parent._children.Add(rt);
            }
            else if (!ReferenceEquals(srcT._parent, null))
            {
                rt._localPosition = srcT.position;
                rt._localRotation = srcT.rotation;
            }
            if (setPose)
            {
                rt.position = position;
                rt.rotation = rotation;
            }

            if (root.activeInHierarchy)
            {
                EngineLoop.HierarchyActiveChanged(root, true);
            }
            foreach (GameObject extra in extraRoots)
            {
                if (extra.activeInHierarchy && !extra.destroyed)
                {
                    EngineLoop.HierarchyActiveChanged(extra, true);
                }
            }
            return srcComponent != null ? map[srcComponent] : root;
        }

        // New objects and components, no messages yet; map filled with original -> copy.
        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map,
            List<KeyValuePair<Component, Component>> pairs)
        {
            var dst = new GameObject(src.name, src._transform is RectTransform, false);
            dst._activeSelf = src._activeSelf;
            dst.tag = src.tag;
            dst.isPlaceholder = src.isPlaceholder;
            dst.placeholderDepth = src.placeholderDepth;
            dst._transform.CopyPoseFrom(src._transform);
            map[src] = dst;
            map[src._transform] = dst._transform;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy._gameObject = dst;
                dst.components.Add(copy);
                var b = c as Behaviour;
                if (b != null)
                {
                    ((Behaviour)copy)._enabled = b._enabled;
                }
                var mb = copy as MonoBehaviour;
                if (mb != null)
                {
                    EngineLoop.RegisterBehaviour(mb);
                }
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in src._transform._children)
            {
                if (child._gameObject.destroyed)
                {
                    continue;
                }
                GameObject cc = CloneTree(child._gameObject, map, pairs);
                cc._transform._parent = dst._transform;
                dst._transform._children.Add(cc._transform);
            }
            return dst;
        }

        private static Object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        // Engine stand-in types keep their state (Unity serializes it) in fields of any visibility.
        private static bool IsEngineType(Type k)
        {
            string ns = k.Namespace;
            return ns != null && (ns == "UnityEngine" || ns.StartsWith("UnityEngine.") || ns == "TMPro");
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int nesting)
        {
            for (Type k = src.GetType(); k != null && !Placeholders.IsCoreType(k); k = k.BaseType)
            {
                bool engine = IsEngineType(k);
                foreach (FieldInfo f in k.GetFields(Placeholders.FieldFlags))
                {
                    if (f.IsStatic || f.IsInitOnly || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    bool serialized = Placeholders.IsSerialized(f);
                    if (!serialized && !engine)
                    {
                        continue;
                    }
                    bool keepFresh;
                    object value = CloneValue(f.GetValue(src), map, nesting, out keepFresh);
                    if (!keepFresh)
                    {
                        f.SetValue(dst, value);
                    }
                    else if (serialized && f.GetValue(dst) == null && Placeholders.IsSerializableClass(f.FieldType))
                    {
                        f.SetValue(dst, Placeholders.New(f.FieldType));
                    }
                }
            }
        }

        private static object CloneValue(object v, Dictionary<Object, Object> map, int nesting, out bool keepFresh)
        {
            keepFresh = false;
            if (v == null)
            {
                keepFresh = true;
                return null;
            }
            var o = v as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = v.GetType();
            if (t.IsValueType || v is string)
            {
                return v;
            }
            if (IsDelegateCollection(t))
            {
                keepFresh = true; // listeners added at run time are not copied
                return null;
            }
            var arr = v as Array;
            if (arr != null && t.GetArrayRank() == 1)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    copy.SetValue(CloneElement(arr.GetValue(i), map, nesting), i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v)
                {
                    copy.Add(CloneElement(e, map, nesting));
                }
                return copy;
            }
            if (Placeholders.IsSerializableClass(t) && !IsEngineType(t) && nesting < MaxNesting)
            {
                object copy = Placeholders.New(t);
                if (copy != null)
                {
                    CopyFields(v, copy, map, nesting + 1);
                    return copy;
                }
            }
            keepFresh = true;
            return null;
        }

        private static bool IsDelegateCollection(Type t)
        {
            Type element = t.IsArray ? t.GetElementType()
                : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            return element != null && typeof(Delegate).IsAssignableFrom(element);
        }

        private static object CloneElement(object e, Dictionary<Object, Object> map, int nesting)
        {
            bool keep;
            object r = CloneValue(e, map, nesting, out keep);
            return keep ? e : r;
        }
    }
}
