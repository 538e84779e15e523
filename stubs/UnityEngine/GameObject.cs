// Stand-in for UnityEngine.GameObject (Unity engine API): components, active state, tag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        private string _tag = "Untagged";

        // Blank placeholder (scene content the stand-in does not have): GetComponent<T>() adds a blank T.
        internal bool isPlaceholder;
        internal int placeholderDepth; // 0 for objects that are not placeholders

        // A loaded prefab asset (Resources.Load): not in the scene, gets no lifecycle messages.
        internal bool isAsset;

        public GameObject(string name) : this(name, false, false)
        {
        }

        // An asset (a loaded or blank prefab) is not registered in the scene.
        internal GameObject(string name, bool rectTransform, bool asset)
        {
            SetName(name);
            isAsset = asset;
            AttachTransform(rectTransform ? new RectTransform() : new Transform());
            if (!asset)
            {
                EngineLoop.Register(this);
            }
        }

        internal void AttachTransform(Transform t)
        {
            t._gameObject = this;
            _transform = t;
            if (components.Count > 0 && components[0] is Transform)
            {
                components[0] = t;
            }
            else
            {
                components.Insert(0, t);
            }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public string tag
        {
            get { return _tag; }
            // Any string is stored here. Unity throws for a tag that is not defined in the
            // project's tag list, and its CompareTag logs an error for one.
            set { _tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return _tag == tag;
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (isAsset || destroyed || !_activeSelf)
                {
                    return false;
                }
                Transform p = _transform._parent;
                return ReferenceEquals(p, null) || p._gameObject.activeInHierarchy;
            }
        }

        /// <summary>Calls the method of that name on every live behaviour of this object.</summary>
        public void SendMessage(string methodName, object value)
        {
            // If no live behaviour has a matching method, nothing happens here. Unity's
            // SendMessage with the default options logs a "has no receiver" error in that case.
            EngineLoop.SendMessage(this, methodName, value);
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            _activeSelf = value;
            bool now = activeInHierarchy;
            if (was != now)
            {
                EngineLoop.HierarchyActiveChanged(this, now);
            }
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(_transform is RectTransform))
                {
                    _transform.ReplaceWith(new RectTransform());
                }
                return _transform;
            }
            foreach (object a in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                var req = (RequireComponent)a;
                foreach (Type t in req.Types)
                {
                    if (t != null && FindComponent(t) == null)
                    {
                        AddComponent(t);
                    }
                }
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            c._gameObject = this;
            components.Add(c);
            var mb = c as MonoBehaviour;
            if (mb != null && !isAsset)
            {
                EngineLoop.RegisterBehaviour(mb);
            }
            if (placeholderDepth <= Placeholders.MaxDepth)
            {
                Placeholders.FillFields(c, placeholderDepth);
            }
            if (mb != null)
            {
                EngineLoop.Activate(mb);
            }
            return c;
        }

        internal Component FindComponent(Type type)
        {
            for (int i = 0; i < components.Count; i++)
            {
                Component c = components[i];
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            Component c = FindComponent(type);
            // On a placeholder, a missing component is created and returned. Unity's GetComponent
            // never adds a component and returns null when none is found.
            if (c == null && isPlaceholder && !destroyed && Placeholders.CanAddBlank(type))
            {
                c = AddComponent(type);
            }
            return c;
        }

        public bool TryGetComponent<T>(out T component)
        {
            Component c = FindComponent(typeof(T));
            component = (T)(object)c;
            return c != null;
        }

        /// <summary>The first T on this object or its nearest parent holding one (active objects only).</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; !ReferenceEquals(t, null); t = t._parent)
            {
                GameObject go = t._gameObject;
                if (!go.isAsset && !go.activeInHierarchy)
                {
                    continue;
                }
                Component c = go.FindComponent(typeof(T));
                if (c != null)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(this, typeof(T), includeInactive, list);
            return list.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, Type type, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !(go.isAsset ? go._activeSelf : go.activeInHierarchy))
            {
                return;
            }
            foreach (Component c in go.components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    list.Add((T)(object)c);
                }
            }
            foreach (Transform child in go._transform._children)
            {
                CollectInChildren(child._gameObject, type, includeInactive, list);
            }
        }
    }
}
