/*
 * Tests the Steam service against the fake Steam host: lobby creation and invites, the invite
 * dialog and joining, overlay join requests and text input. It also covers stat and achievement
 * storage, PlayFab stat checks, DLC, rich presence and teardown order. The constructor resets the
 * host and seeds one stat at 0 and one achievement as unset. It then creates the manager before
 * the service and runs a frame so both start. Most tests then call service methods and assert on
 * the host's recorded state or on logged lines.
 */
using System.Linq;
using PlayFab;
using RSG;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using Xunit;

public class SteamTests : EngineTest
{
    static readonly CSteamID Friend = new CSteamID(7);
    readonly SteamService _steam;

    public SteamTests()
    {
        SteamHost.Reset();
        SteamHost.Stats["KILLS"] = 0;
        SteamHost.Achievements["ACH_WIN"] = false;
        new GameObject("Steam").AddComponent<SteamManager>();
        _steam = new GameObject().AddComponent<SteamService>();
        RunFrames(1);
    }

    /// <summary>
    /// Counts logged store requests, so tests can check how many stats stores were started.
    /// </summary>
    int Stores => Logs.Count(l => l == "StoringStats: True");

    [Fact]
    public void ACreatedLobbyHasTheLocalUserAndFriendsAreInvited()
    {
        SteamHost.Friends.AddRange(new[] { Friend, new CSteamID(8) });
        // Lobby creation resolves only after a frame. The new lobby then holds just the local
        // user, and the invite is recorded as the lobby and friend pair.
        var promise = _steam.CreateLobby();
        RunFrames(1);
        _steam.Invite(Friend);

        Assert.Equal(PromiseState.Resolved, promise.CurState);
        Assert.Equal(new[] { SteamHost.LocalUser }, _steam.GetMembers());
        Assert.Equal(SteamHost.Friends, _steam.GetFriendList());
        Assert.Equal((_steam.CurrentLobbyId, Friend), SteamHost.Invites.Single());
    }

    [Fact]
    public void AFailedCreationRejects()
    {
        SteamHost.CreateLobbyResult = EResult.k_EResultFail;
        string error = null;
        // A failed creation rejects with the result's enum name as the message.
        _steam.CreateLobby().Catch(e => error = e.Message);
        RunFrames(1);
        Assert.Equal("k_EResultFail", error);

        SteamManager.Instance.Dispose();
        // After Dispose the promise is already rejected without running a frame, and the reason is
        // logged.
        Assert.Equal(PromiseState.Rejected, _steam.CreateLobby().CurState);
        Assert.Contains("Cant Create Lobby: Steam is not initialized", Logs);
    }

    [Fact]
    public void AnInviteOpensTheDialogAndAcceptingJoins()
    {
        // The build scene list lets the invite flow load the main menu from the "Game" scene. The
        // dialog prefab starts inactive.
        SceneManager.BuildScenes = new[] { "Game", SceneNames.MainMenu };
        SceneManager.LoadScene("Game");
        var dialogObject = new GameObject("Dialog");
        dialogObject.SetActive(false);
        var dialog = dialogObject.AddComponent<SteamInviteDialog>();
        dialog.UIDoc = dialogObject.AddComponent<UIDocument>();
        dialog.UIDoc.visualTreeAsset = Resources.Load<VisualTreeAsset>("SteamInviteDialog");
        SteamHost.PersonaNames[Friend] = "Alice";
        _steam.steamInvitePrefab = dialog.gameObject;
        new GameObject().AddComponent<AppManager>();
        new GameObject().AddComponent<ToolClasses.SceneManager>();
        var lobby = SteamHost.NewLobby(Friend);
        SteamHost.ReceiveInvite(Friend, lobby);

        // Three frames let the invite switch to the main menu and open the dialog with the
        // inviter's persona name. JoiningGame is set meanwhile.
        RunFrames(3);
        Assert.Equal(SceneNames.MainMenu, SceneManager.GetActiveScene().name);
        Assert.Equal("Alice", dialog.UIDoc.rootVisualElement.Q<Label>("invite-from").text);
        Assert.True(_steam.JoiningGame);

        var other = new CSteamID(9);
        SteamHost.PersonaNames[other] = "Benno";
        lobby = SteamHost.NewLobby(other);
        // A second invite reuses the open dialog and replaces the inviter's name.
        SteamHost.ReceiveInvite(other, lobby);
        RunFrames(2);
        Assert.Equal("Benno", dialog.UIDoc.rootVisualElement.Q<Label>("invite-from").text);

        // Accepting joins the most recent lobby and leaves joinGameId at 0.
        dialog.UIDoc.rootVisualElement.Q("invite-accept").SendEvent(new ClickEvent());
        RunFrames(1);
        Assert.Equal(lobby, _steam.CurrentLobbyId);
        Assert.Equal(0ul, _steam.joinGameId);

        // With joinGameId at 0, accepting a game join only logs a failure.
        _steam.AcceptGameJoin();
        Assert.Contains("[STEAM] Accepting game failed: No game to join (joinGameId = 0)", Logs);
    }

