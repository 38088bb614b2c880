/*
 * Compares a profile's recorded version against fixed version thresholds using System.Version
 * ordering.
 */
using System;
using ToolClasses;
using UnityEngine;

public class PlayerProfileVersionComparer
{
    public const int PERK_TOKEN_REIMBURSEMENT_PER_NODE = 15;
    public const string PERK_TOKENS_DEPRECATION_VERSION = "1.0.0";
    public const string LAST_EA_VERSION = "1.0.0";


    /// <summary>
    /// The comparison is inclusive, so a profile at exactly 1.0.0 still qualifies. Note that
    /// Version("1.0") sorts below Version("1.0.0"), because a missing build number counts as -1.
    /// </summary>
    public static bool ShouldGiveEAAwards(Version versionOfCheckedProfile) => versionOfCheckedProfile <= new Version(LAST_EA_VERSION);

    /// <summary>
    /// Strictly less than, so a profile at 1.0.0 is not outdated while one at 0.9 is.
    /// </summary>
    public static bool IsOutdatedByPerkTokens(Version versionOfCheckedProfile) => versionOfCheckedProfile < new Version(PERK_TOKENS_DEPRECATION_VERSION);
}
