using System;
using System.Collections;
using CG;
using CG.Client;
using CG.Client.PlayerData;
using CG.Network;
using CG.Network.Photon;
using CG.Type.Sound;
using Photon.Pun;
using SYSALIN.Cloud;
using UI.Common.Elements;
using UI.Core;
using UI.Mutators;
using UI.Settings;
using UnityEngine;
using UnityEngine.UIElements;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Player = Photon.Realtime.Player;

/// <summary>
/// The lobby panel of the escape menu: its elements, their handlers and the lobby's settings.
/// </summary>
public partial class LobbyPanel
{
    public const string HIDDEN = "hidden";
    public const string GreyLabel = "grey-label";
    public const string LobbyNameError = "lobby-name__error";
    public const string LobbyNameHiddenCensored = "lobby-name__hidden-censored";

    static LobbyPanel _active;

    public VisualElement MidColumn;
    public bool _settingsDirty;

    public LobbyPanel(EscapeMenu menu, VisualElement root)
    {
        _active = this;
        _root = root;
        _lobbyBuddyPrefab = menu.LobbyBuddyPrefab;
        _playersContainer = root.Q("lobby-panel__container").Q("lobby-panel__player-container");
        _configPanel = root.Q("lobby-config");
        _configButton = root.Q("lobby-config-button");
        _lobbyNameField = root.Q<TextField>("lobby-name");
        _privateGameToggle = root.Q<Toggle>("lobby-private-game-toggle");
        _playerNamesToggle = root.Q<Toggle>("lobby-player-names-toggle");
        _mutatorsElementList = root.Q<MutatorsElementListVE>("lobby-mutators");
        _playerLimitLabel = root.Q<Label>("lobby-player-limit-label");
        _playerLimitVE = root.Q<SliderIntSettingEntryVE>("lobby-player-limit");
        _playerLimitVE.OriginalSetting = new PlayerLimitSetting();
        MidColumn = root.Q("lobby-panel__mid-column");

        _lobbyNameField.RegisterCallback<FocusOutEvent>(OnLobbyNameChanged);
        _lobbyNameField.RegisterCallback<FocusInEvent>(e =>
        {
            OnLobbyNameFocused(e);
            if (SteamService.Instance.IsSteamInBigPictureMode())
                SteamService.Instance.SetVirtualKeyboardEnabled(_lobbyNameField.value, OnVirtualKeyboardTextInputted);
        });
        _playerNamesToggle.RegisterValueChangedCallback(OnPlayerNamesToggleChanged);
        _configButton.RegisterCallback<ClickEvent>(_ => OnConfigToggled());
        _playerLimitVE.ValueChanged += OnPlayerLimitChanged;
        // Registered before the menu's own handler, which then sees the new privacy; the settings
        // are published on the next tick, once that handler has applied the forced limit.
        _privateGameToggle.RegisterValueChangedCallback(e =>
        {
            ClientConfig.Instance.data.groups[ClientConfig.PublicPrivateKey].p_isPrivate = e.newValue;
            _privateGameToggle.schedule.Execute(() => ApplyPublicPrivateSettings(() => { }));
        });
    }

    static StaticEnumerations.ConfigGroup Config => ClientConfig.Instance.data.groups[ClientConfig.PublicPrivateKey];

    public static bool IsLobbyHost => PhotonNetwork.CurrentRoom != null && PhotonNetwork.IsMasterClient;

    public bool ReadyButtonConditionsAreMet =>
        !_settingsDirty && !string.IsNullOrEmpty(_lobbyNameField.text) && _playerLimitVE.Value >= (PhotonNetwork.CurrentRoom?.PlayerCount ?? 1);

