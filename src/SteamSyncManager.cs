using System;
using System.Collections.Generic;
using ToolClasses;

/// <summary>
/// Shows the player's group, headquarters and country to Steam friends as rich presence.
/// </summary>
public class SteamSyncManager : Singleton<SteamSyncManager>
{
    public void UpdateGroupStatus(string group, string hqPath)
    {
        SteamManager.Instance.SetRichPresence("groupId", group);
        SteamManager.Instance.SetRichPresence("hq", hqPath);
    }

    public void UpdateCountryStatus(string country) => SteamManager.Instance.SetRichPresence("country", country);
}

/// <summary>
/// The statuses a player can show.
/// </summary>
public class StatusManager : Singleton<StatusManager>
{
    public List<PlayerStatus> Statuses;

    [Serializable]
    public class PlayerStatus
    {
        public string Status;
    }
}

/// <summary>
/// The profile of the signed-in player, set when it has been loaded.
/// </summary>
public static class ProfileInfoManager
{
    public static ProfileInfo m_CurrentProfile;

    public static ProfileInfo CurrentPlayerProfileInfo => m_CurrentProfile;

    public class ProfileInfo
    {
        public string m_CompanyHQLocation = string.Empty;
        public string m_Group = string.Empty;
        public string m_Region = string.Empty;
        public int PrimaryPlayerGamepad;
    }
}
