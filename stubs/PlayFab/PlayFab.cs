// Stand-in for the PlayFab client SDK. Not Microsoft's code: written from the game's calls. The
// title's data and leaderboards are kept in memory (PlayFabTitle, filled by the host or a test), and
// accounts (by custom ID, and the Steam IDs of others) are kept in memory too; each request is
// answered on a later frame, as the SDK answers on a later Update.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public class PlayFabError
    {
        public string ErrorMessage;

        public string GenerateErrorReport() => ErrorMessage;
    }

    public class PlayFabAuthenticationContext
    {
        // Set by a login; null while the client is not logged in.
        public string PlayFabId;
    }

    public static class PlayFabSettings
    {
        public static PlayFabAuthenticationContext staticPlayer = new PlayFabAuthenticationContext();
    }

    /// <summary>
    /// The title's server side, for the host and the tests: statistic values per player, and title data.
    /// </summary>
    public static class PlayFabTitle
    {
        public static readonly Dictionary<string, Dictionary<string, int>> Statistics = new Dictionary<string, Dictionary<string, int>>();
        public static readonly Dictionary<string, string> TitleData = new Dictionary<string, string>();
        // Accounts: PlayFab ID by custom ID, and by linked Steam ID (the other players').
        public static readonly Dictionary<string, string> CustomIdAccounts = new Dictionary<string, string>();
        public static readonly Dictionary<string, string> SteamAccounts = new Dictionary<string, string>();
    }

    public static class PlayFabClientAPI
    {
        static readonly Queue<Action> _answers = new Queue<Action>();

        static PlayFabClientAPI() => PlayerLoop.AfterLateUpdate += () =>
        {
            for (int count = _answers.Count; count > 0; count--)
                _answers.Dequeue()();
        };

        public static bool IsClientLoggedIn() => PlayFabSettings.staticPlayer.PlayFabId != null;

        // The top entries by value, highest first.
        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Answer(errorCallback, () => resultCallback(new GetLeaderboardResult
            {
                Leaderboard = (PlayFabTitle.Statistics.TryGetValue(request.StatisticName, out var values) ? values : new Dictionary<string, int>())
                    .OrderByDescending(v => v.Value).Take(request.MaxResultsCount ?? 10)
                    .Select(v => new PlayerLeaderboardEntry { PlayFabId = v.Key, StatValue = v.Value }).ToList()
            }));

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Answer(errorCallback, () => resultCallback(new GetTitleDataResult
            {
                Data = PlayFabTitle.TitleData.ToDictionary(d => d.Key, d => d.Value)
            }));

        // Finds the account of the custom ID, or creates it when asked to; the client is then logged in.
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            _answers.Enqueue(() =>
            {
                if (!PlayFabTitle.CustomIdAccounts.TryGetValue(request.CustomId, out var id) && request.CreateAccount == true)
                    PlayFabTitle.CustomIdAccounts[request.CustomId] = id = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
                if (id == null)
                {
                    errorCallback?.Invoke(new PlayFabError { ErrorMessage = "User not found" });
                    return;
                }
                PlayFabSettings.staticPlayer.PlayFabId = id;
                resultCallback(new LoginResult { PlayFabId = id });
            });

        public static void GetPlayFabIDsFromSteamIDs(GetPlayFabIDsFromSteamIDsRequest request, Action<GetPlayFabIDsFromSteamIDsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Answer(errorCallback, () => resultCallback(new GetPlayFabIDsFromSteamIDsResult
            {
                Data = request.SteamStringIDs.Where(PlayFabTitle.SteamAccounts.ContainsKey)
                    .Select(s => new SteamPlayFabIdPair { PlayFabId = PlayFabTitle.SteamAccounts[s] }).ToList()
            }));

        static void Answer(Action<PlayFabError> errorCallback, Action reply)
        {
            bool loggedIn = IsClientLoggedIn();
            _answers.Enqueue(() =>
            {
                if (loggedIn) reply();
                else errorCallback?.Invoke(new PlayFabError { ErrorMessage = "Must be logged in to call this method" });
            });
        }
    }
}

namespace PlayFab.ClientModels
{
    public class GetLeaderboardRequest
    {
        public string StatisticName;
        public int? MaxResultsCount;
    }

    public class PlayerLeaderboardEntry
    {
        public string PlayFabId;
        public int StatValue;
    }

    public class GetLeaderboardResult
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class LoginWithCustomIDRequest
    {
        public string CustomId;
        public bool? CreateAccount;
    }

    public class LoginResult
    {
        public string PlayFabId;
    }

    public class GetPlayFabIDsFromSteamIDsRequest
    {
        public List<string> SteamStringIDs;
    }

    public class SteamPlayFabIdPair
    {
        public string PlayFabId;
    }

    public class GetPlayFabIDsFromSteamIDsResult
    {
        public List<SteamPlayFabIdPair> Data;
    }

    public class GetTitleDataRequest
    {
    }

    public class GetTitleDataResult
    {
        public Dictionary<string, string> Data;
    }
}
