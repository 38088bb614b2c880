using System;
using Unity.Services.Authentication;
using Unity.Services.Core;
using UnityEngine;

namespace SYSALIN.Cloud.Authenticate
{
    public partial class CloudAuthenticate
    {
        bool _authEventsHooked;

        /// <summary>
        /// One Steam sign-in attempt; its outcome arrives through SignedIn or SignInFail. While the
        /// login is unresolved after a failure, the next attempt is made.
        /// </summary>
        public async void SignInWithSteamAsync(string ticket)
        {
            try
            {
                HookAuthEvents();
                await AuthenticationService.Instance.SignInWithSteamAsync(ticket, "unityauthenticationservice");
            }
            catch (Exception e)
            {
                if (e is not RequestFailedException)
                {
                    Debug.LogException(e);
                }
                if (!logInTask.Task.IsCompleted)
                {
                    TryLogIn();
                }
            }
        }

        // Once per component, so that one sign-in never resolves the login twice.
        void HookAuthEvents()
        {
            if (_authEventsHooked)
            {
                return;
            }
            var auth = AuthenticationService.Instance;
            auth.SignedIn += SignedIn;
            auth.SignInFailed += SignInFail;
            auth.Expired += SessionExpired;
            auth.SignedOut += SignedOut;
            _authEventsHooked = true;
        }

        // The service outlives a scene; a destroyed component must not answer its events.
        void OnDestroy()
        {
            var auth = AuthenticationService.Instance;
            auth.SignedIn -= SignedIn;
            auth.SignInFailed -= SignInFail;
            auth.Expired -= SessionExpired;
            auth.SignedOut -= SignedOut;
        }
    }
}
