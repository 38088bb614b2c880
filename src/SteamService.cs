/*
 * Wraps Steamworks for lobbies, invites, the gamepad text keyboard, stats, achievements and rich
 * presence, as a singleton. Start registers the Steam callbacks and hooks scene and game-state
 * changes. An invite records a pending lobby in JoiningGame and joinGameId. Each scene change into
 * the main menu, and each game-state change, pumps Steam callbacks and clears the pending join
 * once that lobby is the current one. Lobby creation is tracked by a promise that OnLobbyCreated
 * settles. Stat writes are serialized so only one StoreStats runs at a time.
 */
using DapperDino.UMT.Lobby.Networking;
using PlayFab;
using PlayFab.ClientModels;
using RSG;
using Steamworks;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using ToolClasses;
using UnityEngine;
using UnityEngine.InputSystem;

public class SteamService : Singleton<SteamService>
{
    public GameObject steamInvitePrefab;
    /// <summary>
    /// The single outstanding lobby-creation request. OnLobbyCreated resolves or rejects it, then
    /// clears it.
    /// </summary>
    public Promise createLobbyPromise;
    public Action<string> VirtualKeyboardTextInputted;

    // Callbacks
    protected Callback<LobbyInvite_t> lobbyInviteCallback;
    protected Callback<LobbyEnter_t> lobbyJoinedCallback;
    protected Callback<LobbyCreated_t> onLobbyCreatedCallback;
    protected Callback<GameLobbyJoinRequested_t> onJoinLobbyRequestedCallback;
    protected Callback<GameOverlayActivated_t> onGameOverlayActivatedCallback;
    protected Callback<GamepadTextInputDismissed_t> onGamepadInputDismissedCallback;
    protected Callback<UserStatsStored_t> onUserStatsStoredCallback;
    protected Callback<UserAchievementStored_t> onUserAchievementStoredCallback;
    protected Callback<UserStatsReceived_t> onUserStatsReceivedCallback;

    /// <summary>
    /// Set whenever a lobby is entered, and reset to ID 0 when leaving.
    /// </summary>
    public CSteamID _currentLobbyId = new();

    public Action WaitInvite;
    /// <summary>
    /// The pending-invite pair: set by OnLobbyInvite, cleared by LobbyLoggedIn(true). A joinGameId
    /// of 0 means nothing is pending.
    /// </summary>
    public bool JoiningGame;
    public ulong joinGameId;
    public bool joinGameChecked;
    /// <summary>
    /// Created lazily by ValidateStat; holds stat IDs whose leaderboard score differed from the
    /// reported value.
    /// </summary>
    public List<string> mismatchedStatIds;
    public Dictionary<string, int> statsToValidate;
    public bool fetchingStats;
    public Action<string> _textCompleted;
    /// <summary>
    /// Store serialization: while one store is in flight, any further requests collapse into a
    /// single follow-up store.
    /// </summary>
    public bool statStoreInProgress;
    public bool extraStatStoreRequested;

    public CSteamID CurrentLobbyId => _currentLobbyId;

    public void Start()
    {
        // The callback objects are kept in fields so they stay referenced for the service's
        // lifetime.
        lobbyInviteCallback = Callback<LobbyInvite_t>.Create(OnLobbyInvite);
        lobbyJoinedCallback = Callback<LobbyEnter_t>.Create(OnLobbyEntered);
        onLobbyCreatedCallback = Callback<LobbyCreated_t>.Create(OnLobbyCreated);
        onJoinLobbyRequestedCallback = Callback<GameLobbyJoinRequested_t>.Create(OnRequestJoinLobby);
        onGameOverlayActivatedCallback = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
        onGamepadInputDismissedCallback = Callback<GamepadTextInputDismissed_t>.Create(OnGamepadInputDismissed);
        onUserStatsStoredCallback = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
        onUserAchievementStoredCallback = Callback<UserAchievementStored_t>.Create(OnUserAchievementStored);
        onUserStatsReceivedCallback = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        UnityEngine.SceneManagement.SceneManager.activeSceneChanged += OnSceneChanged;
        CG.GameLoopStateMachine.GameLoopStateMachine.StateChanged += OnGameStateChanged;
    }

