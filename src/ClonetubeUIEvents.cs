/*
 * Holds the shared channels that carry clonetube state to the UI; the clonetube controller
 * registers on the occupant, health meter, efficiency and modifier channels and unregisters on
 * destroy.
 */
using System.Collections.Generic;
using CG.Network;
using Gameplay.Inventory;

using Gameplay.Utilities;
using JetBrains.Annotations;

public class ClonetubeUIEvents
{
    public static ClonetubeUIEvents _instance;
    /// <summary>
    /// Created on first access and kept in the static field, so the getter does not return null.
    /// </summary>
    public static ClonetubeUIEvents Instance
    {
        get
        {
            _instance ??= new ClonetubeUIEvents();
            return _instance;
        }
    }
    
    public Channel<bool> OnLocalOccupantChanged = new();
    public Channel<float> OnLocalPlayerEntered = new();
    public Channel<float> OnLocalPlayerHealthMeterUpdated = new();
    public Channel<int> OnEfficiencyUpdated = new();
    public Channel<List<FloatModifier>> OnModifiersUpdated = new();
    
    /// <summary>
    /// Only the occupant channel is cleared.
    /// </summary>
    public static void Reset()
    {
        Instance.OnLocalOccupantChanged.ClearAll();
    }
}
