/*
 * Flags each DestroyableComponent listed on this object as critical and registers it with the
 * Ship's CriticalDestroyables collection when Start runs. Nothing happens if the list is empty or
 * no Ship is assigned.
 */
using System.Runtime.CompilerServices;
using CG.Space;
using UnityEngine;

public class CriticalDestroyableComponentController : MonoBehaviour
{
    public OrbitObject Ship;
    public System.Collections.Generic.List<DestroyableComponent> CriticalDestroyableComponents = new System.Collections.Generic.List<DestroyableComponent>();

    public System.Collections.Generic.List<DestroyableComponent> runtimeTrackedDestroyables = new System.Collections.Generic.List<DestroyableComponent>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start()
    {
        // Both guards come before the loop because Ship is dereferenced for every entry.
        if (CriticalDestroyableComponents.Count < 1 || Ship == null) return;

        foreach (var critical in CriticalDestroyableComponents)
        {
            critical.isCritical = true;
            Ship.CriticalDestroyables.Add(critical);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnDestroy()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnTrackedDestroyableDestroyed(DestroyableComponent destroyedDestroyable)
    {
    }
}
