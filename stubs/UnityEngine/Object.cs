// Stand-in for UnityEngine.Object (Unity engine API): names, Instantiate, Destroy, Find, and "destroyed equals null".
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private string _name = "";

        // Set when the object is really destroyed (end of frame after Destroy, Quit, Reset).
        internal bool destroyed;

        public string name
        {
            // Reading name after the object is destroyed still returns the stored name in this
            // stub, unlike Unity, which throws MissingReferenceException.
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return _name;
        }

        internal virtual void SetName(string value)
        {
            _name = value;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>
        /// Equals here compares references only, so a destroyed object's Equals(null) is false in
        /// this stub, unlike Unity, whose Equals treats a destroyed object as equal to null the way
        /// == does.
        /// </summary>
        public override bool Equals(object other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a);
            bool bn = IsNull(b);
            if (an || bn)
            {
                return an && bn;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        // ---- Instantiate ----

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)ObjectCloner.Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)ObjectCloner.Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)ObjectCloner.Clone(original, parent, true, position, rotation);
        }

        // ---- Destroy ----

        /// <summary>Destroys the object at the end of the current frame (EngineLoop.Step), as Unity does.</summary>
        public static void Destroy(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            EngineLoop.ScheduleDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // No scenes are loaded in the stand-in, so every object already outlives scene loads.
        }

        // ---- Find ----

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in EngineLoop.FindLive(typeof(T)))
            {
                list.Add((T)o);
            }
            return list.ToArray();
        }
    }

    // ---- Assets ----

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
    }

    public class AudioClip : Object
    {
        // A blank clip is silent and plays for one minute.
        public float length { get; internal set; } = 60f;
    }

    public class TextAsset : Object
    {
        private string _text = "";

        public string text
        {
            get { return _text; }
            internal set { _text = value ?? ""; }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public class Texture : Object
    {
    }

    public class RenderTexture : Texture
    {
        private int _width;
        private int _height;
        private int _depth;

        internal RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            _width = width;
            _height = height;
            _depth = depth;
        }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            EngineLoop.SendToScriptable(so, "Awake");
            EngineLoop.SendToScriptable(so, "OnEnable");
            return so;
        }
    }
}
