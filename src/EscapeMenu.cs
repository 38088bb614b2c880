/*
 * Runs the in-game pause menu. OnInitialize finds its elements, wires the close, continue, home,
 * ready, cancel and private-game controls, and starts the lobby panel's coroutine plus one that
 * waits for PlayFab login before hiding elements by player type. OnEnter turns on the player UI,
 * enters the lobby panel when inside a Photon room, subscribes to game state changes and applies
 * the current state at once. Closing goes through RequestExitMenu, which calls ExitMenu only after
 * OnExit accepts; OnExit refuses on the tutorial track or when the switch to in-game is refused,
 * and otherwise restores free look, saves settings and stops this menu's coroutines. Entering the
 * in-game state from elsewhere also runs that exit path.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using CG;
using CG.Client;
using CG.Client.Player;
using CG.Client.Player.Interactions;
using SYSALIN.Cloud;
using CG.GameLoopStateMachine;
using CG.Menu;

using CG.Player.Device;
using CG.Player.Settings;
using CG.Steam;
using CG.UIStates;
using Gameplay.Utilities;
using Kino;
using Opsive.Shared.Events;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UI;
using UI.Common;
using UI.Common.Elements;
using UI.Core;
using UI.Debug;
using UI.Settings;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

public class EscapeMenu : MenuScreen
{
    public UIDocument UIDoc;
    public VisualTreeAsset LobbyBuddyPrefab;
    public UILocalizationProvider Localisation;
    
    [SerializeField]
    public Camera PlayerRankIconCamera;

    public MainMenu _mainMenu;
    public LobbyPanel _lobbyPanel;

    public RenderTexture _playerRankIconTemp;

    /// <summary>
    /// Runs the lobby panel's Start; StopAllCoroutines in OnExit ends it along with the login wait.
    /// </summary>
    public Coroutine _coroutine;
    public bool _enabledOnce;

    /// <summary>
    /// _keybindLayoutExpandable decides in UpdateKeybindLayoutContainer whether the click handler
    /// is attached; _expandedKeybindLayout follows the "expanded" class that
    /// ExpandKeybindLayoutContainer toggles.
    /// </summary>
    public bool _keybindLayoutExpandable;
    public bool _expandedKeybindLayout;

    public const string EXPANDED_KEYBIND_LAYOUT = "expanded-keybind-layout";
    public VisualElement _rootObject;

    public VisualElement _keybindLayouts;
    public VisualElement _controllerLayout;
    public VisualElement _keyboardLayout;

    public RewardExpBar expBar;

    public Toggle _privateGameToggle;

    /// <summary>
    /// Kept as a field so the same delegate instance can be registered and unregistered.
    /// </summary>
    public EventCallback<ClickEvent> _expandKeybindLayoutCallback;
    public NavigatorVE _navigator;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnInitialize()
    {
        m_doc = UIDoc;
        _rootObject = Root;

        // The panel is built around the lobby-panel element; its coroutine is started further
        // down.
        _lobbyPanel = new LobbyPanel(this, _rootObject.Q<VisualElement>("lobby-panel"));
        StartCoroutine(WaitForClientGame());

        _keybindLayouts = _rootObject.Q("keybind-layouts");
        _controllerLayout = _rootObject.Q("animation-controller-layout");
        _keyboardLayout = _rootObject.Q("animation-keyboard-layout");
        _privateGameToggle = _rootObject.Q<Toggle>("lobby-private-game-toggle");
        
        _navigator = Root.Q<NavigatorVE>("menu-navigator");
        // Close and continue both go through RequestExitMenu, so OnExit can keep the menu open.
        Root.Q<Button>("menu-close").RegisterCallback<ClickEvent>((_) => { RequestExitMenu();});
        Root.Q<Button>("continue-btn").RegisterCallback<ClickEvent>((_) => { RequestExitMenu(); });

        Root.Q<Button>("home-btn").RegisterCallback<ClickEvent>((ev) =>
        {
            // Outside global game, training and pre-game, Home leads back to the home room; in
            // those three states it only closes the menu.
            if (ClientGame.Instance.CurrentPlayerState is not StateGlobalGame &&
                ClientGame.Instance.CurrentPlayerState is not StateTraining &&
                ClientGame.Instance.CurrentPlayerState is not StatePreGame)
            {
                // A host in a visible room with at least one other player gets the leave-game
                // overlay instead: with 3 players it shows, and with the host alone the click
                // falls through to the direct return home.
                if (ClientGame.Instance.LocalPlayer.IsGameHost &&
                    PhotonNetwork.CurrentRoom != null && PhotonNetwork.CurrentRoom.PlayerCount > 1 &&
                    PhotonNetwork.CurrentRoom.IsVisible)
                {
                    GameObject leaveGameScreen =
                        OverlayManager.Instance.AddOverlay(OverlayManager.Instance.LeaveGameScreenOverlay);
                    if (leaveGameScreen.TryGetComponent(out Overlay overlay))
                    {
                        // The overlay's ExitMenu is hooked to the scene change event, so the
                        // overlay closes when the scene changes.
                        StaticEnumerations.OnSceneChangedEvent += overlay.ExitMenu;
                    }
                    return;
                }

                // With a test perk active, the same overlay is shown and nothing else happens.
                if (PracticeManager.TestPerk)
                {
                    GameObject leaveGameScreen =
                        OverlayManager.Instance.AddOverlay(OverlayManager.Instance.LeaveGameScreenOverlay);
                    if (leaveGameScreen.TryGetComponent(out Overlay overlay))
                    {
                        StaticEnumerations.OnSceneChangedEvent += overlay.ExitMenu;
                    }

                    return;
                }
                
                // A practice session is ended before returning home. The menu closes first, as its
                // exit switches to in-game and stops its coroutines.
                if (PracticeManager.IsACurrentSession)
                {
                    PracticeManager.EndSession();
                    RequestExitMenu();
                    ClientGame.Instance.ChangeState(StateHomeRoom.Instance);
                    StartCoroutine(ClientGame.Instance.CurrentPlayerState.TryChangingMasterSceneAndWait(
                        StaticEnumerations.Scene.HomeRoom));
                    return;
                }
                
                // The plain path: close the menu, switch to the home room state, then start the
                // scene change.
                RequestExitMenu();
                ClientGame.Instance.ChangeState(StateHomeRoom.Instance);
                StartCoroutine(ClientGame.Instance.CurrentPlayerState.TryChangingMasterSceneAndWait(
                    StaticEnumerations.Scene.HomeRoom));
            }
            else
            {
                RequestExitMenu();
            }
        });
        
        _coroutine = StartCoroutine(_lobbyPanel.Start());
        
        _privateGameToggle.RegisterValueChangedCallback((evt =>
        {
            // Every entry in the config panel whose setting is an options setting gets the forced
            // config from PublicPrivateConfig.Settings and reloads its shown value; the event's
            // new value is not read.
            foreach (var (_, setting) in _lobbyPanel._configPanel.QAll<SettingEntryVE>())
            {
                if (setting.OriginalSetting is IOptionsSetting opt)
                {
                    opt.OnApplyForcedConfig(PublicPrivateConfig.Settings);
                    setting.OnLoad();
                }
            }
            // Then the column width and the name and limit fields are updated for the new privacy
            // state.
            _lobbyPanel.EnableDisableFields();
        }));
        
        // Inside a room only the lobby host can change privacy; outside a room anyone can.
        _privateGameToggle.SetEnabled(LobbyPanel.IsLobbyHost || PhotonNetwork.CurrentRoom == null);
        
        _rootObject.Q<Button>("join-cancel").RegisterCallback<ClickEvent>((ev) =>
        {
            (StaticEnumerations.PlayerType type, string cloudID) = ParseCurrentSteamLobbyData();
            // Cancel is sent only when the lobby data parses to a player type other than None or
            // Remote; otherwise a warning is logged. The mutator source list is emptied before the
            // not-ready RPC goes to all clients through the server.
            if (type is StaticEnumerations.PlayerType.None or StaticEnumerations.PlayerType.Remote)
            {
                Debug.LogWarning($"Player clicked join cancel while wrong data in lobby: {type} - {cloudID}");
            }
            else
            {
                _lobbyPanel._mutatorsElementList._source.Clear();
                ClientGame.Instance.LocalPlayer.LocalPlayerManager.RPC(RpcTarget.AllViaServer, "PlayerReady", cloudID, false);
            }
        });
        
        _rootObject.Q<Button>("join-ready").RegisterCallback<ClickEvent>((ev) =>
        {
            (var type, string cloudID) = ParseCurrentSteamLobbyData();
            if (type is StaticEnumerations.PlayerType.None or StaticEnumerations.PlayerType.Remote)
            {
                Debug.LogWarning($"Player clicked join cancel while wrong data in lobby: {type} - {cloudID}");
            }
            else
            {
                // Ready goes to every client through the server, carrying this player's cloud ID
                // and true.
                ClientGame.Instance.LocalPlayer.LocalPlayerManager.RPC(RpcTarget.AllViaServer, "PlayerReady", cloudID, true);
                //if command post is meta just change state, otherwise this triggers a PlayerReady RPC
                if (MutatorTracker.IsMeta || StaticEnumerations.IsTestRoom())
                {
                    // In these rooms there is no wait for the RPC: the player is marked ready
                    // locally, the state switches to in-game and the gameplay scene is requested.
                    LobbyPanel.SetPlayerReady(cloudID, true);
                    ClientGame.Instance.ChangeState(StateInGame.Instance);
                    StartCoroutine(ClientGame.Instance.CurrentPlayerState.TryChangingMasterSceneAndWait(StaticEnumerations.Scene.Gameplay));
                }
            }
        });

        // Set without a change event; shows the local player's number.
        _rootObject.Q<TextField>("player").SetValueWithoutNotify($"Player #{LocalPlayer.Instance.GetPlayerNumber()}");

        _rootObject.Q<Button>("resume-game").RegisterCallback<ClickEvent>((_) => RequestExitMenu());
        _rootObject.Q<Button>("resume-game-return-arrow").RegisterCallback<ClickEvent>((_) => RequestExitMenu());

        // The assignment stores the delegate while registering it, which lets
        // UpdateKeybindLayoutContainer add or remove exactly this handler.
        _keybindLayouts.RegisterCallback(_expandKeybindLayoutCallback = (_) => { ExpandKeybindLayoutContainer(); });
        
        // Every refreshable element is refreshed once at the end of initialization.
        foreach (var (_, refresh) in _rootObject.QAll<RefreshableVE>())
        {
            refresh.Refresh();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public IEnumerator WaitForClientGame()
    {
        // Waits for PlayFab login, then requests the cloud ID for this Steam ID; the callback
        // ignores the ID and only adjusts the menu for the local player type.
        yield return new WaitUntil(()=> PlayFabManager.Instance != null && PlayFabManager.Instance.isLoggedIn);
        var steamID = PlayFabManager.Instance.mySteamID;

        StartCoroutine(PlayFabManager.Instance.GetPlayerCloudId(steamID, delegate(string cloudID)
        {
            var levelText = Root.Q<TextField>("level");

            LocalPlayer player = LocalPlayer.Instance;
            switch (player.Type)
            {
                
                // Clones lose the level, player name, home and resume controls.
                case StaticEnumerations.PlayerType.Clone:
                    levelText.AddToClassList("hide");
                    Root.Q<TextField>("player").AddToClassList("hide");
                    Root.Q<Button>("home-btn").AddToClassList("hide");
                    Root.Q<Button>("resume-game").AddToClassList("hide");
                    break;
                // Spectators lose the level, player name and resume controls.
                case StaticEnumerations.PlayerType.Spectator:
                    levelText.AddToClassList("hide");
                    Root.Q<TextField>("player").AddToClassList("hide");
                    // On each panel resize, the spectator model camera width is set to 2000 / 1600
                    // * 10 = 12.5.
                    Root.Q<Visual3DElement>("spectator-model").RegisterCallback<PanelResizeEvent>(evt => Root.Q<Visual3DElement>("spectator-model").GetCameraData().width = 2000f / 1600f * 10);
                    Root.Q<Button>("resume-game").AddToClassList("hide");
                    break;
                case StaticEnumerations.PlayerType.Sim:
                    Root.Q<Label>("model-label").AddToClassList("hide");
                    // Sims hide the model label and set the model camera width to 2 * 1.25 = 2.5
                    // on each resize; other player types keep every element.
                    Root.Q<Visual3DElement>("sim-model").RegisterCallback<PanelResizeEvent>(evt => Root.Q<Visual3DElement>("sim-model").GetCameraData().width = 2 * 1.25f);
                    break;
            }
        }));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnEnter()
    {
        base.OnEnter();
        UIManagerBase<PlayerUIManager>.Instance.EnableUI();
        // The lobby panel is entered only inside a Photon room, because its OnEnter needs a buddy
        // entry for the local player.
        if (PhotonNetwork.CurrentRoom != null) _lobbyPanel.OnEnter();
        
        // Subscribes, then runs the handler with the current state as both old and new so
        // visibility matches at once; if the game is already in-game, this closes the menu
        // straight away.
        ClientGame.Instance.OnGameStateChanged(OnLocalGameStateChanged);
        OnLocalGameStateChanged(ClientGame.Instance.CurrentPlayerState, ClientGame.Instance.CurrentPlayerState);

        // Navigation starts at the first entry each time the menu opens.
        _navigator.SelectIndex(0);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnUpdate()
    {
        // Mouse wheel input triggers OnTest on every element that implements ITestArrows.
        if (ToolClasses.Input.IsMouseScrolling && ToolClasses.Input.ActiveControllerCategory == ToolClasses.Input.ActiveInputController.Mouse)
        {
            foreach (var (_, nav) in Root.QAll<ITestArrows>())
            {
                nav.OnTest();
            }
        }

        // With the keybind layout expanded and keyboard navigation or scrolling, focus is pulled
        // into each visible scroll view that does not hold the drag container: to its first input
        // field, or its last with Shift held. If focus is already inside, the focused element is
        // blurred and focused again.
        if (_expandedKeybindLayout && (ToolClasses.Input.IsKeyboardNavigating || ToolClasses.Input.IsKeyboardScrolling))
        {
            _keybindLayouts.contentContainer.QAll(null, x => x is ScrollView).ForEach(q =>
            {
                if (q.style.display != DisplayStyle.None)
                {
                    if(!q.Contains(_keybindLayouts.Q(null, "unity-drag-container")))
                    {
                        if (q.panel is not {focusController: { focusedElement: { } focused }} || !q.Contains(focused as VisualElement))
                        {
                            ScrollView sv = q.Q<ScrollView>();
                            Focusable first = sv.contentContainer.Q<VisualElement>(null, "unity-base-field__input");
                            // Last throws on an empty sequence, so each such scroll view is
                            // expected to hold at least one input field.
                            Focusable last = sv.contentContainer.QAll<Focusable>(null, "unity-base-field__input").Last();

                            Focusable target = ToolClasses.Input.IsShiftHeld ? last : first;
                            // Uses the target's focus controller when it has one, and otherwise
                            // calls Focus on a bindable element.
                            if (target is {focusController: { } focusController})
                            {
                                focusController.focusedElement = target;
                            }
                            else if (target is BindableElement be)
                            {
                                be.Focus();
                            }
                        }
                        else
                        {
                            focused.focusController?.focusedElement.Blur();
                            focused.Focus();
                        }
                    }
                }
                else
                {
                    // Scroll views hidden with display none get the same first-or-last choice from
                    // their nested scroll view, unless that nested view holds the drag container.
                    if (!q.contentContainer.Q<ScrollView>().contentContainer.Contains(_keybindLayouts.Q(null, "unity-drag-container")))
                    {
                        ScrollView sv = q.Q<ScrollView>();
                        Focusable first = sv.contentContainer.Q<VisualElement>(null, "unity-base-field .unity-base-field__input");
                        Focusable last = sv.contentContainer.QAll<Focusable>(null, "unity-base-field .unity-base-field__input").Last();
                            
                        Focusable target = ToolClasses.Input.IsShiftHeld ? last : first;
                        if (target is { focusController: { } focusController })
                        {
                            focusController.focusedElement = target;
                        }
                        else if (target is BindableElement be)
                        {
                            be.Focus();
                        }
                    }
                }
            });
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool OnExit(bool force = false)
    {
        // On the tutorial track the menu refuses to close.
        if (WardrobeManager.isOnTutorialTrack)
            return false;
        
        // When the switch to in-game is refused, the menu stays open as it was.
        if (!ClientGame.Instance.TriggerStateChange(StateInGame.Instance))
        {
            return false;
        }

        // Reached only after the state change is accepted: free look, settings written in the
        // background, player UI off and this menu's coroutines stopped.
        ClientGame.Instance.LocalPlayer.LookState = LookStates.Free;
        Applier.SaveSettingsToFileAsync();
        
        UIManagerBase<PlayerUIManager>.Instance.DisableUI();
        StopAllCoroutines();

        // The call toggles, so an expanded keybind layout is collapsed and the next opening starts
        // collapsed.
        if (_expandedKeybindLayout)
        {
            ExpandKeybindLayoutContainer();
        }
        
        // The screen layout element under the main menu is found even when inactive, and switched
        // off.
        UIElementsScreenLayoutElement sle = _mainMenu.GetComponentInChildren<UIElementsScreenLayoutElement>(true);
        if (sle != null)
        {
            sle.gameObject.SetActive(false);
        }

        return true;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void RequestExitMenu()
    {
        // ExitMenu runs only when OnExit accepts.
        if (!OnExit())
            return;

        ExitMenu();
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void SetVisibility(bool visible)
    {
        // Only logs the requested visibility together with the object's hierarchy path.
        Debug.Log($"Menu Set Visiblity {visible} {gameObject.HierarchyPath()}");
    }
    
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnLocalGameStateChanged(IState oldstate, IState newstate)
    {
        // On entering in-game, players other than clones lose free look, the lobby panel drops its
        // Photon callbacks and buddies, and OnExit runs with its result ignored. If OnExit
        // accepts, it sets LookState to Free, so the None set here stays only when OnExit refuses.
        if (newstate is StateInGame)
        {
            if (ClientGame.Instance.LocalPlayer.Type != StaticEnumerations.PlayerType.Clone)
            {
                ClientGame.Instance.LocalPlayer.LookState = LookStates.None;
            }
            
            SetVisibility(false);
            
            if (_lobbyPanel != null)
            {
                _lobbyPanel.OnExit();
            }
            OnExit();

            // All overlays are hidden last.
            OverlayManager.HideAllOverlay();
        }
        else
        {
            SetVisibility(true);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateKeybindLayoutContainer()
    {
        // Expansion is offered only while this menu is on top of the menu stack.
        if (MenuStack.Count <= 0 || MenuStack.Current != this)
            _keybindLayoutExpandable = false;

        if (_keybindLayoutExpandable)
        {
            // Adds the class and the click handler; the else branch removes both classes and the
            // handler.
            _keybindLayouts.AddToClassList("expandable");
            _keybindLayouts.RegisterCallback(_expandKeybindLayoutCallback);
        }
        else
        {
            _keybindLayouts.RemoveFromClassList("expandable");
            _keybindLayouts.RemoveFromClassList("expanded");
            _keybindLayouts.UnregisterCallback(_expandKeybindLayoutCallback);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ExpandKeybindLayoutContainer()
    {
        // Toggles the "expanded" class and keeps the flag in step with it.
        if (!_expandedKeybindLayout)
        {
            _keybindLayouts.AddToClassList("expanded");
            _expandedKeybindLayout = true;
        }
        else
        {
            _keybindLayouts.RemoveFromClassList("expanded");
            _expandedKeybindLayout = false;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateXpBar()
    {
        expBar.Setup();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnDestroy()
    {
        // Disposing the lobby panel runs its OnExit, which detaches its Photon and speech
        // callbacks and disposes the buddies.
        _lobbyPanel.Dispose();

        
        
        // The rank icon texture is released only if one exists.
        if (_playerRankIconTemp)
        {
            _playerRankIconTemp.Release();
        }
    }
}
