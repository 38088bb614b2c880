using System;
using ToolClasses;

namespace CG.Type.Sound
{
    /// <summary>
    /// The game's voice and sound hub: who is speaking, by cloud ID.
    /// </summary>
    public class FMODVicePresident : Singleton<FMODVicePresident>
    {
        public event Action<string, bool> OnSpeechStateChanged;

        // Called by the voice host when a player starts or stops speaking.
        public void SpeechStateChanged(string cloudID, bool speaking) => OnSpeechStateChanged?.Invoke(cloudID, speaking);
    }
}
