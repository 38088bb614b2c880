/*
 * Shows one LobbyBuddy entry per Photon room player and keeps the entries in step through Photon's
 * in-room callbacks, which OnEnter registers and OnExit removes along with the speech handler and
 * every buddy. AddPlayerToPanel builds an entry from a template, binds the player and wires
 * promote and kick buttons that act only on the master client. Edits to the lobby name, player
 * limit and privacy go through ApplyPublicPrivateSettings, and OnSettingsChanged publishes rule
 * names, name, limit, privacy and build version as room properties, which raise
 * OnRoomPropertiesUpdate on each client. LobbyBuddy handles one entry's voice icon, mic toggle and
 * projection icon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using CG;
using CG.Client;
using CG.Client.Combat.MonsterProjection;
using CG.Client.Player;
using CG.Client.PlayerData;
using SYSALIN.Cloud;
using CG.DataTable;
using CG.Network;
using CG.Network.Photon;
using CG.Player.Device;
using CG.Steam;
using CG.Type;
using CG.Type.Sound;
using DG.Tweening;
using ExitGames.Client.Photon;
using Gameplay;
using Gameplay.Inventory;
using Photon.Pun;
using Photon.Realtime;
using UI;
using UI.Common.Elements;
using UI.Core;
using UI.Mutators;
using UI.Settings;
using UnityEngine;
using UnityEngine.UIElements;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public partial class LobbyPanel : IInRoomCallbacks, IDisposable
{
    /// <summary>
    /// SHOW_CONFIG and SPEAKING are USS class names toggled on the config panel and on player
    /// entries below.
    /// </summary>
    public const string SHOW_CONFIG = "lobby-config__show";
    public const string LEADER = "lobby-leader";
    public const string SELF = "lobby-self";
    public const string HUD_LEADER = "player-hud__leader";
    public const string SPEAKING = "player-speaking";
    public const string MIC_SPEAKING = "voip-icon__speaking";
    public const string MIC_OFF = "voip-icon__off";
    public const string MIC_MUTED = "voip-icon__muted";

    public VisualElement _root;

    public VisualElement _playersContainer;
    public VisualElement _configPanel;
    public VisualElement _configButton;
    public TextField _lobbyNameField;
    public Toggle _privateGameToggle;
    public Toggle _playerNamesToggle;
    public VisualTreeAsset _lobbyBuddyPrefab;
    public Button _inviteFriendsButton;
    
    public MutatorsElementListVE _mutatorsElementList;

    public Label _playerLimitLabel;
    public SliderIntSettingEntryVE _playerLimitVE;

    /// <summary>
    /// One buddy per room player; Dictionary.Add throws on a duplicate key, so a player has to be
    /// removed, or the map cleared as RemoveAll does, before being added again.
    /// </summary>
    public Dictionary<Player, LobbyBuddy> _lobbyBuddies = new();
    public readonly AutoUnsubscribeCollection _listener = new();
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnEnter()
    {
        // Set without notify, so the private toggle's change handler does not reapply the forced
        // config on entry.
        _privateGameToggle.SetValueWithoutNotify(ClientConfig.Instance.data.groups[ClientConfig.PublicPrivateKey].p_isPrivate);
        
        // Registers for Photon room callbacks; OnExit removes the registration.
        PhotonNetwork.AddCallbackTarget(this);
        
        _lobbyNameField.SetEnabled(PublicPrivateConfig.CanChangeName);
        _playerLimitVE.SetEnabled(PublicPrivateConfig.CanChangeLimit);

        SetText(ClientConfig.Instance.data.groups[ClientConfig.PublicPrivateKey].p_offlineName);

        // Initialize has to run before the OnJoined line below, which indexes _lobbyBuddies by the
        // local player and needs the buddy created here.
        Initialize();
        
        FMODVicePresident.Instance.OnSpeechStateChanged += SpeechDetected;
        
        // Queued Steam IDs are force-kicked, then the queue is emptied so each one is kicked once.
        LobbyVoiceController.steamIDsToRemove.ForEach(PlayerRPCs.ForceKickPlayerRPC);
        LobbyVoiceController.steamIDsToRemove.Clear();
        
        _lobbyBuddies[ClientGame.Instance.LocalPlayer.p_photonPlayer].OnJoined((SimpleCloudID.Instance.GetCloudID()));
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnExit()
    {
        PhotonNetwork.RemoveCallbackTarget(this);
        FMODVicePresident.Instance.OnSpeechStateChanged -= SpeechDetected;

        // Every buddy is disposed and the map emptied, so a later OnEnter rebuilds them from the
        // room.
        foreach (var (_, buddy) in _lobbyBuddies)
        {
            buddy.Dispose();
        }
        
        _lobbyBuddies.Clear();
        
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RefreshMutatorsFromHub()
    {
        Debug.LogWarning("RefreshMutatorsFromHub");
        // Offline, the list reloads from its own source; an empty source also triggers a load, so
        // offline with an empty source it loads twice.
        if (!PhotonNetwork.IsConnected)
        {
            Debug.LogWarning("Not connected");
            _mutatorsElementList.TryLoad(_mutatorsElementList._source);
        }
        
        //We need to recreate the mutators if we are re-entering from another scene
        if (_mutatorsElementList._source.Count == 0)
        {
            _mutatorsElementList.TryLoad(_mutatorsElementList._source);
        }
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnVirtualKeyboardTextInputted(string keyboardInput)
    {
        SetText(keyboardInput);
        // The flag is true when the raw text is inappropriate or its censored form is
        // hidden-censored; the first delegate clears both name classes, the second marks the field
        // hidden-censored.
        ApplyPublicPrivateSettings(delegate
        {
            if (_lobbyNameField != null)
            {
                _lobbyNameField.RemoveFromClassList(LobbyNameError);
                _lobbyNameField.RemoveFromClassList(LobbyNameHiddenCensored);
            }
        }, PlayFabManager.Instance.IsNameInappropriate(keyboardInput) || PlayFabManager.Instance.IsNameHiddenCensored(PlayFabManager.Instance.TryCensorShounen(keyboardInput)), delegate
        {
            if (_lobbyNameField != null)
            {
                _lobbyNameField.RemoveFromClassList(LobbyNameError);
                _lobbyNameField.AddToClassList(LobbyNameHiddenCensored);
            }
        });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Reset()
    {
        _playersContainer.Clear();
        // The limit goes to 0 without raising its change handler.
        _playerLimitVE.SetValueWithoutNotify(0);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void GetRoomName()
    {
        // The offline name of the private or public group is chosen by the stored privacy flag;
        // unlike SetValueWithoutNotify, assigning value sends a change event when the text
        // differs.
        _lobbyNameField.value = ClientConfig.Instance.data.groups[ClientConfig.PublicPrivateKey].p_isPrivate ? StaticEnumerations.ConfigGroup.PrivateGames.p_offlineName : StaticEnumerations.ConfigGroup.PublicGames.p_offlineName;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Initialize()
    {
        RefreshMutatorsFromHub();
        //If we are currently in a room, update
        if (PhotonNetwork.CurrentRoom != null)
        {
            // Outside a room no buddies are created.
            foreach (var player in PhotonNetwork.CurrentRoom.Players.Values) AddPlayerToPanel(player);
            
            // Lobby voice is updated once every player has an entry.
            LobbyVoiceController.OnUpdateLobbyVoice.Invoke();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddPlayerToPanel(Player player)
    {
        // Without a template no entry is built and no buddy is recorded for this player.
        if (_lobbyBuddyPrefab == null)
        {
            return;
        }

        // Missing cosmetic properties are only logged; the entry is still built.
        foreach (var variable in PlayerCosmeticsData.GetAllCosmeticTypes())
        {
            var hasCosmetic = player.CustomProperties.TryGetValue(variable, out var cosmeticData);
            if (!hasCosmetic)
            {
                Debug.LogWarning($"Player {player.NickName} did not have their {variable} data set in their Hashtable. THIS IS VERY WRONG!!");
            }
        }

        LobbyBuddy buddy = new(player.IsLocal)
        {
            Root = _lobbyBuddyPrefab.CloneTree("lobby-buddy")
        };
        // Bound and recorded before its root joins the player container.
        buddy.Bind(player);
        
        _lobbyBuddies.Add(player, buddy);

        buddy.Root.SetData(player);
        
        _root.Q("lobby-panel__container").Q("lobby-panel__player-container").Add(buddy.Root);
        
        // Once attached, the buddy is tracked for disposal together with this panel.
        buddy.Root.OnAttached(() => Disposable.TrackDisposer(this, buddy));
        
        // Promote and kick act only while this client is the master client, which it may become
        // after the panel is built.
        {
            buddy.PromoteButton.RegisterCallback<ClickEvent>((ev) =>
            {
                if (!PhotonNetwork.IsMasterClient) return;
                // The menu stack is cleared before the host role is handed over.
                MenuStack.Clear();
                SetPlayerHost(player);
            });
            
            buddy.KickButton.RegisterCallback<ClickEvent>((ev) =>
            {
                if (!PhotonNetwork.IsMasterClient) return;
                foreach (var item in _playersContainer.Children())
                {
                    // Every player entry stops taking pointer input before the kick is sent.
                    item.pickingMode = PickingMode.Ignore;
                }
                KickPlayer(player);
            });
        }
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemoveAll()
    {
        if (PhotonNetwork.InRoom == false)
        {
            //If a player leaves and it was the last client in the game, our player is still probably in the lobby so this whole thing is redundant.
            return;
        }
        
        // Clears the container, disposes buddies from an array copy of the values, empties the
        // map, then rebuilds from the room's current players.
        _playersContainer.Clear();

        foreach (var buddy in _lobbyBuddies.Values.ToArray())
        {
            Disposable.Dispose(buddy);
        }
        _lobbyBuddies.Clear();

        foreach (var player in PhotonNetwork.CurrentRoom.Players.Values)
        {
            AddPlayerToPanel(player);
        }
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemovePlayerFromPanel(Player player)
    {
        // Players without an entry are ignored.
        if (_lobbyBuddies.ContainsKey(player))
        {
            Disposable.Dispose(_lobbyBuddies[player]);
            
            _lobbyBuddies.Remove(player);
        }
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void KickPlayer(Player player)
    {
        // The kick RPC reaches all clients through the server and names the player by its
        // CUSTOM_AIO_KEY property.
        ClientGame.Instance.LocalPlayer.LocalPlayerManager.RPC(RpcTarget.AllViaServer, "KickPlayer", player.CustomProperties["CUSTOM_AIO_KEY"]);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetPlayerHost(Player player)
    {
        player.SetMasterClient();
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SpeechDetected(string cloudID, bool isSpeaking)
    {
        // Finds the entry whose element name is the speaker's cloud ID and sets the speaking class
        // to match isSpeaking.
        _playersContainer.Q(cloudID).ToggleClass(SPEAKING, isSpeaking);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnLobbyNameChanged(FocusOutEvent evt)
    {
        // On focus out, the same checks as for virtual keyboard input decide which class the name
        // field gets.
        var inappropriateName = PlayFabManager.Instance.IsNameInappropriate(_lobbyNameField.text);
        var hiddenCensored = PlayFabManager.Instance.IsNameHiddenCensored(PlayFabManager.Instance.TryCensorShounen(_lobbyNameField.text));
        ApplyPublicPrivateSettings(delegate
        {
            _lobbyNameField.RemoveFromClassList(LobbyNameError);
            _lobbyNameField.RemoveFromClassList(LobbyNameHiddenCensored);
        }, inappropriateName || hiddenCensored, delegate
        {
            _lobbyNameField.RemoveFromClassList(LobbyNameError);
            _lobbyNameField.AddToClassList(LobbyNameHiddenCensored);
        });
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnLobbyNameFocused(FocusInEvent evt)
    {
        SetPublicPrivateInfoDirty();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetText(string text)
    {
        _lobbyNameField.value = text;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnPlayerNamesToggleChanged(ChangeEvent<bool> evt)
    {
        // The choice goes into the local player's Photon properties when they exist; every buddy's
        // name is then shown or hidden locally.
        if(PhotonNetwork.LocalPlayer.CustomProperties != null)
            PhotonNetwork.LocalPlayer.SetCustomProperty("NAME_VISIBILITY_KEY", _playerNamesToggle.value);
        
        foreach (var item in _lobbyBuddies.Values)
        {
            item.Name.SetActive(_playerNamesToggle.value);
        }
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnConfigToggled()
    {
        _configPanel.ToggleInClassList(SHOW_CONFIG);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnPlayerLimitChanged(int newLimit)
    {
        // Player entries stop taking pointer input before the settings are applied; the delegate
        // clears the error class on the limit label.
        foreach (var item in _playersContainer.Children())
        {
            item.pickingMode = PickingMode.Ignore;
        }
        
        ApplyPublicPrivateSettings((() => _playerLimitLabel.RemoveFromClassList(LobbyNameError)));
    }
    
    //happens after ap[plyPublicPrivateSettings, will detect lobby name and room player limit are both valid
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnSettingsChanged()
    {
        this.RunOnceVEAttached(() =>
        {
            Button okButton = _root.Q<Button>("join-ready");

            //local variable keeps the button from disappearing if one player applies settings while another has already checked ready
            var amIReady = PhotonNetwork.LocalPlayer.CustomProperties[PlayerReadyRPC.CustomPropertyKey].Equals(true);

            // The ready button gets the ready class only when the ready conditions hold and the
            // local player is not already marked ready.
            if (ReadyButtonConditionsAreMet && !amIReady)
            {
                okButton.AddToClassList(PlayerReadyRPC.CustomPropertyKey);
            }
            else
            {
                okButton.RemoveFromClassList(PlayerReadyRPC.CustomPropertyKey);
            }

            //just make sure nothing crazy is happening
            if (PlayFabManager.Instance.IsNameInappropriate(_lobbyNameField.text) || _playerLimitVE.Value - 1 < PlayerPrefsCache.EnemyWardrobeNeverOwned.Save().Count)
            {
                // Publishing is skipped for an inappropriate name, or when the limit minus one is
                // below the count returned by the cache: a limit of 4 with a count of 4 gives 3 <
                // 4 and skips.
                return;
            }

            string ver = PlayFabManager.Instance.GetBuildVersion();
            
            // The ready key carries the type names of all rules; the other keys carry the lobby
            // name, player limit, privacy flag and build version.
            Hashtable props = new Hashtable{{ PlayerReadyRPC.CustomPropertyKey, CGRuleManager.allRules.ConvertAll(r => r.GetType().Name) }, { PublicPrivateConfig.LobbyNameKey, _lobbyNameField.text }, {PublicPrivateConfig.PlayerLimitKey, _playerLimitVE.Value}, {ClientConfig.PublicPrivateKey, ClientConfig.Instance.data.groups[ClientConfig.PublicPrivateKey].p_isPrivate}, { PlayerReadyRPC.BuildVersionKey, ver} };
            // Setting room properties makes Photon raise OnRoomPropertiesUpdate on each client in
            // the room.
            PhotonNetwork.CurrentRoom.SetCustomProperties(props);

            // Only the lobby host keeps the private toggle enabled.
            _root.Q<Toggle>("lobby-private-game-toggle").SetEnabled(IsLobbyHost);
        });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnPlayerEnteredRoom(Player newPlayer)
    {
        // A player without CUSTOM_AIO_KEY is logged and not added.
        if (!newPlayer.CustomProperties.ContainsKey("CUSTOM_AIO_KEY"))
        {
            Debug.LogError("HOW DOES A PLAYER JOIN WITHOUT AIO KEY!?!??!");            
        }
        else
        {
            // The local buddy's OnJoined runs again, which puts back the muted icon when the local
            // account has a ban status.
            _lobbyBuddies[ClientGame.Instance.LocalPlayer.p_photonPlayer].OnJoined((SimpleCloudID.Instance.GetCloudID()));
            
            // Counted before the newcomer is added: with 2 buddies the config button is hidden.
            if (_lobbyBuddies.Count < 4)
            {
                _configButton.AddToClassList(HIDDEN);
            }
            
            AddPlayerToPanel(newPlayer);
        }
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnPlayerLeftRoom(Player otherPlayer)
    {
        RemovePlayerFromPanel(otherPlayer);
        
        // After removal the config button shows again when the remaining count is at or below the
        // group's player limit, such as 3 left with a limit of 4.
        if (_lobbyBuddies.Count <= ClientConfig.Instance.data.groups[StaticEnumerations.PublicPrivateKey].p_playerLimit)
        {
            _configButton.RemoveFromClassList(HIDDEN);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
    {
        // DO NOT RESET set lobby button state before checking if the value is already what it should be
        // invokers include power button (initial or cancel), duplicate true on time out, dupe true at all other times
        
        if (propertiesThatChanged != null && PhotonNetwork.LocalPlayer.CustomProperties[PlayerReadyRPC.CustomPropertyKey].Equals(
                propertiesThatChanged[PlayerReadyRPC.CustomPropertyKey]))
        {
            // Returns early when the local player's ready value equals the changed room value
            // under the same key; a null argument, as passed by OnMasterClientSwitched, skips this
            // check.
            return;
        }
        
        if (_mutatorsElementList != null)
        {
            // Mutators are reloaded from the title cache, parsed through PlayFabManager.
            _mutatorsElementList.TryLoad(PlayfabTitleInfoCache.MutatorsInt.Load((y) => PlayFabManager.Instance.LoadMutatorsFromString(y)));
        }
        // set lobby button state
        if (_root != null && PhotonNetwork.LocalPlayer.CustomProperties[PlayerReadyRPC.CustomPropertyKey].Equals(true))
        {
            // The cancel button gets the ready class exactly when the local player's ready
            // property is true.
            _root.Q("lobby-panel__button-group").Q("join-cancel").AddToClassList(PlayerReadyRPC.CustomPropertyKey);
        }
        else if (_root != null)
        {
            _root.Q("lobby-panel__button-group").Q("join-cancel").RemoveFromClassList(PlayerReadyRPC.CustomPropertyKey);
        }
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
    {
        if (changedProps.ContainsKey(PlayerPVPData.PVPKey))
        {
            // A PVP key change flips the grey class on that player's name; the class is toggled
            // rather than set, so each change reverses it.
            _playersContainer.Q(targetPlayer.CustomProperties["CUSTOM_AIO_KEY"].ToString()).Q<Label>("lobby-buddy__name").ToggleInClassList(GreyLabel);
        }

        if (_lobbyBuddies.TryGetValue(targetPlayer, out LobbyBuddy lobbyBuddy))
        {
            // The player data is set again the next time the entry attaches to a panel, while
            // cosmetics are updated now.
            lobbyBuddy.Root.RegisterOneTimeCallback<AttachToPanelEvent>((e) => lobbyBuddy.Root.SetData(targetPlayer));
            lobbyBuddy.CosmeticsChanged(changedProps);
        }
        else
        {
            Debug.LogWarning("su3tHN4W65wW");
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnableDisableFields()
    {
        bool isPublic = ClientConfig.Instance.data.groups[ClientConfig.PublicPrivateKey].p_isPrivate == false;

        float x = MidColumn.style.width.value.value;
        
        if (isPublic)
        {
            // The middle column is 288 wide for public games and 428 for private ones; the value
            // read above is always replaced.
            x = 288;
            MidColumn.style.width = x;
        }
        else
        {
            x = 428;
            MidColumn.style.width = x;
        }
        
        // Name and limit rows are shown only for private games, and they are enabled in public
        // games, for the host, or outside a room.
        _lobbyNameField.parent.parent.SetActive(!isPublic);
        _playerLimitVE.SetActive(!isPublic);
        
        _lobbyNameField.SetEnabled(isPublic || IsLobbyHost || PhotonNetwork.CurrentRoom == null);
        _playerLimitVE.SetEnabled(isPublic || IsLobbyHost || PhotonNetwork.CurrentRoom == null);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnMasterClientSwitched(Player newMasterClient)
    {
        // Promote buttons are shown only while this client is the master client.
        _playersContainer.Children().ToList().ForEach((x) => x.Q<Button>("lobby-buddy__promote").SetDisplay(PhotonNetwork.IsMasterClient));
        
        // Passing null skips the early return there, so the cancel button state is recomputed.
        OnRoomPropertiesUpdate(null);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Dispose()
    {
        // OnExit removes the callbacks and disposes every buddy; the listener collection goes
        // last.
        OnExit();
        foreach (var saved in _lobbyBuddies.ToArray())
        {
            Disposable.Dispose(saved.Value.Root);
        }
        _listener?.Dispose();
    }
    
    public partial class LobbyBuddy : IDisposable
    {
        /// <summary>
        /// The handlers below act only when the cloud ID they receive equals this root's name.
        /// </summary>
        public VisualElement Root;
        
        public VisualElement Icon;
        public Label Name;
        public Label MicLabel;
        public StateVE VoipIcon;
        public Toggle Mic;
        public Button PromoteButton;
        public Button KickButton;
        
        public IconAnimator _iconAnim;
        
        public readonly bool _isSelf;
        /// <summary>
        /// The last remote mute state applied, so a repeat of the same state leaves the icon alone.
        /// </summary>
        public bool _mutedRemote;

        public Player _player;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MicrophoneMuteChanged(string cloudID, bool state)
        {
            this.RunOnceVEAttached(() =>
            {
                if (cloudID == Root.name)
                {
                    // A true state shows the On icon and false the Off icon.
                    VoipIcon.SetState( state ? StaticEnumerations.VoipIconState.On : StaticEnumerations.VoipIconState.Off, true);
                }
            });

        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MuteStateChanged(string cloudID, bool state)
        {
            this.RunOnceVEAttached(() =>
            {
                if (cloudID == Root.name && state != _mutedRemote)
                {
                    VoipIcon.SetState(state ? StaticEnumerations.VoipIconState.Muted : StaticEnumerations.VoipIconState.Off, true);
                    _mutedRemote = state;
                }
            });

        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnJoined(string cloudID)
        {
            this.RunOnceVEAttached(() =>
            {
                // Acts only on the entry named with the local cloud ID, and only when the local
                // account has a ban status; the icon then shows Muted.
                if (cloudID.Equals(Root.name) && cloudID.Equals(SimpleCloudID.Instance.GetCloudID()))
                {
                    if (SimpleCloudID.Instance.HasBanStatus())
                    {
                        VoipIcon.SetState(StaticEnumerations.VoipIconState.Muted, !_isSelf);
                    }
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateMic(bool muted)
        {
           // Set without notify, so MicTogglePressed does not run.
           this.RunOnceVEAttached(() => Mic.SetValueWithoutNotify(muted));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateMicLabel()
        {
            // The mic label shows while the toggle is off.
            this.RunOnceVEAttached(() => MicLabel.SetActive(!Mic.value));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MicTogglePressed(ChangeEvent<bool> evt)
        {
            this.RunOnceVEAttached(() =>
            {
                // A true toggle value mutes: the microphone is muted, the local mute setting
                // becomes false, the setting is applied and the icon shows Off; false unmutes and
                // shows On.
                NetworkSettingsManager.muteMicrophone(evt.newValue);
                LobbyVoiceController.LocalMuteSetting = !evt.newValue;
                NetworkSettingsManager.applyMicrophone();
                VoipIcon.SetState(evt.newValue ? StaticEnumerations.VoipIconState.Off : StaticEnumerations.VoipIconState.On);

                UpdateMicLabel();
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProjectionChanged(CG.Client.PlayerData.ProjectionCosmetic playerProjection)
        {
            // The choice reads the local player's type, not this entry's player: on a Sim client
            // every entry gets the monster icon. Otherwise the default projection gets the default
            // icon and any other projection its own icon, each keeping the current icon id.
            if (ClientGame.Instance.LocalPlayer.Type == StaticEnumerations.PlayerType.Sim)
            {
                _iconAnim.Convert(MonsterProjectionMenuIconAnim.Create(_iconAnim._k_id));
            }
            else if (playerProjection == PlayerCosmeticsData.Provider.GetCosmeticMenu().GetDefaultCosmetic(StaticEnumerations.CosmeticType.Projection))
            {
                _iconAnim.Convert(DefaultIconAnim.Create(_iconAnim._k_id));
            }
            else
            {
                _iconAnim.Convert(PlayerProjectionMenuIconAnim.Create(_iconAnim._k_id, playerProjection));
            }

        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProjectionColorChanged(ProjectionColorCosmetic preset)
        {
            // Only a projection icon takes a color material; other icons ignore the preset.
            if (_iconAnim is PlayerProjectionMenuIconAnim iconAnim)
            {
                iconAnim.ProjectionColorMaterial = preset.GetMaterial();
            }
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // Removes the entry from the tree, disposes its icon animations, unhooks both mute
            // handlers, then passes itself to Disposable.NullOut, after which the buddy is not
            // used again.
            Root.RemoveFromHierarchy();
            _iconAnim.DisposeAll();
            FMODVicePresident.Instance.OnMicrophoneMuteChanged -= MicrophoneMuteChanged;
            FMODVicePresident.Instance.OnMuteStateChanged -= MuteStateChanged;
            Disposable.NullOut(this);
        }
        
    }
}
