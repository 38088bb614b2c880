// Stand-in for the PlayFab client SDK. Not Microsoft's code: written from the game's calls. The
// title's data and leaderboards are kept in memory (PlayFabTitle, filled by the host or a test), and
// each request is answered on a later frame, as the SDK answers on a later Update.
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
                    .Select((v, i) => new PlayerLeaderboardEntry { PlayFabId = v.Key, StatValue = v.Value, Position = i }).ToList()
            }));

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null) =>
            Answer(errorCallback, () => resultCallback(new GetTitleDataResult
            {
                Data = PlayFabTitle.TitleData.Where(d => request.Keys == null || request.Keys.Contains(d.Key)).ToDictionary(d => d.Key, d => d.Value)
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
        public int Position;
    }

    public class GetLeaderboardResult
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class GetTitleDataRequest
    {
        public List<string> Keys;
    }

    public class GetTitleDataResult
    {
        public Dictionary<string, string> Data;
    }
}