    public void OnDestroy()
    {
        UnityEngine.SceneManagement.SceneManager.activeSceneChanged -= OnSceneChanged;
        CG.GameLoopStateMachine.GameLoopStateMachine.StateChanged -= OnGameStateChanged;
        // SteamManager is disposed only when it finished initializing.
        if(SteamManager.Initialized)
        {
            SteamManager.Instance.Dispose();
        }
    }

    public bool IsSteamRunning() => SteamAPI.IsSteamRunning();

    public void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
    {
        Debug.LogError("Game Overlay Activated " + (pCallback.m_bActive == 1));
    }

    public bool IsSteamInBigPictureMode()
    {
        // Uses screen width as a heuristic: a 2560-pixel-wide resolution counts as Big Picture,
        // while 1920 does not.
        return Screen.currentResolution.width > 2000;
    }

    public void SetVirtualKeyboardEnabled(string existingText, Action<string> textCompleted)
    {
        // Only one completion handler is kept; a second call before the first is dismissed
        // replaces it. The 22 passed to Steam is the maximum character count.
        _textCompleted = textCompleted;
        SteamUtils.ShowGamepadTextInput(EGamepadTextInputMode.k_EGamepadTextInputModeNormal, EGamepadTextInputLineMode.k_EGamepadTextInputLineModeSingleLine, "Type text to save    ", 22, existingText);
    }

    public void OnGamepadInputDismissed(GamepadTextInputDismissed_t callbackData)
    {
        // A cancelled input reaches no handler; a submitted one hands on Steam's text, up to 999
        // bytes.
        if (!callbackData.m_bSubmitted)
            return;
        SteamUtils.GetEnteredGamepadTextInput(out string pchText, 999);

        _textCompleted?.Invoke(pchText);
    }

    public bool IsMainMenu() => CG.GameLoopStateMachine.GameLoopStateMachine.IsMainMenu;

    public void CheckIfJoinOtherLobby()
    {
        if (!SteamManager.Initialized)
        {
            Debug.Log("[Steam] Check If Join Other Lobby failed as steam is not currently running!");
            return;
        }


        // Pending Steam callbacks are pumped first, so a LobbyEnter that has just arrived can
        // update the current lobby ID before the comparison.
        SteamAPI.RunCallbacks();

        // JoiningGame is set by OnLobbyInvite. The join counts as completed only once the invited
        // lobby is the current one, so a pending invite survives the trip to the main menu.
        bool completed = JoiningGame && (ulong)CurrentLobbyId == joinGameId;

        if (!completed)
        {
            Debug.LogWarning($"[Steam] Check If Join Other Lobby failed as {(JoiningGame ? "None" : "Game is joinable")} " +
                $"and lobby is {joinGameId}, diff: {(ulong)CurrentLobbyId - joinGameId}");
            return;
        }

        // The invited lobby has been entered, so the pending join is cleared.
        LobbyLoggedIn(true);
    }

    public void LobbyLoggedIn(bool loggedIn)
    {
        // True only clears the pending join state; false leaves the current lobby and resets its
        // ID to 0.
        if (loggedIn)
        {
            Debug.Log("[StGame] Resetting / Enabling Lobby!");
            JoiningGame = false;
            joinGameId = 0;
        }
        else
        {
            Debug.LogWarning("[Steam] Logged Out - Removing From Lobby!");
            SteamMatchmaking.LeaveLobby(_currentLobbyId);
            _currentLobbyId = new CSteamID(0);
        }
    }

    public void OnRequestJoinLobby(GameLobbyJoinRequested_t param)
    {
        // Join requests from Steam are followed directly; OnLobbyEntered then records the lobby.
        SteamMatchmaking.JoinLobby(param.m_steamIDLobby);
    }

    public IPromise CreateLobby()
    {
        if (SteamManager.Initialized)
        {
            // A friends-only lobby for up to four members.
            const ELobbyType lobbyState = ELobbyType.k_ELobbyTypeFriendsOnly;
            const int maxNumberOfPlayers = 4;
            SteamMatchmaking.CreateLobby(lobbyState, maxNumberOfPlayers);

            // Any earlier unsettled promise is rejected, so its waiters are not left hanging; only
            // the newest promise is settled by OnLobbyCreated.
            if (createLobbyPromise is not null)
            {
                createLobbyPromise.Reject(new Exception("Stale PlayFab Login!"));
            }

            createLobbyPromise = new Promise();
            return createLobbyPromise;
        }

        Debug.LogError("Cant Create Lobby: Steam is not initialized");
        return Promise.Rejected(new Exception("Cant Create Lobby: Steam is not initialized"));
    }

