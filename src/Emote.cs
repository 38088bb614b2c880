/*
 * Holds weighted variations and picks one at random by walking cumulative weights against a roll
 * between 0 and weightSum, optionally skipping one index. weightSum is recomputed in OnValidate
 * and serialized, so picks use the stored total rather than summing the list each time.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using FMODUnity;
using UnityEngine;

[CreateAssetMenu(fileName = "Emote", menuName = "CG/Emote")]
public class Emote : SelfReferencingScriptableObject
{
    [EventRef]
    public string SoundEventName;
    public List<EmoteVariant> Variations;
    public float Duration;
    public EmoteLocomotionEffects locomotionEffects;
    [HideInInspector]
    [SerializeField]
    public float weightSum;


    [MethodImpl(MethodImplOptions.NoInlining)]
    public int GetVariantIndex(int exclude)
    {
        float excludedWeight = exclude >= 0 && exclude < Variations.Count ? Variations[exclude].Weight : 0f;
        // The excluded weight is taken out of the roll range so the skipped entry absorbs no
        // probability. With weights 1, 2, 3 and exclude 1 the roll is in 0..4, and a roll of 2.5
        // passes index 0 (total 1) and lands on index 2 (total 4).
        var index = UnityEngine.Random.Range(0, weightSum - excludedWeight);
        float accumulation = 0;
        for (int i = 0; i < Variations.Count; i++)
        {
            if (i == exclude)
            {
                continue;
            }
            
            var variant = Variations[i];
            float weight = variant.Weight;
            accumulation += weight;
            if (accumulation >= index)
            {
                return i;
            }
        }

        Debug.Log("Index: " +  index);
        Debug.Log("sum: " + weightSum);

        // Reached only if the cumulative total never meets the roll, as with a stale weightSum; an
        // out-of-range exclude then comes back unchanged.
        return exclude;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public int GetVariantIndex()
    {
        var index = UnityEngine.Random.Range(0, weightSum);
        float accumulation = 0;
        for (int i = 0; i < Variations.Count; i++)
        {
            var variant = Variations[i];
            float weight = variant.Weight;
            accumulation += weight;
            if (accumulation >= index)
            {
                return i;
            }
        }
        
        return 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnValidate()
    {
        weightSum = Variations.Sum(variant => variant.Weight);

    }
}
