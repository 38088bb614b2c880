using System;
using System.Collections.Generic;
using UnityEngine.UIElements;

namespace UI.Core
{
    /// <summary>
    /// A value that reports its changes; labels bound to it are refreshed by
    /// NotifyVisualElementObservers, not by the change itself.
    /// </summary>
    public class EventVariable<T>
    {
        T _value;
        readonly List<Action> _observers = new List<Action>();

        public event Action<T> OnValueChanged;

        public EventVariable() { }
        public EventVariable(T value) => _value = value;

        public T Value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value)) return;
                _value = value;
                OnValueChanged?.Invoke(value);
            }
        }

        public void NotifyVisualElementObservers()
        {
            foreach (var observer in _observers.ToArray())
                observer();
        }

        public void Observe(Action observer) => _observers.Add(observer);
    }

    /// <summary>
    /// Builds a label's text from two variables: From(a, select).WithPair(b => From(b, select)).Format(f).
    /// The label is rewritten whenever either variable notifies its observers.
    /// </summary>
    public class BindingBuilder
    {
        public ValueBinding<TV> From<TS, TV>(EventVariable<TS> source, Func<TS, TV> select) =>
            new ValueBinding<TV>(() => select(source.Value), source.Observe);
    }

    public class ValueBinding<T>
    {
        public readonly Func<T> Read;
        public readonly Action<Action> Observe;

        public ValueBinding(Func<T> read, Action<Action> observe)
        {
            Read = read;
            Observe = observe;
        }

        public PairBinding<T, T2> WithPair<T2>(Func<BindingBuilder, ValueBinding<T2>> pair) => new PairBinding<T, T2>(this, pair(new BindingBuilder()));
    }

    public class PairBinding<T1, T2>
    {
        readonly ValueBinding<T1> _first;
        readonly ValueBinding<T2> _second;

        public PairBinding(ValueBinding<T1> first, ValueBinding<T2> second)
        {
            _first = first;
            _second = second;
        }

        public FormattedBinding Format(Func<T1, T2, string> format) =>
            new FormattedBinding(() => format(_first.Read(), _second.Read()), observer => { _first.Observe(observer); _second.Observe(observer); });
    }

    public class FormattedBinding
    {
        public readonly Func<string> Text;
        public readonly Action<Action> Observe;

        public FormattedBinding(Func<string> text, Action<Action> observe)
        {
            Text = text;
            Observe = observe;
        }
    }

    public static class VisualElementExtensions
    {
        public static void SetFormattedBinding(this TextElement label, Func<BindingBuilder, FormattedBinding> build)
        {
            var binding = build(new BindingBuilder());
            binding.Observe(() => label.text = binding.Text());
        }

        /// <summary>
        /// Runs the action once the owner, when it is an element, is attached to a panel: at once if
        /// it already is or if the owner is not an element.
        /// </summary>
        public static void RunOnceVEAttached(this object owner, Action action)
        {
            if (owner is VisualElement element && element.panel == null)
            {
                EventCallback<AttachToPanelEvent> callback = null;
                callback = _ =>
                {
                    element.UnregisterCallback(callback);
                    action();
                };
                element.RegisterCallback(callback);
                return;
            }
            action();
        }
    }
}
