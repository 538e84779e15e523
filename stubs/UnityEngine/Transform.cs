// Stand-in for UnityEngine.Transform and RectTransform (Unity engine API): parent/children, local and world pose.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition = new Vector3(0f, 0f, 0f);
        internal Quaternion _localRotation = new Quaternion(0f, 0f, 0f, 1f);
        internal Vector3 _localScale = new Vector3(1f, 1f, 1f);

        // ---- hierarchy ----

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, _parent))
            {
                return;
            }
            for (Transform p = parent; !ReferenceEquals(p, null); p = p._parent)
            {
                if (ReferenceEquals(p, this))
                {
                    Debug.LogError("SetParent: cannot make '" + name + "' a child of its own descendant '" + parent.name + "'.");
                    return;
                }
            }
            GameObject go = _gameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;

            if (!ReferenceEquals(_parent, null))
            {
                _parent._children.Remove(this);
            }
            _parent = parent;
            if (!ReferenceEquals(parent, null))
            {
                parent._children.Add(this);
            }

            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                Vector3 ps = ReferenceEquals(_parent, null) ? Vector3.one : _parent.lossyScale;
                _localScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }

            bool nowActive = go.activeInHierarchy;
            if (wasActive != nowActive)
            {
                EngineLoop.HierarchyActiveChanged(go, nowActive);
            }
        }

        public int childCount
        {
            get { return _children.Count; }
        }

        public Transform GetChild(int index)
        {
            // An index out of range throws ArgumentOutOfRangeException from the list here, where
            // Unity throws UnityException.
            return _children[index];
        }

        /// <summary>A direct child by name, or a descendant by a path of names such as "bg/Label".</summary>
        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform child in cur._children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (ReferenceEquals(next, null))
                {
                    return null;
                }
                cur = next;
            }
            return cur;
        }

        public int GetSiblingIndex()
        {
            // A root gives 0 here, while in Unity a root's sibling index is its place among its
            // scene's root objects.
            return ReferenceEquals(_parent, null) ? 0 : _parent._children.IndexOf(this);
        }

        public void SetAsLastSibling()
        {
            // A root is left where it is here, while Unity moves a root to the end of its scene's
            // root objects.
            if (!ReferenceEquals(_parent, null))
            {
                _parent._children.Remove(this);
                _parent._children.Add(this);
            }
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < _children.Count; i++)
            {
                yield return _children[i];
            }
        }

        // ---- pose ----

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return _localRotation; }
            set { _localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return _localRotation.eulerAngles; }
            set { _localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return ReferenceEquals(_parent, null) ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = ReferenceEquals(_parent, null) ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return ReferenceEquals(_parent, null) ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = ReferenceEquals(_parent, null) ? value : Inverse(_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        // Product of the scales up the chain (exact when no rotation mixes axes).
        internal Vector3 lossyScale
        {
            get { return ReferenceEquals(_parent, null) ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        /// <summary>Moves by the offset taken along this transform's own axes (Unity's default Space.Self).</summary>
        public void Translate(Vector3 translation)
        {
            position = position + rotation * translation;
        }

        /// <summary>A point in this transform's local space to world space.</summary>
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 inParent = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
            return ReferenceEquals(_parent, null) ? inParent : _parent.TransformPoint(inParent);
        }

        /// <summary>A world point to this transform's local space.</summary>
        public Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 inParent = ReferenceEquals(_parent, null) ? world : _parent.InverseTransformPoint(world);
            Vector3 r = Inverse(_localRotation) * (inParent - _localPosition);
            return new Vector3(Div(r.x, _localScale.x), Div(r.y, _localScale.y), Div(r.z, _localScale.z));
        }

        private static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n <= 0f)
            {
                return new Quaternion(0f, 0f, 0f, 1f);
            }
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        private static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        // ---- engine internals ----

        internal virtual void CopyPoseFrom(Transform src)
        {
            _localPosition = src._localPosition;
            _localRotation = src._localRotation;
            _localScale = src._localScale;
        }

        // AddComponent<RectTransform>() on an object with a plain Transform swaps it, keeping the place in the tree.
        internal void ReplaceWith(Transform t)
        {
            t.CopyPoseFrom(this);
            t._parent = _parent;
            if (!ReferenceEquals(_parent, null))
            {
                int i = _parent._children.IndexOf(this);
                _parent._children[i] = t;
            }
            foreach (Transform child in _children)
            {
                child._parent = t;
                t._children.Add(child);
            }
            _children.Clear();
            _parent = null;
            _gameObject.AttachTransform(t);
            destroyed = true;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        // The anchored position is kept as the local position (anchors at the parent's pivot).
        public Vector2 anchoredPosition
        {
            get { return new Vector2(_localPosition.x, _localPosition.y); }
            set { _localPosition = new Vector3(value.x, value.y, _localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        /// <summary>The local rectangle: size from sizeDelta, placed around the pivot.</summary>
        public Rect rect
        {
            // Anchors are not used here, so the size is sizeDelta alone; Unity adds (anchorMax -
            // anchorMin) times the parent's size, so the two agree only when anchorMin equals
            // anchorMax.
            get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
        }

        internal override void CopyPoseFrom(Transform src)
        {
            base.CopyPoseFrom(src);
            var r = src as RectTransform;
            if (r != null)
            {
                sizeDelta = r.sizeDelta;
                pivot = r.pivot;
                anchorMin = r.anchorMin;
                anchorMax = r.anchorMax;
            }
        }
    }
}
