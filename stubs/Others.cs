// Stand-ins for the smaller outside packages the game names (FMOD for Unity and others). Not the
// vendors' code: only what the game's files use.
using System;

namespace FMODUnity
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EventRefAttribute : UnityEngine.PropertyAttribute { }
}

namespace Cinemachine { }
namespace Kino { }
namespace DG.Tweening { }

namespace TMPro { }

namespace DapperDino.UMT.Lobby.Networking { }

namespace RSG
{
    public enum PromiseState { Pending, Rejected, Resolved }

    public interface IPromise
    {
        PromiseState CurState { get; }
        IPromise Catch(Action<Exception> onRejected);
    }

    // A promise without a value: settled once, by Resolve or Reject; handlers added later still run.
    public class Promise : IPromise
    {
        Action<Exception> _rejected;
        Exception _error;

        public PromiseState CurState { get; private set; }

        public static IPromise Rejected(Exception ex)
        {
            var promise = new Promise();
            promise.Reject(ex);
            return promise;
        }

        public void Resolve() => Settle(PromiseState.Resolved, null);
        public void Reject(Exception ex) => Settle(PromiseState.Rejected, ex);

        void Settle(PromiseState state, Exception error)
        {
            if (CurState != PromiseState.Pending)
                throw new InvalidOperationException("The promise is already " + CurState + ".");
            CurState = state;
            _error = error;
            if (error != null) _rejected?.Invoke(error);
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            if (CurState == PromiseState.Rejected) onRejected(_error); else _rejected += onRejected;
            return this;
        }
    }
}
