using System.Collections.Generic;
using UnityEngine;

namespace CG.Space
{
    /// <summary>
    /// A ship or other orbiting object; it keeps the destroyable components that are critical to it.
    /// </summary>
    public class OrbitObject : MonoBehaviour
    {
        public List<DestroyableComponent> CriticalDestroyables = new List<DestroyableComponent>();
    }

    public class DestroyableComponent : MonoBehaviour
    {
        public bool isCritical;
    }
}