    public void OnLobbyCreated(LobbyCreated_t param)
    {
        // A result with no pending promise is only logged.
        if (createLobbyPromise is null)
        {
            Debug.LogError($"[ Thrown EXCEPTION ] Create Lobby Response: {param.m_eResult}");
            return;
        }

        // On failure, the promise is rejected with the EResult name. Either way it is cleared, so
        // the next CreateLobby starts fresh.
        if(param.m_eResult != EResult.k_EResultOK)
        {
            Debug.LogError("Creating Lobby failed: " + param.m_eResult);
            createLobbyPromise.Reject(new Exception(param.m_eResult.ToString()));
            createLobbyPromise = null;

            return;
        }

        createLobbyPromise.Resolve();
        createLobbyPromise = null;
    }

    public void Invite(CSteamID steamId)
    {
        SteamMatchmaking.InviteUserToLobby(_currentLobbyId, steamId);
    }

    public void OnLobbyInvite(LobbyInvite_t param)
    {
        var userID = new CSteamID(param.m_ulSteamIDUser);

        string text = "[Steam Invite] Lobby Invite from " + userID + ".";

        var lobbyId = new CSteamID(param.m_ulSteamIDLobby);

        // Marks the invite as pending; CheckIfJoinOtherLobby and OnLobbyEntered compare later
        // lobby changes against it.
        JoiningGame = true;
        joinGameId = param.m_ulSteamIDLobby;
        text += $"Player is subscribed to sent lobby ( " + param.m_ulSteamIDLobby + " ) workedout code: " + lobbyId;
        Debug.Log(text);

        ShowInvite(userID, lobbyId);

        // In the main menu, only a Steam Deck reloads the main menu. Elsewhere the game always
        // returns to it, and a Steam Deck passes the same arguments used in the main-menu case.
        if(UnityEngine.SceneManagement.SceneUtility.GetBuildIndexByScenePath(SceneNames.MainMenu) == UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex)
        {
            if(SteamUtils.IsSteamRunningOnSteamDeck())
                SceneManager.Instance.GoToMainMenu(false, true);
        }
        else
        {
            if (SteamUtils.IsSteamRunningOnSteamDeck()) 
                SceneManager.Instance.GoToMainMenu(false, true);
            else
                SceneManager.Instance.GoToMainMenu();
        }
    }

    public void OnLobbyEntered(LobbyEnter_t param)
    {
        // The lobby is recorded for every entry, but a pending join is completed only when an
        // invite is outstanding.
        _currentLobbyId = new CSteamID(param.m_ulSteamIDLobby);
        if (JoiningGame == false)
            return;

        LobbyLoggedIn(true);
    }

    public List<CSteamID> GetMembers()
    {
        List<CSteamID> members = new();
        // Members are read by index from the current lobby.
        var count = SteamMatchmaking.GetNumLobbyMembers(_currentLobbyId);

        for (var i = 0; i < count; i++)
        {
            members.Add(SteamMatchmaking.GetLobbyMemberByIndex(_currentLobbyId, i));
        }

        return members;
    }

    public void LeaveLobby()
    {
        LobbyLoggedIn(false);
    }

    public void ShowInvite(CSteamID userId, CSteamID lobbyId)
    {
        // The dialog is opened through a one-shot call on the game loop state machine, not
        // directly inside the Steam callback.
        CG.GameLoopStateMachine.GameLoopStateMachine.InvokeOneShotCall(() =>
        {
            AppManager.Instance.OpenSteamDialog(steamInvitePrefab, new SteamInviteDialogConfiguration()
            {
                SteamId = userId,
                LobbyId = lobbyId
            });
        });
    }

    public void OnSceneChanged(UnityEngine.SceneManagement.Scene arg0, UnityEngine.SceneManagement.Scene arg1)
    {
        // Only arriving in the main menu scene triggers the pending-join check.
        if (arg1.name.Equals(SceneNames.MainMenu))
        {
            CheckIfJoinOtherLobby();
            return;
        }
    }

    public void OnGameStateChanged(CG.GameLoopStateMachine.IState oldState, CG.GameLoopStateMachine.IState newState)
    {
        CheckIfJoinOtherLobby();
    }

