// Stand-in for Steamworks.NET (the Steam client API). Not Valve's or Steamworks.NET's code: an
// in-process Steam client for one local user, written from the game's calls. Callbacks are queued
// and delivered only by SteamAPI.RunCallbacks; interface calls before SteamAPI.Init throw, as
// Steamworks.NET does. SteamHost plays Steam's other side for the host and the tests.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
    public record struct CSteamID(ulong m_SteamID)
    {
        public static readonly CSteamID Nil = new CSteamID();
        public static explicit operator ulong(CSteamID id) => id.m_SteamID;
        public override string ToString() => m_SteamID.ToString();
    }

    public record struct AppId_t(uint m_AppId);

    public record struct SteamAPICall_t(ulong m_SteamAPICall)
    {
        public override string ToString() => m_SteamAPICall.ToString();
    }

    public enum EResult { k_EResultOK = 1, k_EResultFail = 2 }
    public enum ELobbyType { k_ELobbyTypeFriendsOnly = 1 }
    public enum EFriendFlags { k_EFriendFlagAll = 0xFFFF }
    public enum EGamepadTextInputMode { k_EGamepadTextInputModeNormal }
    public enum EGamepadTextInputLineMode { k_EGamepadTextInputLineModeSingleLine }

    public struct LobbyInvite_t { public ulong m_ulSteamIDUser, m_ulSteamIDLobby; }
    public struct LobbyEnter_t { public ulong m_ulSteamIDLobby; }
    public struct LobbyCreated_t { public EResult m_eResult; }
    public struct GameLobbyJoinRequested_t { public CSteamID m_steamIDLobby; }
    public struct GameOverlayActivated_t { public byte m_bActive; }
    public struct GamepadTextInputDismissed_t { public bool m_bSubmitted; }
    public struct UserStatsStored_t { }
    public struct UserAchievementStored_t { }
    public struct UserStatsReceived_t { public ulong m_nGameID; public EResult m_eResult; public CSteamID m_steamIDUser; }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        readonly DispatchDelegate _func;

        Callback(DispatchDelegate func) => _func = func;

        public static Callback<T> Create(DispatchDelegate func)
        {
            var callback = new Callback<T>(func);
            // Registered callbacks are kept for good: this stub has no Unregister or Dispose,
            // which Steamworks.NET's Callback has.
            SteamHost.callbacks.Add(callback);
            return callback;
        }

        internal static void Dispatch(T param)
        {
            foreach (var callback in SteamHost.callbacks.OfType<Callback<T>>().ToList())
                callback._func(param);
        }
    }

    public static class SteamAPI
    {
        internal static bool initialized;

        public static bool Init() => initialized = SteamHost.Running;

        public static void Shutdown()
        {
            initialized = false;
            SteamHost.pending.Clear();
        }

        public static bool IsSteamRunning() => SteamHost.Running;

        public static void RunCallbacks()
        {
            for (int count = initialized ? SteamHost.pending.Count : 0; count > 0 && SteamHost.pending.TryDequeue(out var callback); count--)
                callback();
        }

        internal static void Check()
        {
            if (!initialized) throw new InvalidOperationException("Steamworks is not initialized.");
        }
    }

    public static class SteamUtils
    {
        public static bool IsSteamRunningOnSteamDeck()
        {
            SteamAPI.Check();
            return SteamHost.OnSteamDeck;
        }

        public static bool ShowGamepadTextInput(EGamepadTextInputMode eInputMode, EGamepadTextInputLineMode eLineInputMode, string pchDescription, uint unCharMax, string pchExistingText)
        {
            SteamAPI.Check();
            SteamHost.textCharMax = unCharMax;
            return true;
        }

        // Null and false when the last text input was cancelled.
        public static bool GetEnteredGamepadTextInput(out string pchText, uint cchText)
        {
            SteamAPI.Check();
            // cchText is ignored, where Steam cuts the text to that buffer size.
            pchText = SteamHost.enteredText;
            return pchText != null;
        }
    }

    public static class SteamMatchmaking
    {
        static ulong _calls;

        public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
        {
            SteamAPI.Check();
            // The lobby type and member limit are ignored; Steam applies both to the lobby it
            // creates.
            SteamHost.Post(new LobbyCreated_t { m_eResult = SteamHost.CreateLobbyResult });
            if (SteamHost.CreateLobbyResult == EResult.k_EResultOK)
                SteamHost.Post(new LobbyEnter_t { m_ulSteamIDLobby = (ulong)SteamHost.NewLobby(SteamHost.LocalUser) });
            return new SteamAPICall_t(++_calls);
        }

        public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby)
        {
            SteamAPI.Check();
            if (SteamHost.lobbies.TryGetValue(steamIDLobby, out var lobby) && !lobby.Members.Contains(SteamHost.LocalUser))
                lobby.Members.Add(SteamHost.LocalUser);
            // An unknown lobby still gives LobbyEnter_t, with no response code; Steam's
            // LobbyEnter_t reports a failed entry in m_EChatRoomEnterResponse.
            SteamHost.Post(new LobbyEnter_t { m_ulSteamIDLobby = (ulong)steamIDLobby });
            return new SteamAPICall_t(++_calls);
        }

        public static void LeaveLobby(CSteamID steamIDLobby)
        {
            SteamAPI.Check();
            if (SteamHost.lobbies.TryGetValue(steamIDLobby, out var lobby))
                lobby.Members.Remove(SteamHost.LocalUser);
        }

        public static bool InviteUserToLobby(CSteamID steamIDLobby, CSteamID steamIDInvitee)
        {
            if (Members(steamIDLobby) == null)
                return false;
            SteamHost.Invites.Add((steamIDLobby, steamIDInvitee));
            return true;
        }

        public static int GetNumLobbyMembers(CSteamID steamIDLobby) => Members(steamIDLobby)?.Count ?? 0;

        public static CSteamID GetLobbyMemberByIndex(CSteamID steamIDLobby, int iMember) =>
            Members(steamIDLobby)?.ElementAtOrDefault(iMember) ?? CSteamID.Nil;

        public static string GetLobbyData(CSteamID steamIDLobby, string pchKey)
        {
            SteamAPI.Check();
            return SteamHost.lobbies.TryGetValue(steamIDLobby, out var lobby) && lobby.Data.TryGetValue(pchKey, out var value) ? value : "";
        }

        // The members of a lobby the local user is in, else null.
        static List<CSteamID> Members(CSteamID steamIDLobby)
        {
            SteamAPI.Check();
            return SteamHost.lobbies.TryGetValue(steamIDLobby, out var lobby) && lobby.Members.Contains(SteamHost.LocalUser) ? lobby.Members : null;
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() => GetFriendPersonaName(SteamHost.LocalUser);

        public static int GetFriendCount(EFriendFlags iFriendFlags)
        {
            SteamAPI.Check();
            // The flags are ignored and every friend counts; Steam counts only the friends
            // matching them.
            return SteamHost.Friends.Count;
        }

        public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags)
        {
            SteamAPI.Check();
            return SteamHost.Friends.ElementAtOrDefault(iFriend);
        }

        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            SteamAPI.Check();
            return SteamHost.PersonaNames.GetValueOrDefault(steamIDFriend, "[unknown]");
        }

        // An empty value removes the key.
        public static bool SetRichPresence(string pchKey, string pchValue)
        {
            SteamAPI.Check();
            if (string.IsNullOrEmpty(pchValue))
                SteamHost.RichPresence.Remove(pchKey);
            else
                SteamHost.RichPresence[pchKey] = pchValue;
            return true;
        }
    }

    // Stats and achievements are defined up front in SteamHost; unknown names answer false and 0.
    public static class SteamUserStats
    {
        public static bool GetStat(string pchName, out int pData)
        {
            SteamAPI.Check();
            return SteamHost.Stats.TryGetValue(pchName, out pData);
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (!GetStat(pchName, out _))
                return false;
            SteamHost.Stats[pchName] = nData;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            SteamAPI.Check();
            return SteamHost.Achievements.TryGetValue(pchName, out pbAchieved);
        }

        public static bool SetAchievement(string pchName) => SetAchievement(pchName, true);
        public static bool ClearAchievement(string pchName) => SetAchievement(pchName, false);

        static bool SetAchievement(string pchName, bool achieved)
        {
            if (!GetAchievement(pchName, out _))
                return false;
            SteamHost.Achievements[pchName] = achieved;
            return true;
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            SteamAPI.Check();
            foreach (var name in SteamHost.Stats.Keys.ToList())
                SteamHost.Stats[name] = 0;
            foreach (var name in bAchievementsToo ? SteamHost.Achievements.Keys.ToList() : new List<string>())
                SteamHost.Achievements[name] = false;
            return true;
        }

        // Answered by UserStatsStored_t on a later RunCallbacks when Steam accepts the request.
        public static bool StoreStats()
        {
            SteamAPI.Check();
            // Only UserStatsStored_t is posted, and only on success; Steam also posts it on
            // failure with a result code, and posts UserAchievementStored_t for each newly
            // unlocked achievement.
            if (SteamHost.StoreStatsSucceeds)
                SteamHost.Post(new UserStatsStored_t());
            return SteamHost.StoreStatsSucceeds;
        }
    }

    public static class SteamApps
    {
        public static bool BIsDlcInstalled(AppId_t appID)
        {
            SteamAPI.Check();
            return SteamHost.InstalledDlc.Contains(appID.m_AppId);
        }
    }

    /// <summary>
    /// Steam's other side, for the host and the tests: the local user's account, friends, DLC,
    /// stats, lobbies, and what other users and the overlay do. Reset() starts a fresh account.
    /// </summary>
    public static class SteamHost
    {
        internal sealed class Lobby
        {
            public readonly List<CSteamID> Members = new List<CSteamID>();
            public readonly Dictionary<string, string> Data = new Dictionary<string, string>();
        }

        internal static List<object> callbacks;
        internal static Queue<Action> pending;
        internal static Dictionary<CSteamID, Lobby> lobbies;
        internal static uint textCharMax;
        internal static string enteredText;

        public static readonly CSteamID LocalUser = new CSteamID(76561197960265729);
        public static bool Running, OnSteamDeck, StoreStatsSucceeds;
        public static EResult CreateLobbyResult;
        public static List<CSteamID> Friends;
        public static Dictionary<CSteamID, string> PersonaNames;
        public static HashSet<uint> InstalledDlc;
        public static Dictionary<string, int> Stats;
        public static Dictionary<string, bool> Achievements;
        public static Dictionary<string, string> RichPresence;
        public static List<(CSteamID lobby, CSteamID invitee)> Invites;

        static SteamHost() => Reset();

        public static void Reset()
        {
            SteamAPI.initialized = false;
            callbacks = new List<object>();
            pending = new Queue<Action>();
            lobbies = new Dictionary<CSteamID, Lobby>();
            enteredText = null;
            Running = StoreStatsSucceeds = true;
            OnSteamDeck = false;
            CreateLobbyResult = EResult.k_EResultOK;
            Friends = new List<CSteamID>();
            PersonaNames = new Dictionary<CSteamID, string> { [LocalUser] = "Player" };
            InstalledDlc = new HashSet<uint>();
            Stats = new Dictionary<string, int>();
            Achievements = new Dictionary<string, bool>();
            RichPresence = new Dictionary<string, string>();
            Invites = new List<(CSteamID, CSteamID)>();
        }

        internal static void Post<T>(T param) => pending.Enqueue(() => Callback<T>.Dispatch(param));

        // A lobby that the owner created and is in.
        public static CSteamID NewLobby(CSteamID owner)
        {
            var id = new CSteamID(109775240000000001 + (ulong)lobbies.Count);
            lobbies[id] = new Lobby();
            lobbies[id].Members.Add(owner);
            return id;
        }

        public static void ReceiveInvite(CSteamID from, CSteamID lobby) =>
            Post(new LobbyInvite_t { m_ulSteamIDUser = (ulong)from, m_ulSteamIDLobby = (ulong)lobby });

        public static void OverlayJoinRequest(CSteamID lobby) =>
            Post(new GameLobbyJoinRequested_t { m_steamIDLobby = lobby });

        public static void OverlayActivated(bool active) => Post(new GameOverlayActivated_t { m_bActive = active ? (byte)1 : (byte)0 });

        // The user submits the overlay's text input; it is cut to the length the game allowed.
        public static void SubmitText(string text)
        {
            enteredText = text.Length > textCharMax ? text.Substring(0, (int)textCharMax) : text;
            Post(new GamepadTextInputDismissed_t { m_bSubmitted = true });
        }

        public static void CancelText()
        {
            enteredText = null;
            Post(new GamepadTextInputDismissed_t());
        }
    }
}
