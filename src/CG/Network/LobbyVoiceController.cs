using System;
using System.Collections.Generic;
using Steamworks;

namespace CG.Network
{
    /// <summary>
    /// The lobby's voice chat: players queued for removal, the lobby voice update hook and the
    /// local mute setting.
    /// </summary>
    public static class LobbyVoiceController
    {
        public static List<CSteamID> steamIDsToRemove = new List<CSteamID>();
        public static Action OnUpdateLobbyVoice = delegate { };
        public static bool LocalMuteSetting;
    }

    /// <summary>
    /// The microphone setting: a mute is chosen, then applied.
    /// </summary>
    public static class NetworkSettingsManager
    {
        static bool _muteChosen;

        public static bool MicrophoneMuted { get; private set; }

        public static void muteMicrophone(bool mute) => _muteChosen = mute;

        public static void applyMicrophone() => MicrophoneMuted = _muteChosen;
    }
}
