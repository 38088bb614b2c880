using System;
using System.Collections.Generic;
using CG.Client.Player;
using CG.Client.Player.Interactions;
using CG.GameLoopStateMachine;
using Photon.Pun;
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
        public LookStates LookState;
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

        public bool IsGameHost => PhotonNetwork.IsMasterClient;

        public PlayerManager LocalPlayerManager => GetComponent<PlayerManager>();

        public global::Photon.Realtime.Player p_photonPlayer => PhotonNetwork.LocalPlayer;

        public int GetPlayerNumber() => PhotonNetwork.LocalPlayer?.ActorNumber ?? 0;
    }

    /// <summary>
    /// The running game on this client: its local player and the game-state changes.
    /// </summary>
    public class ClientGame : Singleton<ClientGame>
    {
        readonly Dictionary<Delegate, EventSubscription> _ownSubscriptions = new Dictionary<Delegate, EventSubscription>();

        public LocalPlayer LocalPlayer => LocalPlayer.Instance;

        public ClientState CurrentPlayerState => GameLoopStateMachine.GameLoopStateMachine.CurrentState as ClientState;

        public void ChangeState(ClientState state) => GameLoopStateMachine.GameLoopStateMachine.ChangeState(state);

        /// <summary>
        /// Changes to the state unless it is current already; refused while the player is in no
        /// client state (outside the game).
        /// </summary>
        public bool TriggerStateChange(ClientState state)
        {
            if (CurrentPlayerState == state)
                return true;
            if (CurrentPlayerState == null)
                return false;
            ChangeState(state);
            return true;
        }

        /// <summary>
        /// Calls handler(previous, next) on each later game-state change; the subscription goes into
        /// listeners, whose Dispose ends it. Without listeners, a handler is subscribed once and
        /// stays until this game ends.
        /// </summary>
        public void OnGameStateChanged(Action<IState, IState> handler, AutoUnsubscribeCollection listeners = null)
        {
            if (listeners == null && _ownSubscriptions.ContainsKey(handler))
                return;
            var subscription = new EventSubscription(new EventListener(handler), new StateChanges());
            if (listeners == null)
                _ownSubscriptions[handler] = subscription;
            listeners?.Add(subscription);
        }

        void OnDestroy()
        {
            foreach (var subscription in _ownSubscriptions.Values)
                subscription.Unsubscribe();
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
