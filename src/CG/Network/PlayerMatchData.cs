using System;
using ToolClasses;

namespace CG.Network
{
    /// <summary>
    /// The local player's settings for a match; _OnDataChange is raised when they change.
    /// </summary>
    public class PlayerMatchData
    {
        static PlayerMatchData _local;

        public static PlayerMatchData Local => _local ??= new PlayerMatchData();

        // The id of the action map that holds the player's keybinds.
        public Guid _keybinds;
        public readonly DataEvent<PlayerMatchData> _OnDataChange = new DataEvent<PlayerMatchData>();

        public void SetKeybinds(Guid keybinds)
        {
            _keybinds = keybinds;
            _OnDataChange.Invoke(this);
        }
    }

    public class MatchServiceManager : Singleton<MatchServiceManager>
    {
    }
}
