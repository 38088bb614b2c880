/*
 * Gathers the string names the game uses for cloud calls into two nested static classes. Every
 * member is a const, so its value is copied into each call site at compile time, and changing a
 * value needs the code that uses it to be rebuilt.
 */
namespace SYSALIN.Cloud
{
    /// <summary>
    /// Names of the game's cloud functions; each value is its member's name.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Grouped by the prefix of the data they touch: player, ship, achievement, metric, session
        /// and reward. Most reads (GET) have a matching write (PUT, SET, SAVE or CACHE) next to
        /// them.
        /// </summary>
        public static class RPCCalls
        {
            public const string PLAYER_GET_LOADOUT = "PLAYER_GET_LOADOUT";
            public const string PLAYER_SAVE_LOADOUT = "PLAYER_SAVE_LOADOUT";
            public const string PLAYER_GET_PERK_LOADOUT = "PLAYER_GET_PERK_LOADOUT";
            public const string PLAYER_SAVE_PERK_LOADOUT = "PLAYER_SAVE_PERK_LOADOUT";
            public const string PLAYER_GET_ACTIVE_PERK_LOADOUT = "PLAYER_GET_ACTIVE_PERK_LOADOUT";
            public const string PLAYER_SET_ACTIVE_PERK_LOADOUT = "PLAYER_SET_ACTIVE_PERK_LOADOUT";
            /// <summary>
            /// No call in this list writes the player's perks, so this read has no counterpart.
            /// </summary>
            public const string PLAYER_GET_PLAYER_PERKS = "PLAYER_GET_PLAYER_PERKS";
            public const string PLAYER_GET_PLAYER_PROFILE = "PLAYER_GET_PLAYER_PROFILE";
            public const string PLAYER_CACHE_PLAYER_PROFILE = "PLAYER_CACHE_PLAYER_PROFILE";
            public const string PLAYER_GET_PLAYER_METAQUEST_COMPLETIONS = "PLAYER_GET_PLAYER_METAQUEST_COMPLETIONS";
            public const string PLAYER_PUT_PLAYER_METAQUEST_COMPLETIONS = "PLAYER_PUT_PLAYER_METAQUEST_COMPLETIONS";
            /// <summary>
            /// Like PLAYER_GET_PLAYER_PERKS and REWARD_GET_REWARDS, this call has no write
            /// counterpart in this list.
            /// </summary>
            public const string SHIP_GET_ALL_LOADOUTS = "SHIP_GET_ALL_LOADOUTS";
            public const string SHIP_GET_LOADOUT = "SHIP_GET_LOADOUT";
            public const string SHIP_SET_LOADOUT = "SHIP_SET_LOADOUT";
            public const string SHIP_GET_ACTIVE_LOADOUT = "SHIP_GET_ACTIVE_LOADOUT";
            public const string SHIP_SET_ACTIVE_LOADOUT = "SHIP_SET_ACTIVE_LOADOUT";
            public const string ACHIEVEMENT_GET_CLAIMED_ACHIEVEMENTS = "ACHIEVEMENT_GET_CLAIMED_ACHIEVEMENTS";
            public const string ACHIEVEMENT_PUT_CLAIMED_ACHIEVEMENTS = "ACHIEVEMENT_PUT_CLAIMED_ACHIEVEMENTS";
            public const string ACHIEVEMENT_GET_ACHIEVEMENTS_PROGRESS = "ACHIEVEMENT_GET_ACHIEVEMENTS_PROGRESS";
            public const string ACHIEVEMENT_PUT_ACHIEVEMENTS_PROGRESS = "ACHIEVEMENT_PUT_ACHIEVEMENTS_PROGRESS";
            public const string METRIC_GET_METRICS = "METRIC_GET_METRICS";
            public const string METRIC_PUT_METRICS = "METRIC_PUT_METRICS";
            public const string SESSION_GET_PRESERVED_SESSION = "SESSION_GET_PRESERVED_SESSION";
            public const string SESSION_PUT_PRESERVED_SESSION = "SESSION_PUT_PRESERVED_SESSION";
            public const string REWARD_GET_REWARDS = "REWARD_GET_REWARDS";
        }

        public static class CloudNames
        {
            /// <summary>
            /// The only member of CloudNames; as in RPCCalls, its value spells its own name.
            /// </summary>
            public const string PLAYER_PROFILE_ITEMS = "PLAYER_PROFILE_ITEMS";
        }
    }
}
