/*
 * Tests controller icon lookup and keybind-following input reading, using input devices that the
 * tests add and set. The constructor resets Steam host state and creates a SteamManager before
 * each test. Collection builds a one-icon collection for a single device id and platform, and the
 * icon tests check TrySetIcon as the last-used device changes. The keybind tests build action
 * maps, point the local player's match data at one of them and check that PlayerInputSystem reads
 * buttons and axes from the selected map.
 */
using System.IO;
using CG;
using CG.Network;
using Steamworks;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;
using Xunit;

public class InputTests : EngineTest
{
    public InputTests()
    {
        SteamHost.Reset();
        new GameObject().AddComponent<SteamManager>();
    }

    static ControllerIconCollection Collection(string path, Sprite sprite, string device, RuntimePlatform platform)
    {
        var c = ScriptableObject.CreateInstance<ControllerIconCollection>();
        c.DeviceIDs = new[] { device };
        c.RuntimePlaforms = new[] { platform };
        c.Icons = new[] { new ControllerIconCollection.Icon { InputPath = path, Sprite = sprite } };
        return c;
    }

    [Fact]
    public void IconsComeFromTheLastUsedDeviceOrPlatformFollowingOverrides()
    {
        Sprite deck = new Sprite(), linux = new Sprite();
        var icons = ScriptableObject.CreateInstance<InputDeviceIconCollections>();
        icons.collections = new[] { Collection("<Keyboard>/k", deck, "SteamOS", RuntimePlatform.Android), Collection("<Keyboard>/space", linux, "", RuntimePlatform.LinuxPlayer) };
        var element = new VisualElement();
        new GameObject().AddComponent<InputDeviceObserver>();
        InputSystem.AddDevice("SteamOS", "buttonSouth");
        InputSystem.AddDevice("Keyboard", "space");

        InputSystem.Set("/SteamOS/buttonSouth", 1f);
        // After the SteamOS device is used, the binding's override path picks the first
        // collection's icon even though the binding path is space.
        Assert.True(icons.TrySetIcon(new InputBinding { path = "<Keyboard>/space", overridePath = "<Keyboard>/k" }, element));
        Assert.Equal(deck, element.style.backgroundImage.value.sprite);

        InputSystem.Set("/Keyboard/space", 0f);
        // After the keyboard is used, the second collection supplies the icon, and a path that no
        // collection holds returns false.
        Assert.True(icons.TrySetIcon("<Keyboard>/space", element));
        Assert.Equal(linux, element.style.backgroundImage.value.sprite);
        Assert.False(icons.TrySetIcon("<Keyboard>/x", element));

        SteamHost.OnSteamDeck = true;
        // On Steam Deck the SteamOS collection is returned even though the keyboard was used last.
        Assert.Equal(deck, icons.GetIconCollection().Icons[0].Sprite);
    }

    [Fact]
    public void TheProfilesGamepadPathsAreDumped()
    {
        var icons = ScriptableObject.CreateInstance<InputDeviceIconCollections>();
        ProfileInfoManager.m_CurrentProfile = new ProfileInfoManager.ProfileInfo { PrimaryPlayerGamepad = InputSystem.AddDevice("Gamepad", "buttonSouth").deviceId };

        icons.DumpAllGamepadPaths();
        // With a gamepad as the primary device, each control is logged with its path, display name
        // and short name.
        Assert.Contains("Control: buttonSouth | path: /Gamepad/buttonSouth, displayNamebuttonSouth, shortNamebuttonSouth", Logs);

        ProfileInfoManager.m_CurrentProfile.PrimaryPlayerGamepad = 0;
        icons.DumpAllGamepadPaths();
        // Id 0 finds no device, so the fallback message is logged instead.
        Assert.Contains("Device is null , controller is Desktop/Controller Type(X)", Logs);
    }

