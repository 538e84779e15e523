// Stand-in for UnityEngine.Events (Unity engine API): UnityAction delegates and UnityEvent listener lists.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Keeps the listeners added at run time, in the order they were added.</summary>
    [System.Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<System.Delegate> listeners = new List<System.Delegate>();

        protected void AddDelegate(System.Delegate call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        // A listener added or removed while the event runs takes effect from the next Invoke.
        protected System.Delegate[] Snapshot()
        {
            return listeners.ToArray();
        }
    }

    [System.Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddDelegate(call);
        }

        public void Invoke()
        {
            foreach (var d in Snapshot())
            {
                ((UnityAction)d)();
            }
        }
    }

    [System.Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddDelegate(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (var d in Snapshot())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }
}
