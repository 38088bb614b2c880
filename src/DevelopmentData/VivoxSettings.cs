using UnityEngine;

namespace DevelopmentData
{
    /// <summary>
    /// Voice chat settings asset of one environment (development or production).
    /// </summary>
    public class VivoxSettings : ScriptableObject
    {
    }
}
