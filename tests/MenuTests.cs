/*
 * Tests the in-game escape menu against the fake Photon and Steam hosts and the engine test
 * harness. Its lobby panel, player roster, ready and home buttons, privacy and lobby settings,
 * header and voice state are each driven through the menu's visual tree. The constructor resets
 * every shared static host and cache and loads the "Menu" scene. It then creates the managers and
 * the local player, and builds the menu last. Show puts the client in a state and pushes the menu.
 * Most tests then click elements by name and assert on classes, styles, room properties, scenes
 * and logged lines.
 */
using System.Linq;
using CG;
using CG.Client;
using CG.Client.Player;
using CG.Client.PlayerData;
using CG.DataTable;
using CG.GameLoopStateMachine;
using CG.Menu;
using CG.Network;
using CG.Type.Sound;
using ExitGames.Client.Photon;
using Photon.Pun;
using PlayFab;
using Steamworks;
using SYSALIN.Cloud;
using UI;
using UI.Common.Elements;
using UI.Core;
using UI.Settings;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using Xunit;

public class MenuTests : EngineTest
{
    readonly EscapeMenu _menu;
    readonly LocalPlayer _player;

    public MenuTests()
    {
        // Hosts, the menu stack and title data are static and shared between tests, so they are
        // cleared before each test.
        PhotonHost.Reset();
        SteamHost.Reset();
        MenuStack.Clear();
        PlayfabTitleInfoCache.Data.Clear();
        PlayFabTitle.TitleData["CensoredWords"] = "bad";
        PlayFabTitle.TitleData["InappropriateWords"] = "worse";
        // Expected later as the two labels "LowGravity" and "Fog", so the mutator list is split at
        // the comma and the space is dropped.
        PlayFabTitle.TitleData["MutatorsInt"] = "LowGravity, Fog";
        ClientConfig.Instance.data = new ClientConfig.ConfigData();
        WardrobeManager.isOnTutorialTrack = false;
        SceneManager.LoadScene("Menu");
        new GameObject().AddComponent<SteamManager>();
        new GameObject().AddComponent<PlayFabManager>();
        new GameObject().AddComponent<PlayerUIManager>().gameObject.AddComponent<UIDocument>();
        new GameObject().AddComponent<FMODVicePresident>();
        new GameObject().AddComponent<ClientGame>();
        var overlay = new GameObject("Leave");
        overlay.AddComponent<Overlay>();
        overlay.SetActive(false);
        new GameObject().AddComponent<OverlayManager>().LeaveGameScreenOverlay = overlay;
        _player = new GameObject().AddComponent<LocalPlayer>();
        _player.gameObject.AddComponent<PhotonView>();
        _player.gameObject.AddComponent<PlayerManager>();
        // Two frames let the managers and the local player start before the menu exists, so the
        // menu is built against running singletons.
        RunFrames(2);
        _menu = new GameObject("Menu").AddComponent<EscapeMenu>();
        _menu.UIDoc = _menu.gameObject.AddComponent<UIDocument>();
        _menu.UIDoc.visualTreeAsset = Resources.Load<VisualTreeAsset>("EscapeMenu");
        _menu.LobbyBuddyPrefab = Resources.Load<VisualTreeAsset>("LobbyBuddy");
        // The menu is created and wired here but is not opened until a test calls Show.
        _menu._mainMenu = new GameObject().AddComponent<MainMenu>();
    }

    /// <summary>
    /// The local cloud ID doubles as the element name of the local player's roster entry.
    /// </summary>
    string Me => SimpleCloudID.Instance.GetCloudID();
    /// <summary>
    /// Display style of the player UI root. Tests expect Flex while the menu is open and None once
    /// it closes.
    /// </summary>
    static DisplayStyle UI => PlayerUIManager.Instance.GetComponent<UIDocument>().rootVisualElement.style.display.value;
    bool Open => MenuStack.Current == _menu;
    VisualElement Q(string name) => _menu.Root.Q(name);
    void Click(string name) => Q(name).SendEvent(new ClickEvent());
    /// <summary>
    /// Roster entries are named after the player's CUSTOM_AIO_KEY value. UI Toolkit's Q returns
    /// null when no entry has that name, which lets tests check for a removed player.
    /// </summary>
    VisualElement Entry(string id) => Q("lobby-panel__player-container").Q(id);
    /// <summary>
    /// Builds the player properties that give a joining fake player a roster name.
    /// </summary>
    static Hashtable Aio(string key) => new Hashtable { { "CUSTOM_AIO_KEY", key } };

