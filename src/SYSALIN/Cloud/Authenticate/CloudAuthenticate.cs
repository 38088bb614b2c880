/*
 * Tracks whether the player is signed in to Unity Gaming Services and runs the sign-in steps:
 * service initialization on Start, anonymous sign-in followed by a Vivox voice login, and a
 * ticket-based sign-in with a limited number of retries. Each assignment to the static
 * IsAuthenticated property raises OnAuthenticated or OnNotAuthenticated, so SignedIn, SignedOut,
 * SessionExpired and SignInFail reach subscribers through it. StartTryWithSteamLogIn stores the
 * ticket, resets the attempt counter and creates logInTask, then awaits it. TryLogIn, SignedIn and
 * SignInFail share those fields and are the ones that complete that task.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

//GENERAL SERVICES
using Unity.Services.Core;
using Unity.Services.Core.Environments;
using Unity.Services.Authentication;
using Unity.Services.Vivox;

using System.Runtime.CompilerServices;
using SYSALIN.Profile;
using DevelopmentData;

namespace SYSALIN.Cloud.Authenticate {

    public partial class CloudAuthenticate : MonoBehaviour
    {
        /// <summary>
        /// Every assignment raises exactly one of the two events, even when the value does not
        /// change. Writing the public isAuthenticated field directly changes the state without
        /// notifying anyone.
        /// </summary>
        public static bool IsAuthenticated
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => isAuthenticated;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                isAuthenticated = value;
                if (value)
                {
                    onAuthenticated?.Invoke();
                }
                else
                {
                    onNotAuthenticated?.Invoke();
                }
            }
        }
        
        public static bool isAuthenticated;

     
        private static Action onNotAuthenticated;
        public static event Action OnNotAuthenticated
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add => onNotAuthenticated += value;
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove => onNotAuthenticated -= value;
        }
        
        private static Action onAuthenticated;
        public static event Action OnAuthenticated
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add => onAuthenticated += value;
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove => onAuthenticated -= value;
        }

        [SerializeField] public VivoxSettings devVivoxSettings;
        [SerializeField] public VivoxSettings prodVivoxSettings;

        public string activeTicket;
        /// <summary>
        /// Remaining attempts for the current ticket login, reset to 6 by StartTryWithSteamLogIn
        /// and decremented before each try.
        /// </summary>
        public int signInAttempts;
        /// <summary>
        /// Completed once per login: true from SignedIn, or false when TryLogIn runs out of
        /// attempts or SignInFail gets an unlisted error code. TaskCompletionSource.SetResult
        /// throws if the task has already completed.
        /// </summary>
        public TaskCompletionSource<bool> logInTask;



        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Start()
        {
            SetUpServices();
        }

        /// <summary>
        /// Because this is async void, an initialization failure is logged and not rethrown, so
        /// Start and any other caller cannot await it or observe it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async void SetUpServices()
        {
            try
            {
                await UnityServices.InitializeAsync();
            }
            catch (ServicesInitializationException error)
            {
                Debug.LogError(error.Message);
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task SignInAnonymouslyAsync()
        {
            try
            {
                Debug.Log("Signing in anonymously...");

                await AuthenticationService.Instance.SignInAnonymouslyAsync();
            }
            catch (AuthenticationException e)
            {
                Debug.LogException(e); 
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }
        
        /// <summary>
        /// SignInAnonymouslyAsync catches its own exceptions, so the Vivox login below runs even
        /// when anonymous sign-in failed. Only Vivox errors reach this catch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async void SignInToCloud()
        {
            try
            {
                await SignInAnonymouslyAsync();



                await VivoxService.Instance.LoginAsync();



                if (VivoxService.Instance.IsLoggedIn)
                {
                    Debug.Log("Vivox Connection Successfull");
                }
                else
                {
                    Debug.LogError("Vivox VoiceChat Login Fail");
                }
            }

            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task StartTryWithSteamLogIn(string ticket)
        {
            activeTicket = ticket;
            // Trace: the first TryLogIn call lowers 6 to 5 and tries. Tries run at 5, 4, 3, 2 and
            // 1, and the sixth call reaches 0 and completes with false, so there are at most five
            // attempts.
            signInAttempts = 6;
            logInTask = new TaskCompletionSource<bool>();
            TryLogIn();

            await logInTask.Task;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TryLogIn()
        {
            signInAttempts--;
            if (signInAttempts < 1)
            {
                logInTask.SetResult(false);
                return;
            }
            
            SignInWithSteamAsync(activeTicket);
        }
        
        /// <summary>
        /// Marks the player as not authenticated, then ends the wait with false only for error
        /// codes outside the three listed. A null error leaves logInTask pending.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SignInFail(RequestFailedException error)
        {
            IsAuthenticated = false;

            if (error != null)
            {
                // Codes are compared by their enum name as a string, ignoring case. For these
                // three codes logInTask stays incomplete.
                if (string.Equals(error.ErrorCode.ToString(), "CannotFindUserFromSteamTicket",
                        StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(error.ErrorCode.ToString(), "ExchangeFailed",
                        StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(error.ErrorCode.ToString(), "SecurityMismatchError",
                        StringComparison.OrdinalIgnoreCase))
                {
                    //do nothing - just wait for the app to time out for a different reason.
                }
                else
                {
                    Debug.LogError(error);
                    Debug.LogError(error.ErrorCode);
                    logInTask.SetResult(false);
                }
            }
        }
        
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SessionExpired()
        {
            Debug.LogError("Session expired");
            IsAuthenticated = false;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SignedOut()
        {
            IsAuthenticated = false;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SignedIn()
        {
            Debug.Log("signed in");
            IsAuthenticated = true;
            // Needs the logInTask created by StartTryWithSteamLogIn. IsAuthenticated is set first,
            // so OnAuthenticated handlers run before SetResult releases the awaiting login.
            logInTask.SetResult(true);
        }
    }
}
