using System;
using CG.Client.Player.Interactions;
using ToolClasses;
using UnityEngine;

namespace CG.Client
{
    /// <summary>
    /// The player on this machine. It has loaded once it has started; OnLoaded callbacks run then.
    /// </summary>
    public class LocalPlayer : Singleton<LocalPlayer>
    {
        public StaticEnumerations.PlayerType Type;
        public Clonetube ActiveClonetube;
        Action _onLoaded;

        public bool OnLoadedChecked { get; private set; }

        public event Action<InteractionMode> InteractionModeChanged;

        public void Start()
        {
            var loaded = _onLoaded;
            _onLoaded = null;
            loaded?.Invoke();
            OnLoadedChecked = true;
        }

        public void OnLoaded(Action callback)
        {
            if (OnLoadedChecked)
                callback();
            else
                _onLoaded += callback;
        }

        public void SetInteractionMode(InteractionMode mode) => InteractionModeChanged?.Invoke(mode);
    }

    /// <summary>
    /// The running game on this client: its local player and the game-state changes.
    /// </summary>
    public class ClientGame : Singleton<ClientGame>
    {
        public LocalPlayer LocalPlayer => LocalPlayer.Instance;

        /// <summary>
        /// Calls handler(previous, next) on each later game-state change; the subscription goes into
        /// listeners, whose Dispose ends it.
        /// </summary>
        public void OnGameStateChanged(Action<GameLoopStateMachine.IState, GameLoopStateMachine.IState> handler, AutoUnsubscribeCollection listeners = null)
        {
            var subscription = new EventSubscription(new EventListener(handler), new StateChanges());
            listeners?.Add(subscription);
        }

        class StateChanges : IEventSource
        {
            public void Subscribe(EventListener listener) =>
                GameLoopStateMachine.GameLoopStateMachine.StateChanged += (Action<GameLoopStateMachine.IState, GameLoopStateMachine.IState>)listener.Handler;

            public void Unsubscribe(EventListener listener) =>
                GameLoopStateMachine.GameLoopStateMachine.StateChanged -= (Action<GameLoopStateMachine.IState, GameLoopStateMachine.IState>)listener.Handler;
        }
    }
}
