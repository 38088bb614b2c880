// The Steam and player-input part of the scene: the Steam client and service with the invite
// dialog and its view, the input device observer, and a player whose input comes from a
// PlayerInput with its action asset.
using CG;
using CG.Network;
using Steamworks;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;

static partial class Program
{
    static void BuildSteam()
    {
        SteamHost.Friends.Add(new CSteamID(76561197960265730));
        SteamHost.PersonaNames[new CSteamID(76561197960265730)] = "Friend";
        InputSystem.AddDevice("Keyboard", "space");
        InputSystem.AddDevice("Mouse", "position");

        new GameObject("Steam Manager").AddComponent<SteamManager>();
        var steam = new GameObject("Steam Service").AddComponent<SteamService>();
        steam.steamInvitePrefab = new GameObject("Steam Invite Dialog");
        steam.steamInvitePrefab.SetActive(false);
        var dialog = steam.steamInvitePrefab.AddComponent<SteamInviteDialog>();
        dialog.UIDoc = steam.steamInvitePrefab.AddComponent<UIDocument>();
        dialog.UIDoc.visualTreeAsset = Resources.Load<VisualTreeAsset>("SteamInviteDialog");
        new GameObject("Input Device Observer").AddComponent<InputDeviceObserver>();
        new GameObject("App Manager").AddComponent<AppManager>();
        new GameObject("Scene Manager").AddComponent<ToolClasses.SceneManager>();
        new GameObject("Game Settings").AddComponent<GameSettingsManager>();
        new GameObject("Match Service").AddComponent<MatchServiceManager>();

        var actions = ScriptableObject.CreateInstance<InputActionAsset>();
        var keybinds = actions.AddActionMap("Default");
        keybinds.AddAction("Jump", binding: "<Keyboard>/space");
        keybinds.AddAction("MousePosition", binding: "<Mouse>/position");
        PlayerMatchData.Local.SetKeybinds(keybinds.id);

        var player = new GameObject("Player");
        player.AddComponent<UnityEngine.InputSystem.PlayerInput>().actions = actions;
        player.AddComponent<PlayerInputSystem>();
        // The profile as loaded for the signed-in player.
        ProfileInfoManager.m_CurrentProfile = new ProfileInfoManager.ProfileInfo();
    }
}