    public List<CSteamID> GetFriendList()
    {
        List<CSteamID> retVal = new();
        var fricount = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagAll);

        for (var cnt = 0; cnt < fricount; cnt++)
        {
            retVal.Add(SteamFriends.GetFriendByIndex(cnt, EFriendFlags.k_EFriendFlagAll));
        }

        return retVal;
    }

    public CSteamID GetCurrentLobbyID() => _currentLobbyId;

    public void AcceptGameJoin()
    {
        // A value of 0 means no invite is pending: it is the starting value and the value
        // LobbyLoggedIn(true) resets to.
        if (joinGameId == 0)
        {
            Debug.LogError("[STEAM] Accepting game failed: No game to join (joinGameId = 0)");
            return;
        }

        Debug.Log("[STEAM] Joining game Lobby Game live (" + joinGameId + "): " + SteamMatchmaking.GetLobbyData(new CSteamID(joinGameId), "__LIVE_ID__"));
        // JoinLobby only returns a call handle, which is logged. The entry itself arrives later
        // through OnLobbyEntered.
        var existingCallback = SteamMatchmaking.JoinLobby(new CSteamID(joinGameId));
        Debug.Log("[STEAM] Joining game Lobby Response " + existingCallback);

        Debug.Log("[STEAM] Invited was accepted!");

        SceneManager.Instance.GoToMainMenu(keepSession: true);
    }

    public bool IsSteamInitialized() => SteamManager.Initialized;

    public void OnUserStatsStored(UserStatsStored_t param)
    {
        // When stores were requested during the finished one, exactly one more is issued. For
        // example, three calls during a store lead to a single follow-up.
        statStoreInProgress = false;
        if (extraStatStoreRequested)
        {
            extraStatStoreRequested = false;
            StoreStats();
        }
    }

    public void OnUserAchievementStored(UserAchievementStored_t param)
    {
    }

    public void OnUserStatsReceived(UserStatsReceived_t param)
    {
        Debug.Log("OnUserStatsReceived");
        Debug.Log($"Result : {param.m_eResult}");
        Debug.Log($"Game ID : {param.m_nGameID}");
        Debug.Log(param.m_steamIDUser);
    }

    public bool StatHasMismatch(string id) => mismatchedStatIds != null && mismatchedStatIds.Contains(id);

    public void RemoveMismatchStat(string id)
    {
        mismatchedStatIds?.Remove(id);
    }

    public bool HasDLC(uint id) => SteamApps.BIsDlcInstalled(new AppId_t(id));

    public void StoreStats()
    {
        // A call made while a store is in flight only sets the follow-up flag.
        if (statStoreInProgress)
        {
            extraStatStoreRequested = true;
            return;
        }
        statStoreInProgress = true;
        bool success = SteamUserStats.StoreStats();
        // If Steam refuses the request, no stored callback will come, so the flag is cleared here
        // and the next call can try again.
        if (!success)
            statStoreInProgress = false;
        Debug.Log("StoringStats: " + success);
    }

    public void SetStatProgress(string id, int progress)
    {
        if (!Services.CurrentService.IsServiceRunning())
            return;

        // Progress only moves upward. With a stored value of 5, submitting 5 warns and returns,
        // while submitting 6 writes and stores.
        if (GetStatProgress(id) >= progress)
        {
            Debug.LogWarning("~: " + id + " is at a higher progress: " + GetStatProgress(id) + " submitted " + progress);
            return;
        }

        Debug.Log("~: " + id + " is updated to :" + progress);
        SteamUserStats.SetStat(id, progress);
        StoreStats();

    }

    public int GetStatProgress(string id)
    {
        if (!Services.CurrentService.IsServiceRunning())
            return 0;

        SteamUserStats.GetStat(id, out int progress);
        return progress;
    }

    public int GetAchievementGoal(string id)
    {
        if (!Services.CurrentService.IsServiceRunning())
            return 0;

        Debug.LogWarning("TO-DO GetAchievementGoal");
        return 1;
    }

    public void MarkAchievementComplete(string id)
    {
        if (!Services.CurrentService.IsServiceRunning())
            return;

        Debug.LogWarning("Challenge achieved");

        SteamUserStats.SetAchievement(id);
        StoreStats();
    }

    public bool IsAchievementComplete(string id)
    {
        if (!Services.CurrentService.IsServiceRunning())
            return false;

        SteamUserStats.GetAchievement(id, out bool completed);
        return completed;
    }

    public void ValidateIsComplete(string id)
    {
        Debug.LogWarning("To-Do, implement using databases to determine this :/ - ValidateIsComplete");
    }

    public void ClearAchievement(string id)
    {
        if (!Services.CurrentService.IsServiceRunning())
            return;

        SteamUserStats.ClearAchievement(id);
        StoreStats();
    }

    public void ResetAchievements()
    {
        if (!Services.CurrentService.IsServiceRunning())
            return;

        Debug.LogWarning("Resetting Achievements");
        // Passing true makes Steam clear achievements as well as stats.
        SteamUserStats.ResetAllStats(true);
        StoreStats();
    }

    public void ValidateStat(string steamId, int progress)
    {

        if (!Services.CurrentService.IsServiceRunning())
            return;

        // Each ID is queried once: TryAdd fails for an ID already in statsToValidate, so later
        // calls for it do nothing.
        if(!fetchingStats)
        {
            statsToValidate ??= new Dictionary<string, int>();
            if (statsToValidate.TryAdd(steamId, progress))
            {
                PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest
                {
                    StatisticName = steamId,
                    MaxResultsCount = PlayFabManager.LEADERBOARD_MAX_RESULT_COUNT
                }, (result) =>
                {
                    var score = PlayFabManager.Instance.GetRawScore(result.Leaderboard, steamId);
                    // The reported value is overwritten with the leaderboard score. For example,
                    // reported 10 against a leaderboard 8 puts the ID in mismatchedStatIds until
                    // RemoveMismatchStat removes it.
                    statsToValidate[steamId] = score;
                    if(score != progress)
                    {
                        Debug.LogError(steamId + " HAS A MISMATCHED SCORE OF " + score + " REPORTED AS " + progress);
                        mismatchedStatIds ??= new List<string>();
                        if(!mismatchedStatIds.Contains(steamId)) 
                            mismatchedStatIds.Add(steamId);
                    }
                    else
                    {
                        Debug.Log("Successfully Validated: " + steamId);
                    }

                    fetchingStats = false;
                }, PlayFabManager.Instance.PlayFabGenericErrorHandler("GetLeaderboardForValidation"));
            }
        }
    }

    public void SetRichPresence(string key, string value)
    {

        if (!Services.CurrentService.IsServiceRunning())
            return;

        SteamManager.Instance.SetRichPresence(key, value);
    }

    public void ClearRichPresence()
    {

        if (!Services.CurrentService.IsServiceRunning())
            return;

        // "steam_display" is written directly, then "status" is emptied through SetRichPresence,
        // which checks the service again.
        SteamManager.Instance.SetRichPresence("steam_display", "Clear");
        SetRichPresence("status", string.Empty);
    }

    public void UpdateRichGroupStatus(string groupName, int groupSize)
    {
        if (!Services.CurrentService.IsServiceRunning())
            return;

        ProfileInfoManager.ProfileInfo pInfo = ProfileInfoManager.CurrentPlayerProfileInfo;
        if (pInfo is not null)
        {
            // An empty HQ location falls back to "GenericComBlob", and an empty group to
            // "AAA-ONLYDEV".
            string path = pInfo.m_CompanyHQLocation.Equals(string.Empty) ? "GenericComBlob" : pInfo.m_CompanyHQLocation;
            SteamSyncManager.Instance.UpdateGroupStatus(pInfo.m_Group.Equals(string.Empty) ? "AAA-ONLYDEV" : pInfo.m_Group, path);
            // The country status is updated only when a status entry equals the profile's region.
            StatusManager.PlayerStatus status = StatusManager.Instance.Statuses.FirstOrDefault((x) => x.Status == pInfo.m_Region);
            if (status is not null) SteamSyncManager.Instance.UpdateCountryStatus(status.Status);
        }
        else
        {
            // groupId is set only when there is no profile; group_name and group_size below are
            // set in both cases.
            SteamManager.Instance.SetRichPresence("groupId", groupName);
        }
        SteamManager.Instance.SetRichPresence("group_name", groupName);
        SteamManager.Instance.SetRichPresence("group_size", $"{groupSize}");
    }
}