    [Fact]
    public void InputIsReadFromTheLocalKeybindMapAndFollowsIt()
    {
        InputSystem.AddDevice("Keyboard", "space", "j", "k");
        InputSystem.AddDevice("Mouse", "position", "scroll");
        var actions = ScriptableObject.CreateInstance<InputActionAsset>();
        var standard = actions.AddActionMap("Default");
        standard.AddAction("Jump", binding: "<Keyboard>/space");
        standard.AddAction("Zoom", binding: "<Mouse>/scroll");
        standard.AddAction("MousePosition", binding: "<Mouse>/position");
        var southpaw = actions.AddActionMap("Southpaw");
        var jump = southpaw.AddAction("Jump", binding: "<Keyboard>/k");
        // The player starts on the Default map, where Jump is space.
        PlayerMatchData.Local.SetKeybinds(standard.id);
        var player = new GameObject();
        player.AddComponent<UnityEngine.InputSystem.PlayerInput>().actions = actions;
        var input = player.AddComponent<PlayerInputSystem>();
        new GameObject().AddComponent<GameSettingsManager>();
        new GameObject().AddComponent<MatchServiceManager>();
        ProfileInfoManager.m_CurrentProfile = new ProfileInfoManager.ProfileInfo();

        InputSystem.Set("/Keyboard/space", 1f);
        InputSystem.Set("/Mouse/scroll", 0.25f);
        InputSystem.Set("/Mouse/position", new Vector2(3, 4));
        RunFrames(1);
        Assert.True(input.GetButtonDownInternal("Jump") && input.GetButtonInternal("Jump"));
        Assert.Equal(0.25f, input.GetAxisInternal("Zoom"));
        Assert.Equal(3, input.GetMousePosition().x);
        InputSystem.Set("/Keyboard/space", 0f);
        RunFrames(1);
        Assert.True(input.GetButtonUpInternal("Jump") && !input.GetButtonInternal("Jump"));

        // The custom file rebinds the Southpaw Jump binding to j by binding id. The file is
        // removed right after the switch, yet j still triggers Jump, so the override is applied
        // when the map is switched.
        File.WriteAllText(LocalSaveHelper.PATH + LocalSaveHelper.CUSTOM_KEYBINDS, $"{{\"bindings\":[{{\"id\":\"{jump.bindings[0].id}\",\"path\":\"<Keyboard>/j\"}}]}}");
        PlayerMatchData.Local.SetKeybinds(southpaw.id);
        LocalSaveHelper.RemoveFile(LocalSaveHelper.CUSTOM_KEYBINDS);
        InputSystem.Set("/Keyboard/j", 1f);
        Assert.True(input.GetButtonInternal("Jump"));

        // A non-owner ignores the keybind change: Jump stays on j instead of moving back to space.
        input.IsOwner = false;
        PlayerMatchData.Local.SetKeybinds(standard.id);
        Assert.True(input.GetButtonInternal("Jump"));

        input.IsOwner = true;
        input.enabled = false;
        input.enabled = true;
        Object.Destroy(player);
        PlayerMatchData.Local.SetKeybinds(southpaw.id);
        // Re-enabling as owner takes up the Default map chosen while it was not owner, and after
        // destroy the switch to Southpaw is ignored.
        Assert.Equal(standard.id, input._activeInputMapID);
    }

    [Fact]
    public void APlayerDisabledDuringItsSetupWaitFollowsNoKeybindsOnceDestroyed()
    {
        var player = new GameObject();
        player.AddComponent<UnityEngine.InputSystem.PlayerInput>().actions = ScriptableObject.CreateInstance<InputActionAsset>();
        var input = player.AddComponent<PlayerInputSystem>();
        input.enabled = false;
        // The component is disabled and re-enabled before the managers exist.
        input.enabled = true;
        new GameObject().AddComponent<GameSettingsManager>();
        new GameObject().AddComponent<MatchServiceManager>();
        ProfileInfoManager.m_CurrentProfile = new ProfileInfoManager.ProfileInfo();
        RunFrames(1);
        var keybinds = input._activeInputMapID;

        Object.Destroy(player);
        PlayerMatchData.Local.SetKeybinds(System.Guid.NewGuid());
        // The map id read after that frame must stay the same once the player is destroyed and a
        // new keybind id is set.
        Assert.Equal(keybinds, input._activeInputMapID);
    }
}