    [Fact]
    public void TheManagerAndTheServiceMayBeDestroyedInEitherOrder()
    {
        // Destroying the manager first and then the service, or the reverse, must shut Steam down
        // without any exception.
        Object.Destroy(SteamManager.Instance.gameObject);
        Object.Destroy(_steam.gameObject);
        Assert.False(SteamManager.Initialized);

        new GameObject().AddComponent<SteamManager>();
        var service = new GameObject().AddComponent<SteamService>();
        RunFrames(1);
        Object.Destroy(service.gameObject);
        Object.Destroy(SteamManager.Instance.gameObject);
        Assert.False(SteamManager.Initialized);
        Assert.DoesNotContain(Logs, l => l.Contains("Exception"));
    }

    [Fact]
    public void AStateChangeCompletesAJoinedInvite()
    {
        // The current lobby and joinGameId both hold 5 while joining. Any state change, even to
        // null, completes the join and clears JoiningGame.
        _steam._currentLobbyId = new CSteamID(5);
        _steam.JoiningGame = true;
        _steam.joinGameId = 5;

        CG.GameLoopStateMachine.GameLoopStateMachine.ChangeState(null);

        Assert.False(_steam.JoiningGame);
    }

    [Fact]
    public void AnOverlayJoinRequestJoinsUntilLeft()
    {
        var lobby = SteamHost.NewLobby(Friend);
        SteamHost.OverlayJoinRequest(lobby);
        // Two frames let the overlay request join the friend's lobby. The friend is listed before
        // the local user.
        RunFrames(2);
        Assert.Equal(new[] { Friend, SteamHost.LocalUser }, _steam.GetMembers());

        // Leaving resets the lobby ID to 0 and empties the lobby on the host.
        _steam.LeaveLobby();

        Assert.Equal(0ul, (ulong)_steam.CurrentLobbyId);
        Assert.Equal(0, SteamMatchmaking.GetNumLobbyMembers(lobby));
    }

    [Fact]
    public void OverlayTextReachesTheHandlerWhichMayPumpSteam()
    {
        string text = null;
        // The handler itself changes state while the submitted text is being delivered, which must
        // not throw.
        _steam.SetVirtualKeyboardEnabled("Bob", t => { text = t; CG.GameLoopStateMachine.GameLoopStateMachine.ChangeState(null); });
        SteamHost.SubmitText("Alice");
        SteamHost.OverlayActivated(true);
        RunFrames(1);

        Assert.Equal("Alice", text);
        Assert.Contains("Game Overlay Activated True", Logs);
        Assert.DoesNotContain(Logs, l => l.Contains("Exception"));
    }

