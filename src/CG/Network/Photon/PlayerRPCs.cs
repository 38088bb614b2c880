using CG.Client;
using global::Photon.Pun;
using Steamworks;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using PhotonPlayer = Photon.Realtime.Player;

namespace CG.Network.Photon
{
    public static class PlayerRPCs
    {
        /// <summary>
        /// Kicks the player of this Steam ID: its cloud ID is looked up, then KickPlayer is sent.
        /// </summary>
        public static void ForceKickPlayerRPC(CSteamID steamID) =>
            PlayFabManager.Instance.StartCoroutine(PlayFabManager.Instance.GetPlayerCloudId(steamID, cloudID =>
                ClientGame.Instance.LocalPlayer.LocalPlayerManager.RPC(RpcTarget.AllViaServer, "KickPlayer", cloudID)));
    }

    public static class PlayerReadyRPC
    {
        // Also the USS class of a ready button.
        public const string CustomPropertyKey = "player-ready";
        public const string BuildVersionKey = "BuildVersion";
    }

    public static class PhotonPlayerExtensions
    {
        public static void SetCustomProperty(this PhotonPlayer player, string key, object value) =>
            player.SetCustomProperties(new Hashtable { { key, value } });

        public static void SetMasterClient(this PhotonPlayer player) => PhotonNetwork.SetMasterClient(player);
    }
}
