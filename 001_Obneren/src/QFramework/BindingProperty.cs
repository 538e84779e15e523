/*
 * Observable value interfaces: readers get the value and add or remove change listeners, while
 * writers can also set it without raising the change event.
 */
namespace QFramework
{
    using System;
    using UnityEngine;


    public interface IReadonlyBindableProperty<T>
    {
        T Value { get; }

        IUnRegister RegisterWithInitValue(Action<T> action);

        void UnRegister(Action<T> onValueChanged);

        IUnRegister Register(Action<T> onValueChanged);
    }

    public interface IBindableProperty<T> : IReadonlyBindableProperty<T>
    {
        new T Value { get; set; }

        void SetValueWithoutEvent(T newValue);
    }
}