    [Fact]
    public void StatsOnlyRiseAndStoresAreSerialised()
    {
        // Only the first of these three writes starts a store at once, and the later ones wait.
        // Two frames later a second store runs, so at most one store is in flight.
        _steam.SetStatProgress("KILLS", 5);
        _steam.SetStatProgress("KILLS", 7);
        _steam.MarkAchievementComplete("ACH_WIN");
        Assert.Equal(1, Stores);
        RunFrames(2);
        Assert.Equal(2, Stores);

        // A lower value is ignored, so KILLS stays at 7.
        _steam.SetStatProgress("KILLS", 3);
        Assert.Equal(7, _steam.GetStatProgress("KILLS"));
        Assert.True(_steam.IsAchievementComplete("ACH_WIN"));
        _steam.ClearAchievement("ACH_WIN");
        Assert.False(_steam.IsAchievementComplete("ACH_WIN"));

        RunFrames(1);
        SteamHost.StoreStatsSucceeds = false;
        // A failed store clears the in-progress flag. ResetAchievements then zeroes the stat and
        // unsets the achievement.
        _steam.StoreStats();
        Assert.False(_steam.statStoreInProgress);
        _steam.MarkAchievementComplete("ACH_WIN");
        _steam.ResetAchievements();
        Assert.Equal(0, _steam.GetStatProgress("KILLS"));
        Assert.False(_steam.IsAchievementComplete("ACH_WIN"));
    }

    [Fact]
    public void NothingReachesSteamWhenItIsNotRunning()
    {
        // After Dispose, every call is ignored: rich presence stays empty and the join check logs
        // that Steam is not running.
        SteamManager.Instance.Dispose();

        _steam.SetStatProgress("KILLS", 5);
        _steam.MarkAchievementComplete("ACH_WIN");
        _steam.UpdateRichGroupStatus("Team", 3);
        _steam.ValidateStat("KILLS", 5);
        _steam.CheckIfJoinOtherLobby();

        Assert.Empty(SteamHost.RichPresence);
        Assert.Contains("[Steam] Check If Join Other Lobby failed as steam is not currently running!", Logs);
    }

    [Fact]
    public void AStatDifferingFromPlayFabIsMarked()
    {
        new GameObject().AddComponent<PlayFabManager>();
        // PlayFab holds 5 for the current player P1, so reporting 7 marks KILLS as mismatched
        // after a frame and logs both values.
        PlayFabTitle.Statistics["KILLS"] = new() { ["P1"] = 5, ["P2"] = 9 };
        PlayFabSettings.staticPlayer.PlayFabId = "P1";

        _steam.ValidateStat("KILLS", 7);
        RunFrames(1);

        Assert.True(_steam.StatHasMismatch("KILLS"));
        Assert.Contains("KILLS HAS A MISMATCHED SCORE OF 5 REPORTED AS 7", Logs);
    }

    [Fact]
    public void InstalledDlcIsReported()
    {
        SteamHost.InstalledDlc.Add(1234);

        Assert.True(_steam.HasDLC(1234));
        Assert.False(_steam.HasDLC(99));
    }

    [Fact]
    public void GroupStatusIsShown()
    {
        // Without a profile, the group ID and size are published as given, with the size as text.
        ProfileInfoManager.m_CurrentProfile = null;
        _steam.UpdateRichGroupStatus("Team", 3);
        Assert.Equal("Team", SteamHost.RichPresence["groupId"]);
        Assert.Equal("3", SteamHost.RichPresence["group_size"]);

        // With the sync and status managers present and a profile region matching a status, the
        // group ID becomes "AAA-ONLYDEV" and the region is published as the country.
        new GameObject().AddComponent<SteamSyncManager>();
        new GameObject().AddComponent<StatusManager>().Statuses.Add(new StatusManager.PlayerStatus { Status = "DE" });
        ProfileInfoManager.m_CurrentProfile = new ProfileInfoManager.ProfileInfo { m_Region = "DE" };
        _steam.UpdateRichGroupStatus("Team", 3);
        Assert.Equal("AAA-ONLYDEV", SteamHost.RichPresence["groupId"]);
        Assert.Equal("DE", SteamHost.RichPresence["country"]);

        _steam.ClearRichPresence();
        Assert.Equal("Clear", SteamHost.RichPresence["steam_display"]);
    }

    [Fact]
    public void DestroyingTheServiceShutsSteamDown()
    {
        // Destroying only the service component, not its game object, is enough to shut Steam
        // down.
        Object.Destroy(_steam);

        Assert.False(SteamManager.Initialized);
    }
}
