/*
 * Holds the root folder for local save files and the fixed file names stored under it. PATH is
 * resolved once, in the static constructor, from Unity's persistent data directory. A file's full
 * path is PATH followed directly by one of the name constants.
 */
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json;
using UnityEngine;

public static class LocalSaveHelper
{
    public static readonly string PATH;

    public const string SHIP_LOADOUT = "ShipLoadout_";
    public const string PLAYER_LOADOUT = "PlayerLoadout";
    public const string PERKS = "Perks";
    public const string PLAYER_DATA = "PlayerData";
    public const string UNLOCK = "Unlocks";
    public const string UNSEEN = "UNSEEN";
    public const string CUSTOM_KEYBINDS = "CustomKeyBinds";
    public const string REWARDS = "REWARDS";
    public const string ACHIEVEMENT_COMPLETE = "ACHIEVEMENT_COMPLETE";
    public const string ACHIEVEMENT_CLAIMED = "ACHIEVEMENTS_CLAIMED";
    public const string METRICS = "METRICS";

    public const string METAQUESTS_COMPLETION_TIMES = "METAQUESTS_COMPLETION_TIMES";

    public const string PRESERVED_SESSION = "PRESERVED_SESSION";

    static LocalSaveHelper()
    {
        // The trailing slash lets every name be appended with plain concatenation, as RemoveFile
        // and other callers do.
        PATH = Application.persistentDataPath + "/";
    }

    public static void RemoveFile(string name)
    {
        // A missing file is not an error; the call simply does nothing.
        string _filePath = PATH + name;
        if (File.Exists(_filePath))
            File.Delete(_filePath);
    }
}
