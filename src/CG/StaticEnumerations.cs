using System;
using Photon.Pun;

namespace CG
{
    public static class StaticEnumerations
    {
        public enum PlayerType { None, Clone, Spectator, Sim, Remote }
        public enum Scene { HomeRoom, Gameplay }
        public enum VoipIconState { On, Off, Muted }
        public enum CosmeticType { Projection, ProjectionColor }

        // The room property that holds whether the lobby is private; also the config group's key.
        public const string PublicPrivateKey = "PublicPrivate";

        /// <summary>
        /// Raised when a master scene change has completed.
        /// </summary>
        public static event Action OnSceneChangedEvent;

        public static void SceneChanged() => OnSceneChangedEvent?.Invoke();

        /// <summary>
        /// An offline room is a test room: the game starts there without the other players.
        /// </summary>
        public static bool IsTestRoom() => PhotonNetwork.OfflineMode;

        /// <summary>
        /// A lobby's settings: privacy, name and player limit.
        /// </summary>
        public class ConfigGroup
        {
            public static readonly ConfigGroup PrivateGames = new ConfigGroup { p_isPrivate = true, p_offlineName = "Private Game", p_playerLimit = 4 };
            public static readonly ConfigGroup PublicGames = new ConfigGroup { p_offlineName = "Public Game", p_playerLimit = 8 };

            public bool p_isPrivate;
            public string p_offlineName;
            public int p_playerLimit;
        }
    }
}
