// Stand-in for QFramework's BindableProperty<T>: a value that calls its listeners when it changes.
using System;
using System.Collections.Generic;

namespace QFramework
{
    public class BindableProperty<T> : IBindableProperty<T>
    {
        private T _value;
        private Action<T> _onValueChanged;

        public BindableProperty(T defaultValue = default)
        {
            _value = defaultValue;
        }

        public T Value
        {
            get { return _value; }
            set
            {
                // Setting the same value again tells nobody.
                if (EqualityComparer<T>.Default.Equals(value, _value))
                {
                    return;
                }
                _value = value;
                _onValueChanged?.Invoke(value);
            }
        }

        public void SetValueWithoutEvent(T newValue)
        {
            _value = newValue;
        }

        public IUnRegister Register(Action<T> onValueChanged)
        {
            _onValueChanged += onValueChanged;
            return new CustomUnRegister(() => UnRegister(onValueChanged));
        }

        public IUnRegister RegisterWithInitValue(Action<T> onValueChanged)
        {
            onValueChanged(_value);
            return Register(onValueChanged);
        }

        public void UnRegister(Action<T> onValueChanged)
        {
            _onValueChanged -= onValueChanged;
        }

        public static implicit operator T(BindableProperty<T> property)
        {
            return property.Value;
        }

        public override string ToString()
        {
            return _value == null ? string.Empty : _value.ToString();
        }
    }
}
