// Stand-in for QFramework's EasyEvent and the unregister helpers (CustomUnRegister, UnRegisterWhenGameObjectDestroyed).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QFramework
{
    /// <summary>
    /// An event without arguments: Trigger calls every registered action.
    /// </summary>
    public class EasyEvent
    {
        private Action _onEvent;

        public IUnRegister Register(Action onEvent)
        {
            _onEvent += onEvent;
            return new CustomUnRegister(() => UnRegister(onEvent));
        }

        public void UnRegister(Action onEvent)
        {
            _onEvent -= onEvent;
        }

        public void Trigger()
        {
            _onEvent?.Invoke();
        }
    }

    /// <summary>
    /// An IUnRegister that runs the given action once.
    /// </summary>
    public class CustomUnRegister : IUnRegister
    {
        private Action _onUnRegister;

        public CustomUnRegister(Action onUnRegister)
        {
            _onUnRegister = onUnRegister;
        }

        public void UnRegister()
        {
            _onUnRegister?.Invoke();
            _onUnRegister = null;
        }
    }

    /// <summary>
    /// Added to a GameObject by UnRegisterWhenGameObjectDestroyed; runs the collected unregisters
    /// when the GameObject is destroyed.
    /// </summary>
    public class UnRegisterOnDestroyTrigger : MonoBehaviour
    {
        private readonly HashSet<IUnRegister> _unRegisters = new HashSet<IUnRegister>();

        public void AddUnRegister(IUnRegister unRegister)
        {
            _unRegisters.Add(unRegister);
        }

        private void OnDestroy()
        {
            foreach (var unRegister in _unRegisters)
            {
                unRegister.UnRegister();
            }
            _unRegisters.Clear();
        }
    }
}

// In the global namespace: several of the game's files call UnRegisterWhenGameObjectDestroyed without a
// using of QFramework.
public static class UnRegisterExtension
{
    public static QFramework.IUnRegister UnRegisterWhenGameObjectDestroyed(this QFramework.IUnRegister unRegister, GameObject gameObject)
    {
        var trigger = gameObject.GetComponent<QFramework.UnRegisterOnDestroyTrigger>();
        if (trigger == null)
        {
            trigger = gameObject.AddComponent<QFramework.UnRegisterOnDestroyTrigger>();
        }
        trigger.AddUnRegister(unRegister);
        return unRegister;
    }

    public static QFramework.IUnRegister UnRegisterWhenGameObjectDestroyed<T>(this QFramework.IUnRegister unRegister, T component)
        where T : Component
    {
        return unRegister.UnRegisterWhenGameObjectDestroyed(component.gameObject);
    }
}
