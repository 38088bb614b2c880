// Stand-in for Unity Gaming Services (Core, Authentication, Vivox, CloudSave). Not Unity's code:
// written from the game's calls. It keeps the state a single client sees in memory and answers
// each request at the end of the next frame (PlayerLoop.RunFrame), as the network would.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Services.Authentication;
using Unity.Services.CloudCode;
using Unity.Services.Vivox;
using UnityEngine;

namespace Unity.Services.Core
{
    public enum RequestErrorCode
    {
        Unknown,
        ServiceUnavailable,
        ClientInvalidUserState,
        CannotFindUserFromSteamTicket,
        ExchangeFailed,
        SecurityMismatchError
    }

    public class RequestFailedException : Exception
    {
        public RequestFailedException(RequestErrorCode errorCode, string message) : base(message) => ErrorCode = errorCode;

        public RequestErrorCode ErrorCode { get; }
    }

    public class ServicesInitializationException : Exception
    {
        public ServicesInitializationException(string message) : base(message) { }
    }

    public static class UnityServices
    {
        static List<Action> _pending = new List<Action>();
        internal static bool initialized;

        // Host-facing: the project's cloud id, as the project settings would give it.
        public static string ProjectId;

        static UnityServices() => PlayerLoop.AfterLateUpdate += () =>
        {
            var answers = _pending;
            _pending = new List<Action>();
            foreach (var answer in answers) answer();
        };

        public static Task InitializeAsync() => Answer(() =>
        {
            if (string.IsNullOrEmpty(ProjectId)) throw new ServicesInitializationException("No cloud project id is set for this project.");
            return initialized = true;
        });

        // Host-facing, between tests: forgets the sign-in, voice login, cloud data and pending answers.
        public static void Reset()
        {
            _pending.Clear();
            initialized = false;
            AuthenticationService.Instance = new AuthenticationServiceInstance();
            VivoxService.Instance = new VivoxServiceInstance();
            CloudCodeService.Clear();
        }

        // Runs the work when the answer arrives (the end of the next frame) and completes the task with it.
        internal static Task<T> Answer<T>(Func<T> work)
        {
            var answer = new TaskCompletionSource<T>();
            _pending.Add(() =>
            {
                T result;
                try { result = work(); }
                catch (Exception e) { answer.SetException(e); return; }
                answer.SetResult(result);
            });
            return answer.Task;
        }

        internal static void Raise(Action handlers)
        {
            try { handlers?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}

namespace Unity.Services.Core.Environments { }

namespace Unity.Services.CloudSave { }

namespace Unity.Services.Authentication
{
    using Unity.Services.Core;

    public class AuthenticationException : RequestFailedException
    {
        public AuthenticationException(RequestErrorCode errorCode, string message) : base(errorCode, message) { }
    }

    public static class AuthenticationService
    {
        public static AuthenticationServiceInstance Instance { get; internal set; } = new AuthenticationServiceInstance();
    }

    public class AuthenticationServiceInstance
    {
        readonly Dictionary<string, RequestErrorCode> _rejectedTickets = new Dictionary<string, RequestErrorCode>();

        public event Action SignedIn;
        public event Action<RequestFailedException> SignInFailed;
        public event Action SignedOut;
        public event Action Expired;

        public bool IsSignedIn { get; private set; }

        public Task SignInAnonymouslyAsync() => SignIn(null);

        public Task SignInWithSteamAsync(string sessionTicket, string identity) => SignIn(sessionTicket);

        Task SignIn(string steamTicket) => UnityServices.Answer(() =>
        {
            var error = !UnityServices.initialized
                ? new AuthenticationException(RequestErrorCode.ClientInvalidUserState, "Unity Services are not initialized.")
                : steamTicket != null && _rejectedTickets.TryGetValue(steamTicket, out var code)
                    ? new AuthenticationException(code, "The Steam ticket was rejected.")
                    : null;
            if (error != null)
            {
                var failed = SignInFailed;
                UnityServices.Raise(() => failed?.Invoke(error));
                throw error;
            }
            IsSignedIn = true;
            UnityServices.Raise(SignedIn);
            return true;
        });

        public void SignOut()
        {
            IsSignedIn = false;
            UnityServices.Raise(SignedOut);
        }

        // Host-facing: the server rejects this Steam ticket with the given code.
        public void RejectTicket(string sessionTicket, RequestErrorCode code) => _rejectedTickets[sessionTicket] = code;

        // Host-facing: the server ends the session.
        public void ExpireSession()
        {
            IsSignedIn = false;
            UnityServices.Raise(Expired);
        }
    }
}

namespace Unity.Services.Vivox
{
    using Unity.Services.Core;

    public static class VivoxService
    {
        public static VivoxServiceInstance Instance { get; internal set; } = new VivoxServiceInstance();
    }

    public class VivoxServiceInstance
    {
        public bool IsLoggedIn { get; private set; }

        // Voice login succeeds only for a signed-in player.
        public Task LoginAsync() => UnityServices.Answer(() => IsLoggedIn = AuthenticationService.Instance.IsSignedIn);
    }
}
