// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine API): owner object, enabled, coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;

        // Blank GameObjects made for this component's fields (see Placeholders).
        internal readonly List<GameObject> ownedPlaceholders = new List<GameObject>();

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public Transform transform
        {
            get { return ReferenceEquals(_gameObject, null) ? null : _gameObject._transform; }
        }

        internal override string GetName()
        {
            return ReferenceEquals(_gameObject, null) ? base.GetName() : _gameObject.name;
        }

        internal override void SetName(string value)
        {
            if (ReferenceEquals(_gameObject, null))
            {
                base.SetName(value);
            }
            else
            {
                _gameObject.name = value;
            }
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public bool TryGetComponent<T>(out T component)
        {
            return _gameObject.TryGetComponent(out component);
        }

        public T GetComponentInParent<T>()
        {
            return _gameObject.GetComponentInParent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return _gameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return _gameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                var mb = this as MonoBehaviour;
                if (mb != null)
                {
                    EngineLoop.EnabledChanged(mb);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        // Lifecycle state kept by EngineLoop.
        internal bool awoken;
        internal bool started;
        internal bool live; // OnEnable was called and OnDisable not yet

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutines.Start(this, routine);
        }

        /// <summary>
        /// Only the Coroutine form exists here. Unity's StopCoroutine also takes the IEnumerator or
        /// the method name, and its StartCoroutine also takes a method name.
        /// </summary>
        public void StopCoroutine(Coroutine routine)
        {
            Coroutines.Stop(this, routine);
        }

        public void StopAllCoroutines()
        {
            Coroutines.StopAll(this);
        }
    }
}
