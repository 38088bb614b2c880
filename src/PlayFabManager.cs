using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using ToolClasses;
using UnityEngine;

/// <summary>
/// The game's use of PlayFab.
/// </summary>
public class PlayFabManager : Singleton<PlayFabManager>
{
    public const int LEADERBOARD_MAX_RESULT_COUNT = 100;

    /// <summary>
    /// The logged-in player's value in a leaderboard of the statistic, or 0 when not listed.
    /// </summary>
    public int GetRawScore(List<PlayerLeaderboardEntry> leaderboard, string statisticName) =>
        leaderboard.FirstOrDefault(e => e.PlayFabId == PlayFabSettings.staticPlayer.PlayFabId)?.StatValue ?? 0;

    public Action<PlayFabError> PlayFabGenericErrorHandler(string context) =>
        error => Debug.LogError($"[PlayFab] {context} failed: {error.GenerateErrorReport()}");
}
