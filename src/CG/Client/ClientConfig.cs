using System.Collections.Generic;

namespace CG.Client
{
    /// <summary>
    /// The client's settings; the lobby's group starts as the public games' defaults.
    /// </summary>
    public class ClientConfig
    {
        public const string PublicPrivateKey = StaticEnumerations.PublicPrivateKey;

        static ClientConfig _instance;

        public static ClientConfig Instance => _instance ??= new ClientConfig();

        public ConfigData data = new ConfigData();

        public class ConfigData
        {
            public Dictionary<string, StaticEnumerations.ConfigGroup> groups = new Dictionary<string, StaticEnumerations.ConfigGroup>
            {
                [PublicPrivateKey] = new StaticEnumerations.ConfigGroup
                {
                    p_offlineName = StaticEnumerations.ConfigGroup.PublicGames.p_offlineName,
                    p_playerLimit = StaticEnumerations.ConfigGroup.PublicGames.p_playerLimit
                }
            };
        }
    }

    /// <summary>
    /// A practice session, or a perk being tried out, in the home room.
    /// </summary>
    public static class PracticeManager
    {
        public static bool TestPerk;
        public static bool IsACurrentSession;

        public static void EndSession() => IsACurrentSession = false;
    }
}
