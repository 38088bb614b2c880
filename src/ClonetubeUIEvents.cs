using System.Collections.Generic;
using CG.Network;
using Gameplay.Inventory;

using Gameplay.Utilities;
using JetBrains.Annotations;

public class ClonetubeUIEvents
{
    public static ClonetubeUIEvents _instance;
    public static ClonetubeUIEvents Instance
    {
        get
        {
            // Created lazily on first access, so Instance is never null.
            _instance ??= new ClonetubeUIEvents();
            return _instance;
        }
    }
    
    public Channel<bool> OnLocalOccupantChanged;
    public Channel<float> OnLocalPlayerEntered;
    public Channel<float> OnLocalPlayerHealthMeterUpdated;
    public Channel<int> OnEfficiencyUpdated;
    public Channel<List<FloatModifier>> OnModifiersUpdated;
    
    /// <summary>
    /// Only the occupant channel is cleared. It is read through _instance directly, so calling this
    /// before Instance was ever touched throws.
    /// </summary>
    public static void Reset()
    {
        _instance.OnLocalOccupantChanged.ClearAll();
    }
}
