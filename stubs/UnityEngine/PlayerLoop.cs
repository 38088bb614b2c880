// Stand-in for Unity's player loop and coroutines. Not Unity's code: one static call,
// PlayerLoop.RunFrame(), runs one frame (scene load, Start, Update, coroutines, LateUpdate, the UI
// scheduler, end of frame) and advances Time by a fixed step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static readonly List<Behaviour> Behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        // Work that another stand-in runs once a frame after LateUpdate (the UI scheduler, queued
        // service answers).
        internal static event Action AfterLateUpdate;

        internal static void Register(Behaviour b)
        {
            if (!Behaviours.Contains(b)) Behaviours.Add(b);
        }

        public static void RunFrame()
        {
            Time.frameCount++;
            SceneManagement.SceneManager.CompletePendingLoad();
            foreach (var b in Behaviours.ToList())
            {
                if (b.started || !b.isActiveAndEnabled) continue;
                b.started = true;
                if (b.SendMessageInternal("Start") is IEnumerator routine && b is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            Send("Update");
            foreach (var co in Coroutines.ToList()) co.Step(false);
            Send("LateUpdate");
            AfterLateUpdate?.Invoke();
            foreach (var co in Coroutines.ToList()) co.Step(true);
            Behaviours.RemoveAll(b => b.destroyed);
        }

        static void Send(string message)
        {
            foreach (var b in Behaviours.ToList())
                if (b.started && b.isActiveAndEnabled) b.SendMessageInternal(message);
        }

        // For the host between scenes or tests: destroys every live object and clears the loop.
        public static void Reset()
        {
            foreach (var o in Object.Live.ToList())
                if (o is GameObject || o is ScriptableObject) Object.Destroy(o);
            Object.Live.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
        }
    }

    public static class Time
    {
        public static float deltaTime = 1f / 60f;
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) => _predicate = predicate;
        public override bool keepWaiting => !_predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        object _wait;
        int _resumedFrame = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            _stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            PlayerLoop.Coroutines.Remove(this);
        }

        // Runs the routine up to its next yield, unless what it waits for is not yet over.
        internal void Step(bool endOfFrame)
        {
            if (done) return;
            if (owner.destroyed) { Stop(); return; }
            if (_wait is WaitForEndOfFrame ? !endOfFrame : endOfFrame || _resumedFrame == Time.frameCount) return;
            if (_wait is Coroutine inner && !inner.done) return;
            _wait = null;
            _resumedFrame = Time.frameCount;
            while (_stack.Count > 0)
            {
                var routine = _stack.Peek();
                bool more;
                // As Unity does, a throwing coroutine is logged and stopped; the frame goes on.
                try { more = routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (!more) { _stack.Pop(); continue; }
                var current = routine.Current;
                if (current is IEnumerator nested) { _stack.Push(nested); continue; }
                if (current is Coroutine co && co.done) continue;
                if (done) return;
                _wait = current;
                return;
            }
            Stop();
        }
    }
}
