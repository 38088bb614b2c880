using System.Linq;
using CG.GameLoopStateMachine;
using Gameplay.Utilities;
using Photon.Pun;
using SYSALIN.Cloud;
using UnityEngine;

namespace CG.Client.Player
{
    public enum LookStates { None, Free }

    public static class WardrobeManager
    {
        public static bool isOnTutorialTrack;
    }

    /// <summary>
    /// The local player's network side: it sends RPCs through its PhotonView and receives them.
    /// </summary>
    public class PlayerManager : MonoBehaviour
    {
        public void RPC(RpcTarget target, string method, params object[] args) =>
            GetComponent<PhotonView>().RPC(method, target, args);

        /// <summary>
        /// Marks the player ready or not; the master client starts the game once every player in
        /// the room is ready. Meta and test rooms start on the ready click instead.
        /// </summary>
        [PunRPC]
        public void PlayerReady(string cloudID, bool ready)
        {
            LobbyPanel.SetPlayerReady(cloudID, ready);
            if (!ready || !PhotonNetwork.IsMasterClient || MutatorTracker.IsMeta || StaticEnumerations.IsTestRoom())
                return;
            if (PhotonNetwork.CurrentRoom.Players.Values.All(p => true.Equals(p.CustomProperties[Network.Photon.PlayerReadyRPC.CustomPropertyKey])))
                StartGame(StateInGame.Instance, StaticEnumerations.Scene.Gameplay);
        }

        /// <summary>
        /// The kicked player leaves the room and goes home.
        /// </summary>
        [PunRPC]
        public void KickPlayer(string aioKey)
        {
            if (aioKey != SimpleCloudID.Instance.GetCloudID())
                return;
            PhotonNetwork.LeaveRoom();
            StartGame(StateHomeRoom.Instance, StaticEnumerations.Scene.HomeRoom);
        }

        void StartGame(ClientState state, StaticEnumerations.Scene scene)
        {
            ClientGame.Instance.ChangeState(state);
            StartCoroutine(state.TryChangingMasterSceneAndWait(scene));
        }
    }
}
