// Stand-in for Unity's UI Toolkit events, panels, focus and scheduler (UnityEngine.UIElements).
// Not Unity's code: written from the game's calls. An event trickles down from the root, reaches
// its target, then bubbles up; scheduled items run once a frame, after LateUpdate.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UIElements
{
    public enum TrickleDown { NoTrickleDown, TrickleDown }
    public enum PickingMode { Position, Ignore }

    public delegate void EventCallback<in TEventType>(TEventType evt);

    public abstract class EventBase
    {
        internal virtual bool propagates => true;
    }

    public abstract class EventBase<T> : EventBase where T : EventBase<T>, new()
    {
        /// <summary>
        /// Each GetPooled call here makes a new event and keeps no pool, unlike Unity, which hands
        /// out pooled events that are disposed after use.
        /// </summary>
        public static T GetPooled() => new T();
    }

    public class ClickEvent : EventBase<ClickEvent> { }
    public class FocusInEvent : EventBase<FocusInEvent> { }
    public class FocusOutEvent : EventBase<FocusOutEvent> { }
    public class TransitionEndEvent : EventBase<TransitionEndEvent> { }
    public class AttachToPanelEvent : EventBase<AttachToPanelEvent> { internal override bool propagates => false; }

    public class ChangeEvent<T> : EventBase<ChangeEvent<T>>
    {
        public T newValue { get; private set; }
        /// <summary>
        /// This GetPooled takes only the new value, and the event has no previousValue, unlike
        /// Unity's ChangeEvent, whose GetPooled takes both the previous and the new value.
        /// </summary>
        public static ChangeEvent<T> GetPooled(T newValue) => new ChangeEvent<T> { newValue = newValue };
    }

    public abstract class CallbackEventHandler
    {
        readonly List<(Delegate callback, bool trickleDown, Type type, Action<EventBase> invoke)> _callbacks = new();

        // A callback already registered for the phase is not added again, as in Unity.
        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback, TrickleDown useTrickleDown = TrickleDown.NoTrickleDown) where TEventType : EventBase<TEventType>, new()
        {
            if (_callbacks.Exists(c => Equals(c.callback, callback) && c.trickleDown == (useTrickleDown == TrickleDown.TrickleDown))) return;
            _callbacks.Add((callback, useTrickleDown == TrickleDown.TrickleDown, typeof(TEventType), e => callback((TEventType)e)));
        }

        public void UnregisterCallback<TEventType>(EventCallback<TEventType> callback, TrickleDown useTrickleDown = TrickleDown.NoTrickleDown) where TEventType : EventBase<TEventType>, new()
        {
            int i = _callbacks.FindIndex(c => Equals(c.callback, callback) && c.trickleDown == (useTrickleDown == TrickleDown.TrickleDown));
            if (i >= 0) _callbacks.RemoveAt(i);
        }

        // Runs this element's callbacks for the event in registration order: the trickle-down ones,
        // the bubble-up ones, or both (null) at the target.
        internal void HandleEvent(EventBase e, bool? trickleDown)
        {
            foreach (var c in _callbacks.ToList())
                if (c.type == e.GetType() && (trickleDown == null || c.trickleDown == trickleDown)) c.invoke(e);
        }
    }

    public abstract class Focusable : CallbackEventHandler
    {
        public virtual FocusController focusController => null;
        /// <summary>
        /// Focus here moves the focus to any element in a panel without checking whether it can
        /// take focus, unlike Unity, whose Focus does nothing for an element that cannot.
        /// </summary>
        public void Focus() { if (focusController != null) focusController.focusedElement = this; }
        public void Blur() { if (focusController?.focusedElement == this) focusController.focusedElement = null; }
    }

    public class FocusController
    {
        Focusable _focused;

        // Settable, unlike Unity's: setting it moves the focus (FocusOutEvent, then FocusInEvent).
        public Focusable focusedElement
        {
            get => _focused;
            set
            {
                if (_focused == value) return;
                var old = _focused;
                _focused = value;
                (old as VisualElement)?.SendEvent(FocusOutEvent.GetPooled());
                (value as VisualElement)?.SendEvent(FocusInEvent.GetPooled());
            }
        }
    }

    public interface IPanel
    {
        FocusController focusController { get; }
    }

    class Panel : IPanel
    {
        internal UIDocument document;
        public FocusController focusController { get; } = new FocusController();
    }

    public partial class VisualElement : Focusable
    {
        bool _enabledSelf = true;
        Scheduler _scheduler;

        public IPanel panel { get; private set; }
        public PickingMode pickingMode { get; set; }
        public virtual VisualElement contentContainer => this;
        public IVisualElementScheduler schedule => _scheduler ??= new Scheduler(this);
        public override FocusController focusController => panel?.focusController;
        public bool enabledInHierarchy => _enabledSelf && (parent == null || parent.enabledInHierarchy);

        public void EnableInClassList(string className, bool enable)
        {
            if (enable) AddToClassList(className); else RemoveFromClassList(className);
        }

        public void SetEnabled(bool value)
        {
            _enabledSelf = value;
            EnableInClassList("unity-disabled", !value);
        }

        // Dispatches the event as the panel would; an element outside a panel gets none, and a
        // disabled or non-picking element gets no click. The host and tests use it to click.
        public void SendEvent(EventBase e)
        {
            if (panel == null || e is ClickEvent && (pickingMode == PickingMode.Ignore || !enabledInHierarchy)) return;
            var path = new List<VisualElement>();
            for (var p = parent; p != null && e.propagates; p = p.parent) path.Add(p);
            for (int i = path.Count - 1; i >= 0; i--) path[i].HandleEvent(e, true);
            HandleEvent(e, null);
            foreach (var p in path) p.HandleEvent(e, false);
        }

        internal void SetPanel(IPanel value)
        {
            if (panel == value) return;
            panel = value;
            if (value != null) SendEvent(AttachToPanelEvent.GetPooled());
            foreach (var child in Children().ToList()) child.SetPanel(value);
        }
    }

    public interface IVisualElementScheduler
    {
        IVisualElementScheduledItem Execute(Action timerUpdateEvent);
    }

    public interface IVisualElementScheduledItem
    {
        VisualElement element { get; }
        bool isActive { get; }
        void Resume();
        void Pause();
        IVisualElementScheduledItem StartingIn(long delayMs);
        IVisualElementScheduledItem Every(long intervalMs);
    }

    class Scheduler : IVisualElementScheduler
    {
        static readonly List<Item> _items = new();
        static long _now;
        readonly VisualElement _element;

        static Scheduler() => PlayerLoop.AfterLateUpdate += Tick;
        public Scheduler(VisualElement element) => _element = element;

        public IVisualElementScheduledItem Execute(Action timerUpdateEvent)
        {
            var item = new Item(_element, timerUpdateEvent);
            _items.Add(item);
            return item;
        }

        // Once a frame: the clock moves on by the frame's time and every active item that is due
        // and whose element is in a panel runs; a one-off item then ends. Items of a destroyed
        // document are dropped.
        static void Tick()
        {
            // The clock here is the sum of frame times, rounded to whole milliseconds, and moves
            // only once a frame, unlike Unity's scheduler, which reads the panel's real time.
            _now += (long)Math.Round(Time.deltaTime * 1000f);
            _items.RemoveAll(i => i.element.panel is Panel p && !p.document);
            foreach (var item in _items.ToList())
            {
                if (!item.isActive || item.element.panel == null || item.next > _now) continue;
                if (item.interval < 0) { item.isActive = false; _items.Remove(item); }
                else item.next = _now + item.interval;
                try { item.action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        class Item : IVisualElementScheduledItem
        {
            internal readonly Action action;
            internal long next = _now, delay, interval = -1;

            public Item(VisualElement element, Action action)
            {
                this.element = element;
                this.action = action;
            }

            public VisualElement element { get; }
            public bool isActive { get; internal set; } = true;
            public void Pause() => isActive = false;

            public void Resume()
            {
                if (isActive) return;
                isActive = true;
                next = _now + delay;
                if (!_items.Contains(this)) _items.Add(this);
            }

            public IVisualElementScheduledItem StartingIn(long delayMs)
            {
                delay = delayMs;
                next = _now + delayMs;
                return this;
            }

            public IVisualElementScheduledItem Every(long intervalMs)
            {
                interval = intervalMs;
                return this;
            }
        }
    }
}
