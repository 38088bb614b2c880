/*
 * Chooses an icon sprite for an input binding and paints it as a UI Toolkit element's background.
 * A collection is looked up first by the current device ID from InputDeviceObserver, then by
 * runtime platform. The chosen collection is then searched for the binding's path. When no
 * collection or no icon matches, the element is left untouched and false is returned.
 * DumpAllGamepadPaths is a diagnostic that logs every control path of the profile's primary
 * gamepad.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;

// asset to contain all icon collections and its defualt resources if icon not found.
[CreateAssetMenu(menuName = "ScriptableObjects/Input/ControllerIconCollections")]
public class InputDeviceIconCollections : ScriptableObject
{
    public const string KEYBIND_ICON_STYLE = "keybind-icon-style";
    public const string STEAMDECK_DEVICE_ID = "SteamOS";

    public Sprite FillMaskFallback;
    public ControllerIconCollection[] collections;

    // set ve background by inputBinding (automatically find controller collection)
    public bool TrySetIcon(InputBinding inputBinding, VisualElement targetVE)
    {
        // A composite binding is looked up by its own path. Any other binding uses effectivePath,
        // which reflects a rebind override, so a key rebound by the player shows the new key's
        // icon.
        string bindedKeyPath = !inputBinding.isComposite ? inputBinding.effectivePath : inputBinding.path;
        return TrySetIcon(bindedKeyPath, targetVE); 
    }

    // find the controller collection and set the icon
    public bool TrySetIcon(string inputPath, VisualElement targetVE)
    {
        ControllerIconCollection collection = GetIconCollection();
        // With no matching collection the icon stays null, so both "no collection" and "no icon"
        // end in the false return.
        ControllerIconCollection.Icon icon = collection != null ? collection.FindIcon(inputPath) : null;
        if (icon == null)
            return false;

        SetBackgroundSprite(targetVE, icon.Sprite);
        return true;
    }

    // get IconCollection
    public ControllerIconCollection GetIconCollection() 
    {
        // A collection listing the exact device ID takes precedence over any platform match.
        ControllerIconCollection collection = FindIconCollectionByDeviceID(InputDeviceObserver.m_CurrentDeviceID);

        if(collection == null)
            collection = FindIconCollectionByPlatform();

        return collection;
    }

    public RuntimePlatform GetPlatform() {
        // On a Steam Deck with keyboard as the input source, this reports Android instead of the
        // real platform. A collection listing Android is then the platform fallback there.
        if (InputDeviceObserver.currentInputDeviceSource == InputDeviceSource.Keyboard && SteamUtils.IsSteamRunningOnSteamDeck())
            return RuntimePlatform.Android; 

        return Application.platform;
    }

    // get iconCollection by deviceID
    public ControllerIconCollection FindIconCollectionByDeviceID(string deviceID)
    {
        // Collections are checked in array order and the first one containing the ID is returned,
        // so earlier entries shadow later ones that list the same ID.
        for (int i = 0; i < collections.Length; i++)
        {
            if (collections[i].ContainsDeviceID(deviceID))
                return collections[i]; // Controller collection for a specific device ID.
        }
        return null;
    }

    // get iconCollection by platform
    public ControllerIconCollection FindIconCollectionByPlatform() 
    {
        // The platform comes from GetPlatform, so the Steam Deck keyboard case above also changes
        // which collection is found here.
        RuntimePlatform currentPlatform = GetPlatform(); 
        for (int i = 0; i < collections.Length; i++)
        {
            if (collections[i].ContainsPlatform(currentPlatform))
                return collections[i]; // Platform icon collection is the fallback when no device collection matches.
        }
        return null;
    }

    // set the background image of targetframe with the icons sprite
    public void SetBackgroundSprite(VisualElement ve, Sprite sprite) => ve.style.backgroundImage = new StyleBackground(sprite);
    public void DumpAllGamepadPaths()
    {
        // The device is resolved from the current profile's stored primary gamepad ID;
        // InputSystem.GetDeviceById gives null when no such device exists.
        InputDevice pCurrentPad = InputSystem.GetDeviceById(ProfileInfoManager.m_CurrentProfile.PrimaryPlayerGamepad);

        // On a Steam Deck, this logs the error and returns even when a device was found, so no
        // paths are ever dumped there.
        if (pCurrentPad == null || SteamUtils.IsSteamRunningOnSteamDeck())
        {
            Debug.LogError($"Device is null {pCurrentPad}, controller is {(SteamUtils.IsSteamRunningOnSteamDeck() ? "Steam Deck" : "Desktop/Controller Type")}" +
                $"({(SteamUtils.IsSteamRunningOnSteamDeck() ? SteamManager.Initialized.ToString() : "X")})");

            return;
        }

        Debug.LogWarning("Dev name:" + pCurrentPad.name);

        Debug.LogWarning($"SIZE {RuntimePlatform.Android}");
        // Each control is logged with its full path, which is the string form that Icon.InputPath
        // entries are compared against.
        foreach (var p in pCurrentPad.allControls)
        {
            Debug.LogWarning("Control: " + p.name + " | path: " + p.path + ", displayName" + p.displayName + ", shortName" + p.shortDisplayName);
        }

        Debug.LogWarning("[END]");
    }
}
