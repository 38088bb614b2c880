using System;
using System.Collections.Generic;

namespace CG
{
    /// <summary>
    /// A handler that an event source calls.
    /// </summary>
    public sealed class EventListener
    {
        public EventListener(Delegate handler) => Handler = handler;

        public Delegate Handler { get; }
    }

    public interface IEventSource
    {
        void Subscribe(EventListener listener);
        void Unsubscribe(EventListener listener);
    }

    /// <summary>
    /// A listener subscribed to a source until Unsubscribe.
    /// </summary>
    public sealed class EventSubscription
    {
        readonly EventListener _listener;
        readonly IEventSource _source;

        public EventSubscription(EventListener listener, IEventSource source)
        {
            _listener = listener;
            _source = source;
            source.Subscribe(listener);
        }

        public void Unsubscribe() => _source.Unsubscribe(_listener);
    }

    /// <summary>
    /// An event object raised with a value; its listeners take that value.
    /// </summary>
    public class DataEvent<T> : IEventSource
    {
        readonly List<EventListener> _listeners = new List<EventListener>();

        public void Subscribe(EventListener listener) => _listeners.Add(listener);
        public void Unsubscribe(EventListener listener) => _listeners.Remove(listener);

        public void Invoke(T data)
        {
            foreach (var listener in _listeners.ToArray())
                ((Action<T>)listener.Handler)(data);
        }
    }

    /// <summary>
    /// Subscriptions that are all ended together.
    /// </summary>
    public class AutoUnsubscribeCollection : IDisposable
    {
        readonly List<EventSubscription> _subscriptions = new List<EventSubscription>();

        public AutoUnsubscribeCollection Add(EventSubscription subscription)
        {
            _subscriptions.Add(subscription);
            return this;
        }

        public void UnsubscribeAll()
        {
            foreach (var subscription in _subscriptions)
                subscription.Unsubscribe();
            _subscriptions.Clear();
        }

        public void Dispose() => UnsubscribeAll();
    }
}