    /// <summary>
    /// Opens the menu as a player of the given type and state, which defaults to pre-game. It
    /// creates a room first unless room is false or one already exists.
    /// </summary>
    void Show(ClientState state = null, bool room = true, StaticEnumerations.PlayerType type = StaticEnumerations.PlayerType.Clone)
    {
        _player.Type = type;
        if (room && !PhotonNetwork.InRoom)
        {
            PhotonHost.CreateRoom();
            // One frame lets the room creation complete before the state change and the push.
            RunFrames(1);
        }
        ClientGame.Instance.ChangeState(state ?? StatePreGame.Instance);
        MenuStack.Push(_menu);
        RunFrames(1);
    }

    [Fact]
    public void OpeningInitialisesOnceEnablesTheUIAndSelectsTheFirstEntry()
    {
        Show();
        // The panel is kept from the first opening so it can be compared after a close and reopen.
        var panel = _menu._lobbyPanel;
        _menu.RequestExitMenu();
        Show();
        // A second opening reuses the same lobby panel, so initialisation runs only once.
        Assert.Same(panel, _menu._lobbyPanel);
        Assert.Equal(DisplayStyle.Flex, UI);
        Assert.True(Q("continue-btn").ClassListContains(NavigatorVE.SELECTED));
        Assert.Equal("Player #1", _menu.Root.Q<TextField>("player").value);
        // Across two openings the visibility-off line is logged exactly once.
        Assert.Equal(1, Logs.Count(l => l == "Menu Set Visiblity False Menu"));
    }

    [Fact]
    public void TheCloseButtonClosesTheMenuButNotOnTheTutorialTrack()
    {
        Show();
        // On the tutorial track the close button must leave the menu open.
        WardrobeManager.isOnTutorialTrack = true;
        Click("menu-close");
        Assert.True(Open);
        WardrobeManager.isOnTutorialTrack = false;
        Click("menu-close");
        Assert.False(Open);
        // Closing returns the client to the in-game state, hides the player UI and empties the
        // roster.
        Assert.Same(StateInGame.Instance, ClientGame.Instance.CurrentPlayerState);
        Assert.Equal(DisplayStyle.None, UI);
        Assert.Empty(Q("lobby-panel__player-container").Children());
    }

    [Fact]
    public void HomeGoesHomeOnlyClosesBeforeTheGameAndAsksAHostWithOthersFirst()
    {
        // Outside any room, Home only closes the menu and leaves the "Menu" scene active.
        Show(StatePreGame.Instance, room: false);
        Click("home-btn");
        RunFrames(1);
        Assert.False(Open);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);

        Show(StateHomeRoom.Instance);
        // A second player in the home room makes Home push a confirmation overlay instead of
        // leaving, and the state is unchanged.
        PhotonHost.Join("Def", Aio("def"));
        Click("home-btn");
        Assert.IsType<Overlay>(MenuStack.Current);
        Assert.Same(StateHomeRoom.Instance, ClientGame.Instance.CurrentPlayerState);

