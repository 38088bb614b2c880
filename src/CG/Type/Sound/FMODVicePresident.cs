using System;
using ToolClasses;

namespace CG.Type.Sound
{
    /// <summary>
    /// The game's voice and sound hub: who is speaking, whose microphone is on, who is muted, by cloud ID.
    /// </summary>
    public class FMODVicePresident : Singleton<FMODVicePresident>
    {
        public event Action<string, bool> OnSpeechStateChanged;
        public event Action<string, bool> OnMicrophoneMuteChanged, OnMuteStateChanged;

        // Raised as the voice host reports a microphone going on or off, and a player muted or unmuted.
        public void MicrophoneMuteChanged(string cloudID, bool on) => OnMicrophoneMuteChanged?.Invoke(cloudID, on);
        public void MuteStateChanged(string cloudID, bool muted) => OnMuteStateChanged?.Invoke(cloudID, muted);

        // Called by the voice host when a player starts or stops speaking.
        public void SpeechStateChanged(string cloudID, bool speaking) => OnSpeechStateChanged?.Invoke(cloudID, speaking);
    }
}
