using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CG;
using CG.Client.PlayerData;
using CG.DataTable;
using Photon.Pun;
using PlayFab;
using PlayFab.ClientModels;
using Steamworks;
using SYSALIN.Cloud;
using ToolClasses;
using UnityEngine;

/// <summary>
/// The game's use of PlayFab.
/// </summary>
public class PlayFabManager : Singleton<PlayFabManager>
{
    public const int LEADERBOARD_MAX_RESULT_COUNT = 100;

    public bool isLoggedIn;
    public CSteamID mySteamID;

    /// <summary>
    /// Logs in with the Steam ID as the custom ID, once Steam runs, then reads the title data.
    /// </summary>
    public IEnumerator Start()
    {
        while (!SteamManager.Initialized)
            yield return null;
        mySteamID = SteamUser.GetSteamID();
        PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = mySteamID.m_SteamID.ToString(), CreateAccount = true }, result =>
        {
            SimpleCloudID.Instance.CloudID = result.PlayFabId;
            isLoggedIn = true;
            StartCoroutine(PublishLocalPlayer());
            PlayFabClientAPI.GetTitleData(new GetTitleDataRequest(), data =>
            {
                foreach (var entry in data.Data)
                    PlayfabTitleInfoCache.Data[entry.Key] = entry.Value;
            }, PlayFabGenericErrorHandler("GetTitleData"));
        }, PlayFabGenericErrorHandler("Login"));
    }

    /// <summary>
    /// Once there is a local Photon player, the others know it by its cloud ID, its Steam name and
    /// the cosmetic it wears of each type: the default, as none is chosen.
    /// </summary>
    IEnumerator PublishLocalPlayer()
    {
        yield return new WaitUntil(() => PhotonNetwork.LocalPlayer != null);
        PhotonNetwork.LocalPlayer.NickName = SteamFriends.GetPersonaName();
        var properties = new ExitGames.Client.Photon.Hashtable { { "CUSTOM_AIO_KEY", SimpleCloudID.Instance.GetCloudID() } };
        foreach (StaticEnumerations.CosmeticType type in Enum.GetValues(typeof(StaticEnumerations.CosmeticType)))
            properties["COSMETIC_" + type] = PlayerCosmeticsData.Provider.GetCosmeticMenu().GetDefaultCosmetic(type);
        PhotonNetwork.LocalPlayer.SetCustomProperties(properties);
    }

    /// <summary>
    /// The logged-in player's value in a leaderboard of the statistic, or 0 when not listed.
    /// </summary>
    public int GetRawScore(List<PlayerLeaderboardEntry> leaderboard, string statisticName) =>
        leaderboard.FirstOrDefault(e => e.PlayFabId == PlayFabSettings.staticPlayer.PlayFabId)?.StatValue ?? 0;

    public Action<PlayFabError> PlayFabGenericErrorHandler(string context) =>
        error => Debug.LogError($"[PlayFab] {context} failed: {error.GenerateErrorReport()}");

    /// <summary>
    /// Calls back with the cloud ID of the Steam user, once logged in.
    /// </summary>
    public IEnumerator GetPlayerCloudId(CSteamID steamID, Action<string> callback)
    {
        yield return new WaitUntil(() => isLoggedIn);
        if (steamID == mySteamID)
        {
            callback(SimpleCloudID.Instance.GetCloudID());
            yield break;
        }
        PlayFabClientAPI.GetPlayFabIDsFromSteamIDs(new GetPlayFabIDsFromSteamIDsRequest { SteamStringIDs = new List<string> { steamID.m_SteamID.ToString() } },
            result => callback(result.Data.FirstOrDefault()?.PlayFabId), PlayFabGenericErrorHandler("GetPlayFabIDsFromSteamIDs"));
    }

    // A title-data list: words separated by commas.
    static IEnumerable<string> Words(string key) =>
        PlayfabTitleInfoCache.Data.TryGetValue(key, out var words) ? words.Split(',').Select(w => w.Trim()).Where(w => w != "") : Enumerable.Empty<string>();

    public bool IsNameInappropriate(string name) =>
        Words("InappropriateWords").Any(w => name?.Contains(w, StringComparison.OrdinalIgnoreCase) == true);

    // Each censored word is replaced by asterisks; no text (a cancelled entry) reads as empty.
    public string TryCensorShounen(string text) =>
        Words("CensoredWords").Aggregate(text ?? "", (t, w) => Regex.Replace(t, Regex.Escape(w), new string('*', w.Length), RegexOptions.IgnoreCase));

    // Part of the name is hidden by censoring.
    public bool IsNameHiddenCensored(string text) => text.Contains('*');

    public string GetBuildVersion() => Application.version;

    public List<string> LoadMutatorsFromString(string mutators) =>
        mutators.Split(',').Select(m => m.Trim()).Where(m => m != "").ToList();
}
