using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CG.GameLoopStateMachine
{
    public interface IState
    {
        void OnEnter(IState previousState);
        void UpdateState();
    }

    /// <summary>
    /// The game loop: the current game state, its change event, and calls queued for the next frame.
    /// It is driven once a frame by a driver object that it creates when first needed.
    /// </summary>
    public static class GameLoopStateMachine
    {
        static readonly Queue<Action> _oneShotCalls = new Queue<Action>();
        static Driver _driver;

        public static IState CurrentState { get; private set; }

        public static event Action<IState, IState> StateChanged;

        public static bool IsMainMenu => SceneManager.GetActiveScene().name == SceneNames.MainMenu;

        public static void ChangeState(IState newState)
        {
            var previous = CurrentState;
            CurrentState = newState;
            newState?.OnEnter(previous);
            StateChanged?.Invoke(previous, newState);
            Drive();
        }

        /// <summary>
        /// Runs the action once on the next frame, outside the caller's context.
        /// </summary>
        public static void InvokeOneShotCall(Action call)
        {
            _oneShotCalls.Enqueue(call);
            Drive();
        }

        static void Drive()
        {
            if (_driver == null)
                _driver = new GameObject("GameLoopStateMachine").AddComponent<Driver>();
        }

        public static void Update()
        {
            for (int count = _oneShotCalls.Count; count > 0; count--)
                _oneShotCalls.Dequeue()?.Invoke();
            CurrentState?.UpdateState();
        }

        class Driver : MonoBehaviour
        {
            void Update() => GameLoopStateMachine.Update();
        }
    }
}
