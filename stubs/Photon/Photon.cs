// Stand-in for Photon PUN and Realtime (Photon.Pun, Photon.Realtime, ExitGames.Client.Photon).
// Not Exit Games' code: the local player and its custom properties, kept in memory.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Realtime;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object> { }
}

namespace Photon.Realtime
{
    public class Player
    {
        public Hashtable CustomProperties { get; } = new Hashtable();
    }
}

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        static bool _offlineMode;

        // Null until the client has a local player: in offline mode it is created at once.
        public static Player LocalPlayer { get; private set; }

        public static bool OfflineMode
        {
            get => _offlineMode;
            set
            {
                _offlineMode = value;
                if (value) LocalPlayer ??= new Player();
            }
        }
    }
}
