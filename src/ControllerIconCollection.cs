/*
 * A data asset describing one controller family: the device IDs and runtime platforms it applies
 * to, plus the icons for its input paths. Callers first pick a collection with ContainsDeviceID or
 * ContainsPlatform, then ask it for an icon with FindIcon.
 */
using UnityEngine;

// Each icon holds the input binding path it represents.
[CreateAssetMenu(menuName = "ScriptableObjects/Input/ControllerIconCollection")]
public class ControllerIconCollection : ScriptableObject
{
    public string[] DeviceIDs;
    public RuntimePlatform[] RuntimePlaforms;
    public Icon[] Icons;

    /// <summary>
    /// Linear search by exact, case-sensitive string match; the first icon in array order wins and
    /// null means no icon has that path.
    /// </summary>
    public Icon FindIcon(string path)
    {
        for (int i = 0; i < Icons.Length; i++)
        {
            if (Icons[i].InputPath == path)
                return Icons[i];
        }
        return null;
    }

    /// <summary>
    /// True only on an exact match against one of the listed IDs; an empty array always gives
    /// false.
    /// </summary>
    public bool ContainsDeviceID(string deviceID)
    {
        for (int i = 0; i < DeviceIDs.Length; i++)
        {
            if (DeviceIDs[i] == deviceID)
                return true;
        }
        return false;
    }

    public bool ContainsPlatform(RuntimePlatform runtimePlatform)
    {
        for (int i = 0; i < RuntimePlaforms.Length; i++)
        {
            if (RuntimePlaforms[i] == runtimePlatform)
                return true;
        }
        return false;
    }

    [System.Serializable]
    public class Icon
    {
        public string InputPath;
        public Sprite Sprite;
        public Sprite FillMask;
        public IconStyle IconStyle;
    }
}