        // With the room hidden, the next Home click loads "HomeRoom", deactivates the leave
        // overlay and empties the menu stack.
        PhotonNetwork.CurrentRoom.IsVisible = false;
        Click("home-btn");
        RunFrames(1);
        Assert.Equal("HomeRoom", SceneManager.GetActiveScene().name);
        Assert.False(OverlayManager.Instance.LeaveGameScreenOverlay.activeSelf);
        Assert.Equal(0, MenuStack.Count);
        Assert.Same(StateHomeRoom.Instance, ClientGame.Instance.CurrentPlayerState);
    }

    [Fact]
    public void ReadyStartsTheGameWhenAllAreReady()
    {
        // The room and a remote player who is already ready exist before the menu opens.
        PhotonHost.CreateRoom();
        RunFrames(1);
        PhotonHost.Join("Def", new Hashtable { { "CUSTOM_AIO_KEY", "def" }, { "player-ready", true } });
        _player.GetComponent<PlayerManager>().PlayerReady("def", true); // before the menu lists anyone
        Show();
        Click("join-ready");
        RunFrames(1);
        // Clicking ready publishes player-ready as true. Since everyone is then ready, the client
        // enters the in-game state.
        Assert.Equal(true, PhotonNetwork.LocalPlayer.CustomProperties["player-ready"]);
        Assert.Same(StateInGame.Instance, ClientGame.Instance.CurrentPlayerState);
        // The scene switch to "Gameplay" needs one more frame after the state change.
        RunFrames(1);
        Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void CancelSendsNotReadyAndAWrongLobbyTypeOnlyWarns()
    {
        // A Remote player is the wrong type for the lobby. Clicking ready only logs a warning and
        // still publishes player-ready as false.
        Show(type: StaticEnumerations.PlayerType.Remote);
        Click("join-ready");
        RunFrames(1);
        Assert.Contains($"Player clicked join cancel while wrong data in lobby: Remote - {Me}", Logs);
        Assert.Equal(false, PhotonNetwork.LocalPlayer.CustomProperties["player-ready"]);

        _player.Type = StaticEnumerations.PlayerType.Clone;
        // Marking the local player ready through the static panel call also shows the cancel
        // button as ready.
        LobbyPanel.SetPlayerReady(Me, true);
        Assert.True(Q("join-cancel").ClassListContains("player-ready"));
        Click("join-cancel");
        RunFrames(1);
        // Cancelling clears the ready class on both the button and the local roster entry.
        Assert.False(Q("join-cancel").ClassListContains("player-ready"));
        Assert.False(Entry(Me).ClassListContains("player-ready"));
    }

    [Fact]
    public void PrivacyReappliesTheForcedConfigAndSetsTheFields()
    {
        Show();
        var toggle = _menu.Root.Q<Toggle>("lobby-private-game-toggle");
        var limit = _menu.Root.Q<SliderIntSettingEntryVE>("lobby-player-limit");
        // Making the game private forces a limit of 4 into the slider and the room. It also widens
        // the middle column to 428 and shows the lobby name's container.
        toggle.value = true;
        RunFrames(1);
        Assert.Equal(4, limit.Value);
        Assert.Equal(4, PhotonNetwork.CurrentRoom.CustomProperties[PublicPrivateConfig.PlayerLimitKey]);
        Assert.Equal(428, Q("lobby-panel__mid-column").style.width.value.value);
        Assert.Equal(DisplayStyle.Flex, Q("lobby-name").parent.parent.style.display.value);
        // Going public again restores a limit of 8, a 288 column width and a hidden name
        // container, with no frame run in between.
        toggle.value = false;
        Assert.Equal(8, limit.Value);
        Assert.Equal(288, Q("lobby-panel__mid-column").style.width.value.value);
        Assert.Equal(DisplayStyle.None, Q("lobby-name").parent.parent.style.display.value);
    }

    /// <summary>
    /// Each row gives a player type, the element its header hides, the 3D model view it uses and
    /// the camera width expected after a resize.
    /// </summary>
    [Theory]
    [InlineData(StaticEnumerations.PlayerType.Clone, "home-btn", "spectator-model", 0f)]
    [InlineData(StaticEnumerations.PlayerType.Spectator, "resume-game", "spectator-model", 12.5f)]
    [InlineData(StaticEnumerations.PlayerType.Sim, "model-label", "sim-model", 2.5f)]
    public void TheHeaderFitsThePlayerType(StaticEnumerations.PlayerType type, string hidden, string model, float width)
    {
        Show(type: type);
        var view = _menu.Root.Q<Visual3DElement>(model);
        // The resize event makes the view recompute its camera data before the width is read.
        view.SendEvent(new PanelResizeEvent());
        Assert.True(Q(hidden).ClassListContains("hide"));
        Assert.Equal(width, view.GetCameraData().width);
    }

    [Fact]
    public void KeybindPanelExpandsAndTakesKeyboardFocus()
    {
        // A keyboard with only the keys the test presses is registered before the menu opens.
        InputSystem.AddDevice("Keyboard", "tab", "pageDown", "shift");
        Show();
        Click("keybind-layouts");
        Assert.True(Q("keybind-layouts").ClassListContains("expanded"));
        // Tab is pressed for one frame and then released. Focus should land on an input field
        // inside the expanded keybind panel.
        InputSystem.Set("/Keyboard/tab", 1f);
        RunFrames(1);
        InputSystem.Set("/Keyboard/tab", 0f);
        var focused = (VisualElement)_menu.Root.focusController.focusedElement;
        Assert.True(focused.ClassListContains("unity-base-field__input"));
        Assert.True(Q("keybind-layouts").Contains(focused));
        Click("keybind-layouts");
        Assert.False(Q("keybind-layouts").ClassListContains("expanded"));
    }

    [Fact]
    public void TheGameStartingClosesTheMenuAndTeardownEmptiesTheLobby()
    {
        Show();
        // Entering the game while the menu is open hides the UI and logs the visibility-off line.
        ClientGame.Instance.ChangeState(StateInGame.Instance);
        Assert.Equal(DisplayStyle.None, UI);
        Assert.Contains("Menu Set Visiblity False Menu", Logs);
        // A speech event for the local player arrives while the menu is closed and must not throw.
        FMODVicePresident.Instance.SpeechStateChanged(Me, true);
        Show();
        var players = Q("lobby-panel__player-container");
        // Destroying the menu empties the roster container it owned. A later speech event must
        // still be handled without an exception.
        Object.Destroy(_menu.gameObject);
        Assert.Empty(players.Children());
        FMODVicePresident.Instance.SpeechStateChanged(Me, true);
    }

    [Fact]
    public void TheRosterFollowsJoinsAndLeavesAndItsEntriesShowSpeechAndProperties()
    {
        Show();
        var def = PhotonHost.Join("Def", Aio("def"));
        // A player with no CUSTOM_AIO_KEY gets no roster entry, only the logged line. The roster
        // keeps the local player first, then the joiner.
        var noKey = PhotonHost.Join("Nobody", new Hashtable());
        Assert.Equal(new[] { Me, "def" }, Q("lobby-panel__player-container").Children().Select(e => e.name));
        Assert.Equal("Def", Entry("def").Q<Label>("lobby-buddy__name").text);
        Assert.Contains("HOW DOES A PLAYER JOIN WITHOUT AIO KEY!?!??!", Logs);

        FMODVicePresident.Instance.SpeechStateChanged("def", true);
        Assert.True(Entry("def").ClassListContains(LobbyPanel.SPEAKING));
        // Setting PVP on a player greys out that entry's name label.
        def.SetCustomProperties(new Hashtable { { "PVP", true } });
        Assert.True(Entry("def").Q("lobby-buddy__name").ClassListContains(LobbyPanel.GreyLabel));
        // A property change from the keyless player only logs a line, since it has no entry to
        // update.
        noKey.SetCustomProperties(new Hashtable { { "x", 1 } });
        Assert.Contains("su3tHN4W65wW", Logs);

        var names = _menu.Root.Q<Toggle>("lobby-player-names-toggle");
        // The toggle is switched on and then off. The final false is published as
        // NAME_VISIBILITY_KEY and hides other entries' names.
        names.value = true;
        names.value = false;
        Assert.Equal(false, PhotonNetwork.LocalPlayer.CustomProperties["NAME_VISIBILITY_KEY"]);
        Assert.Equal(DisplayStyle.None, Entry("def").Q("lobby-buddy__name").style.display.value);

        // Leaving removes the player's entry from the roster.
        PhotonHost.Leave(def);
        Assert.Null(Entry("def"));
    }

    [Fact]
    public void TheMasterKicksAndPromotingClosesTheMenu()
    {
        Show();
        var def = PhotonHost.Join("Def", Aio("def"));
        // A kick click sets every roster entry to ignore picking, which blocks further clicks
        // while the kick is pending. The local player stays in the room.
        Entry("def").Q("lobby-buddy__kick").SendEvent(new ClickEvent());
        Assert.All(Q("lobby-panel__player-container").Children(), e => Assert.Equal(PickingMode.Ignore, e.pickingMode));
        RunFrames(1);
        Assert.True(PhotonNetwork.InRoom);
        // Promoting the other player makes them master client. It also clears the menu stack and
        // returns the client to the in-game state.
        Entry("def").Q("lobby-buddy__promote").SendEvent(new ClickEvent());
        Assert.Same(def, PhotonNetwork.MasterClient);
        Assert.Equal(0, MenuStack.Count);
        Assert.Same(StateInGame.Instance, ClientGame.Instance.CurrentPlayerState);
        Show();
        // Kicking yourself while another player is present leaves you in the room.
        Entry(Me).Q("lobby-buddy__kick").SendEvent(new ClickEvent());
        RunFrames(1);
        Assert.True(PhotonNetwork.InRoom);
        PhotonHost.Leave(def);
        // Once you are alone, kicking your own entry leaves the room and returns the client to the
        // home-room state.
        Entry(Me).Q("lobby-buddy__kick").SendEvent(new ClickEvent());
        RunFrames(1);
        Assert.False(PhotonNetwork.InRoom);
        Assert.Same(StateHomeRoom.Instance, ClientGame.Instance.CurrentPlayerState);
    }

    [Fact]
    public void RemoveAllRebuildsTheRosterOnlyInARoom()
    {
        Show();
        PhotonHost.Join("Def", Aio("def"));
        var entry = Entry("def");
        // In a room, RemoveAll rebuilds the roster from the room's players, so the entries are new
        // objects in the same order.
        _menu._lobbyPanel.RemoveAll();
        Assert.Equal(new[] { Me, "def" }, Q("lobby-panel__player-container").Children().Select(e => e.name));
        Assert.NotSame(entry, Entry("def"));
        PhotonNetwork.LeaveRoom();
        // After leaving the room, RemoveAll does not clear the existing entries.
        _menu._lobbyPanel.RemoveAll();
        Assert.NotNull(Entry("def"));
    }

    [Fact]
    public void QueuedSteamIDsAreKickedOnce()
    {
        // The local Steam user is queued before the menu opens. One frame after opening, the queue
        // is drained and the local player is out of the room.
        LobbyVoiceController.steamIDsToRemove.Add(SteamHost.LocalUser);
        Show();
        RunFrames(1);
        Assert.Empty(LobbyVoiceController.steamIDsToRemove);
        Assert.False(PhotonNetwork.InRoom);
    }

    [Fact]
    public void LobbySettingsAreCheckedCensoredAndPublished()
    {
        Show();
        var name = _menu.Root.Q<TextField>("lobby-name");
        // Each value is committed by a focus-out event. Empty gets the error class, a name with
        // the censored word "bad" gets the censored class, and a clean name clears it.
        name.value = "";
        name.SendEvent(new FocusOutEvent());
        Assert.True(name.ClassListContains(LobbyPanel.LobbyNameError));
        name.value = "My bad lobby";
        name.SendEvent(new FocusOutEvent());
        Assert.True(name.ClassListContains(LobbyPanel.LobbyNameHiddenCensored));
        name.value = "My Lobby";
        name.SendEvent(new FocusOutEvent());
        Assert.False(name.ClassListContains(LobbyPanel.LobbyNameHiddenCensored));
        var props = PhotonNetwork.CurrentRoom.CustomProperties;
        // The clean name is published to the room with the default limit of 8.
        Assert.Equal("My Lobby", props[PublicPrivateConfig.LobbyNameKey]);
        Assert.Equal(8, props[PublicPrivateConfig.PlayerLimitKey]);
        Assert.True(Q("join-ready").ClassListContains("player-ready"));
        Assert.Equal(new[] { "LowGravity", "Fog" }, Q("lobby-mutators").Children().Cast<Label>().Select(l => l.text));

        Click("lobby-config-button");
        Assert.True(Q("lobby-config").ClassListContains(LobbyPanel.SHOW_CONFIG));
        PhotonHost.Join("Def", Aio("def"));
        var limit = _menu.Root.Q<SliderIntSettingEntryVE>("lobby-player-limit");
        // With two players in the room, a limit of 1 flags the label as an error. A limit of 3
        // clears it and is published.
        limit.Value = 1;
        Assert.True(Q("lobby-player-limit-label").ClassListContains(LobbyPanel.LobbyNameError));
        limit.Value = 3;
        Assert.False(Q("lobby-player-limit-label").ClassListContains(LobbyPanel.LobbyNameError));
        Assert.Equal(3, props[PublicPrivateConfig.PlayerLimitKey]);
    }

    [Fact]
    public void TheOwnMicToggleMutesTheMicrophone()
    {
        // Toggling the own mic on mutes the microphone and clears LocalMuteSetting. The voice icon
        // then shows off and the mic label is hidden.
        LobbyVoiceController.LocalMuteSetting = true;
        Show();
        var entry = Entry(Me);
        entry.Q<Toggle>("lobby-buddy__mic").value = true;
        Assert.True(NetworkSettingsManager.MicrophoneMuted);
        Assert.False(LobbyVoiceController.LocalMuteSetting);
        Assert.True(entry.Q("lobby-buddy__voip").ClassListContains("off"));
        Assert.Equal(DisplayStyle.None, entry.Q("lobby-buddy__mic-label").style.display.value);
    }

    [Fact]
    public void TheLocalPlayerIsKnownByItsCloudIDSteamNameAndCosmetics()
    {
        // The local entry takes its name from the Steam persona, and no "THIS IS VERY WRONG" line
        // may be logged.
        SteamHost.PersonaNames[SteamHost.LocalUser] = "Ann";
        Show();
        Assert.Equal("Ann", Entry(Me).Q<Label>("lobby-buddy__name").text);
        Assert.DoesNotContain(Logs, l => l.Contains("THIS IS VERY WRONG"));
        PhotonHost.Join("Def", Aio("def"));
        // With another player present, clicking ready marks the local roster entry ready.
        Click("join-ready");
        RunFrames(1);
        Assert.True(Entry(Me).ClassListContains("player-ready"));
    }

    [Fact]
    public void EnteringListsTheHubsMutatorsAndEveryPlayerInTheRoom()
    {
        Show();
        Assert.Equal(new[] { "LowGravity", "Fog" }, Q("lobby-mutators").Children().Cast<Label>().Select(l => l.text));
        PhotonHost.Join("Def", Aio("def"));
        // A player who joins while the menu is closed is still listed after reopening, in join
        // order.
        _menu.RequestExitMenu();
        PhotonHost.Join("Ghi", Aio("ghi"));
        Show();
        Assert.Equal(new[] { Me, "def", "ghi" }, Q("lobby-panel__player-container").Children().Select(e => e.name));
    }

    [Fact]
    public void AMenuNeverOpenedIsInitialisedWhenStartedSoItIsDestroyedCleanly()
    {
        // The frame starts a menu that was never shown, and destroying it must log no exception.
        RunFrames(1);
        Object.Destroy(_menu.gameObject);
        Assert.DoesNotContain(Logs, l => l.Contains("Exception"));
    }

    [Fact]
    public void CancellingTheSteamKeyboardOnTheLobbyNameIsHarmless()
    {
        new GameObject().AddComponent<SteamService>();
        // The test runs with a 2560-wide resolution and restores 1920 after cancelling Steam text
        // entry on the lobby name. No exception may be logged.
        Screen.currentResolution = new Resolution { width = 2560 };
        Show();
        Q("lobby-name").SendEvent(new FocusInEvent());
        SteamHost.CancelText();
        RunFrames(1);
        Screen.currentResolution = new Resolution { width = 1920 };
        Assert.DoesNotContain(Logs, l => l.Contains("Exception"));
    }

    [Fact]
    public void EntriesShowVoiceStatesAndCosmeticsUntilThePlayerLeaves()
    {
        var flame = new ProjectionCosmetic();
        var red = new ProjectionColorCosmetic { Material = new Material() };
        Show();
        // The projection cosmetic in the join properties reaches the entry's icon animation. A
        // later color cosmetic sets its material.
        var def = PhotonHost.Join("Def", new Hashtable { { "CUSTOM_AIO_KEY", "def" }, { "COSMETIC_Projection", flame } });
        var icon = (PlayerProjectionMenuIconAnim)_menu._lobbyPanel._lobbyBuddies[def]._iconAnim;
        Assert.Same(flame, ((PlayerProjectionMenuIconAnim)icon._converted).Projection);
        def.SetCustomProperties(new Hashtable { { "COSMETIC_ProjectionColor", red } });
        Assert.Same(red.Material, icon.ProjectionColorMaterial);
        // Muting the player adds "muted" to the voice icon, and unmuting their microphone as false
        // adds "off".
        FMODVicePresident.Instance.MuteStateChanged("def", true);
        Assert.True(Entry("def").Q("lobby-buddy__voip").ClassListContains("muted"));
        FMODVicePresident.Instance.MicrophoneMuteChanged("def", false);
        Assert.True(Entry("def").Q("lobby-buddy__voip").ClassListContains("off"));
        // Voice events for a player who has left must be handled without error.
        PhotonHost.Leave(def);
        FMODVicePresident.Instance.MuteStateChanged("def", false);
        FMODVicePresident.Instance.MicrophoneMuteChanged("def", true);
    }
}