    /// <summary>
    /// Once the local player exists: it starts not ready, and the fields show the lobby's config.
    /// </summary>
    public IEnumerator Start()
    {
        yield return new WaitUntil(() => PhotonNetwork.LocalPlayer != null && ClientGame.Instance.LocalPlayer != null);
        if (PhotonNetwork.LocalPlayer.CustomProperties[PlayerReadyRPC.CustomPropertyKey] == null)
            PhotonNetwork.LocalPlayer.SetCustomProperty(PlayerReadyRPC.CustomPropertyKey, false);
        _playerLimitVE.SetValueWithoutNotify(Config.p_playerLimit);
        if (string.IsNullOrEmpty(_lobbyNameField.value))
            GetRoomName();
        EnableDisableFields();
    }

    /// <summary>
    /// Marks the player's entry ready or not; for the local player, also its ready property.
    /// </summary>
    public static void SetPlayerReady(string cloudID, bool ready)
    {
        _active._playersContainer.Q(cloudID)?.ToggleClass(PlayerReadyRPC.CustomPropertyKey, ready);
        if (cloudID == SimpleCloudID.Instance.GetCloudID())
            PhotonNetwork.LocalPlayer.SetCustomProperty(PlayerReadyRPC.CustomPropertyKey, ready);
        _active.OnRoomPropertiesUpdate(null);
    }

    public void SetPublicPrivateInfoDirty() => _settingsDirty = true;

    /// <summary>
    /// Keeps the lobby's name and limit when both are valid: a name, and room for the players in
    /// the room. Then onApplied runs, or onCensored for a censored name, and in a room the settings
    /// are published.
    /// </summary>
    public void ApplyPublicPrivateSettings(Action onApplied, bool censored = false, Action onCensored = null)
    {
        if (string.IsNullOrWhiteSpace(_lobbyNameField.text))
        {
            _lobbyNameField.AddToClassList(LobbyNameError);
            return;
        }
        if (_playerLimitVE.Value < (PhotonNetwork.CurrentRoom?.PlayerCount ?? 1))
        {
            _playerLimitLabel.AddToClassList(LobbyNameError);
            return;
        }
        Config.p_offlineName = _lobbyNameField.text;
        Config.p_playerLimit = _playerLimitVE.Value;
        _settingsDirty = false;
        (censored ? onCensored : onApplied)?.Invoke();
        if (PhotonNetwork.InRoom)
            OnSettingsChanged();
    }

    public partial class LobbyBuddy
    {
        public LobbyBuddy(bool isSelf = false) => _isSelf = isSelf;

        /// <summary>
        /// Takes the entry's elements and icon, hears the voice hub and shows the player's
        /// cosmetics; one's own entry also gets its mic toggle.
        /// </summary>
        public void Bind(Player player)
        {
            _player = player;
            Name = Root.Q<Label>("lobby-buddy__name");
            PromoteButton = Root.Q<Button>("lobby-buddy__promote");
            KickButton = Root.Q<Button>("lobby-buddy__kick");
            Mic = Root.Q<Toggle>("lobby-buddy__mic");
            MicLabel = Root.Q<Label>("lobby-buddy__mic-label");
            VoipIcon = Root.Q<StateVE>("lobby-buddy__voip");
            Icon = Root.Q("lobby-buddy__icon");
            // A projection icon, so that it takes the projection colour (ProjectionColorChanged).
            _iconAnim = PlayerProjectionMenuIconAnim.Create(player.CustomProperties["CUSTOM_AIO_KEY"]?.ToString(), null);
            FMODVicePresident.Instance.OnMicrophoneMuteChanged += MicrophoneMuteChanged;
            FMODVicePresident.Instance.OnMuteStateChanged += MuteStateChanged;
            CosmeticsChanged(player.CustomProperties);
            if (!_isSelf)
                return;
            Mic.RegisterValueChangedCallback(MicTogglePressed);
            UpdateMic(!LobbyVoiceController.LocalMuteSetting);
        }

        // Shows the projection and its colour that the player's properties hold.
        public void CosmeticsChanged(Hashtable properties)
        {
            if (properties["COSMETIC_Projection"] is ProjectionCosmetic projection)
                ProjectionChanged(projection);
            if (properties["COSMETIC_ProjectionColor"] is ProjectionColorCosmetic color)
                ProjectionColorChanged(color);
        }
    }
}
