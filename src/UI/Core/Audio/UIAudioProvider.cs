using UnityEngine;

namespace UI.Core.Audio
{
    /// <summary>
    /// The source of a UI view's sounds.
    /// </summary>
    public class UIAudioProvider : MonoBehaviour
    {
    }
}
