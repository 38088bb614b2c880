// Stand-in for Photon PUN and Realtime (Photon.Pun, Photon.Realtime, ExitGames.Client.Photon).
// Not Exit Games' code: the local player, the room and their custom properties, kept in memory.
// Property changes and RPCs reach every client, this one included; PhotonHost plays the others.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    // A missing key reads as null, as Photon's Hashtable does.
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }
    }
}

namespace Photon.Realtime
{
    public interface IInRoomCallbacks
    {
        void OnPlayerEnteredRoom(Player newPlayer);
        void OnPlayerLeftRoom(Player otherPlayer);
        void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged);
        void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps);
        void OnMasterClientSwitched(Player newMasterClient);
    }

    public class Player
    {
        public int ActorNumber { get; internal set; }
        public string NickName { get; set; } = "";
        public Hashtable CustomProperties { get; } = new Hashtable();
        public bool IsLocal => this == PhotonNetwork.LocalPlayer;
        public bool IsMasterClient => this == PhotonNetwork.MasterClient;

        // The new values are merged in and every client hears of the change.
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            foreach (var p in propertiesToSet) CustomProperties[p.Key] = p.Value;
            PhotonNetwork.Raise(t => t.OnPlayerPropertiesUpdate(this, propertiesToSet));
            return true;
        }
    }

    public class Room
    {
        public bool IsVisible { get; set; } = true;
        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();
        public int PlayerCount => Players.Count;
        public Hashtable CustomProperties { get; } = new Hashtable();

        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            foreach (var p in propertiesToSet) CustomProperties[p.Key] = p.Value;
            PhotonNetwork.Raise(t => t.OnRoomPropertiesUpdate(propertiesToSet));
            return true;
        }
    }
}

namespace Photon.Pun
{
    public enum RpcTarget { AllViaServer }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PunRPC : Attribute { }

    public static class PhotonNetwork
    {
        static bool _offlineMode;
        static readonly List<object> _targets = new List<object>();
        static readonly Queue<Action> _fromServer = new Queue<Action>();

        static PhotonNetwork() => PlayerLoop.AfterLateUpdate += () =>
        {
            for (int count = _fromServer.Count; count > 0; count--)
                _fromServer.Dequeue()();
        };

        // Null until the client has a local player: in offline mode it is created at once.
        public static Player LocalPlayer { get; internal set; }
        public static Room CurrentRoom { get; internal set; }
        public static Player MasterClient { get; internal set; }
        public static bool IsConnected => LocalPlayer != null;
        public static bool InRoom => CurrentRoom != null;
        public static bool InLobby => IsConnected && !InRoom && !OfflineMode;
        public static bool IsMasterClient => LocalPlayer != null && MasterClient == LocalPlayer;

        public static bool OfflineMode
        {
            get => _offlineMode;
            set
            {
                _offlineMode = value;
                if (value) LocalPlayer ??= new Player { ActorNumber = 1 };
            }
        }

        public static void AddCallbackTarget(object target) { if (!_targets.Contains(target)) _targets.Add(target); }
        public static void RemoveCallbackTarget(object target) => _targets.Remove(target);

        // Only the master client may hand the role on.
        public static bool SetMasterClient(Player masterClientPlayer)
        {
            if (!IsMasterClient || masterClientPlayer == null || !CurrentRoom.Players.ContainsValue(masterClientPlayer)) return false;
            MasterClient = masterClientPlayer;
            Raise(t => t.OnMasterClientSwitched(masterClientPlayer));
            return true;
        }

        public static bool LeaveRoom(bool becomeInactive = true)
        {
            if (!InRoom) return false;
            CurrentRoom = null;
            MasterClient = null;
            return true;
        }

        internal static void Raise(Action<IInRoomCallbacks> callback)
        {
            if (!InRoom) return;
            foreach (var target in _targets.OfType<IInRoomCallbacks>().ToList()) callback(target);
        }

        internal static void Reset()
        {
            LeaveRoom();
            LocalPlayer = null;
            _offlineMode = false;
            _targets.Clear();
            _fromServer.Clear();
        }

        // What passes through the server arrives after this frame's LateUpdate.
        internal static void ViaServer(Action delivery) => _fromServer.Enqueue(delivery);
    }

    public class PhotonView : MonoBehaviour
    {
        // Every client runs the [PunRPC] method of that name on this object's components; the
        // other clients are not in this process, so it runs here once the server sends it back.
        public void RPC(string methodName, RpcTarget target, params object[] parameters) => PhotonNetwork.ViaServer(() =>
        {
            if (this == null) return;
            foreach (var component in GetComponents<MonoBehaviour>())
                foreach (var method in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (method.Name == methodName && method.IsDefined(typeof(PunRPC)))
                        method.Invoke(component, parameters);
        });
    }

    /// <summary>
    /// For the host and tests: the server's and the other players' side of the room.
    /// </summary>
    public static class PhotonHost
    {
        // The local player creates a room and is its master client.
        public static Room CreateRoom()
        {
            var local = PhotonNetwork.LocalPlayer ??= new Player { ActorNumber = 1 };
            PhotonNetwork.CurrentRoom = new Room();
            PhotonNetwork.CurrentRoom.Players[local.ActorNumber] = local;
            PhotonNetwork.MasterClient = local;
            return PhotonNetwork.CurrentRoom;
        }

        public static Player Join(string nickName, Hashtable properties)
        {
            var room = PhotonNetwork.CurrentRoom;
            var player = new Player { ActorNumber = room.Players.Keys.Max() + 1, NickName = nickName };
            foreach (var p in properties) player.CustomProperties[p.Key] = p.Value;
            room.Players[player.ActorNumber] = player;
            PhotonNetwork.Raise(t => t.OnPlayerEnteredRoom(player));
            return player;
        }

        // A master client that leaves hands the role to the player who joined first.
        public static void Leave(Player player)
        {
            PhotonNetwork.CurrentRoom.Players.Remove(player.ActorNumber);
            PhotonNetwork.Raise(t => t.OnPlayerLeftRoom(player));
            if (PhotonNetwork.MasterClient != player) return;
            PhotonNetwork.MasterClient = PhotonNetwork.CurrentRoom.Players.OrderBy(p => p.Key).First().Value;
            PhotonNetwork.Raise(t => t.OnMasterClientSwitched(PhotonNetwork.MasterClient));
        }

        public static void Reset() => PhotonNetwork.Reset();
    }
}
