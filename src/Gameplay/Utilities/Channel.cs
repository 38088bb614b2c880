using System;
using System.Collections.Generic;

namespace Gameplay.Utilities
{
    /// <summary>
    /// A value broadcast to every registered listener, in registration order.
    /// </summary>
    public class Channel<T>
    {
        readonly List<Action<T>> _listeners = new List<Action<T>>();

        public void Register(Action<T> listener) => _listeners.Add(listener);
        public void Unregister(Action<T> listener) => _listeners.Remove(listener);
        public void ClearAll() => _listeners.Clear();

        public void Invoke(T value)
        {
            foreach (var listener in _listeners.ToArray())
                listener(value);
        }
    }

    /// <summary>
    /// A percentage a source adds to (positive) or takes from (negative) a value.
    /// </summary>
    [Serializable]
    public class FloatModifier
    {
        public string Source;
        public float Value;
    }
}
