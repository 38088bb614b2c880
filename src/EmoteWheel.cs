/*
 * Builds a radial selection menu and attaches it under the GameplayManager's UI root once the end
 * of the frame after Start is reached, recording the slot index the menu reports as selected. Open
 * and Close toggle the menu's display. Close also hands back the emote at the recorded slot, taken
 * from a copy of Data.Emotes.Wheel, and clears the recorded slot.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UI.Core.Audio;
using UI.Ping;
using UnityEngine;
using UnityEngine.UIElements;
using Gameplay;

public class EmoteWheel : MonoBehaviour, IWheelMenu
{
    public const string RADIAL_OPTIONS_STYLE = "radial-options__six";

    public VisualTreeAsset Prefab;
    public UIAudioProvider uiAudio;

    public UIDocument doc;
    public RadialSelectionMenuVE radialMenu;
    /// <summary>
    /// -1 means no slot is chosen; Close resets it to this value.
    /// </summary>
    public int selectedIndex = -1;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake()
    {
        

        if (uiAudio == null)
        {
            Debug.LogError("Missing UIAudioProvider reference!");
        }

        if (doc == null)
        {
            Debug.LogError("Missing UIDocument reference!");
        }
        
        
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public IEnumerator Start()
    {
        doc.visualTreeAsset = Prefab;
        doc.rootVisualElement.AddToClassList(RADIAL_OPTIONS_STYLE);
        
        radialMenu = new RadialSelectionMenuVE();
        radialMenu.style.position = Position.Absolute;
        radialMenu.Init((index, ve) =>
        {
            selectedIndex = index;
        });
        // radialMenu already exists at this point but is not attached to any UI root until the
        // coroutine resumes at the end of the frame.
        yield return new WaitForEndOfFrame();

        var root = FindFirstObjectByType<GameplayManager>().uiRootVE;
        root.Add(radialMenu);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public List<Emote> GetSelectedEmotes()
    {
        // A new list is returned, so callers changing it leave the source collection untouched.
        return new List<Emote>(Data.Emotes.Wheel);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Close(out object selection)
    {
        // The chosen slot's emote is reported, or null when no slot was chosen since the last Close.
        selection = GetSelectedEmotes().ElementAtOrDefault(selectedIndex);
        selectedIndex = -1;

        if (radialMenu == null || radialMenu.style == null)
        {
            return;
        }
        
        radialMenu.style.display = DisplayStyle.None;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Open()
    {
        radialMenu.style.display = DisplayStyle.Flex;
    }
}
