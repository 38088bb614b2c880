// Stand-ins for the smaller outside packages the game names (FMOD for Unity and others). Not the
// vendors' code: only what the game's files use.
using System;

namespace FMODUnity
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EventRefAttribute : UnityEngine.PropertyAttribute { }
}

namespace Cinemachine { }
namespace DG.Tweening { }
