/*
 * Wheel ability that passes an emote to the ExpressEmote component on the same GameObject before
 * letting the base class handle the selection. The emote is either the one picked from the wheel
 * or a default, which falls back to the first entry of the emote table.
 */
using Gameplay;
using UnityEngine;
using System.Runtime.CompilerServices;

public class EmoteWheelAbility : WheelAbility
{
    public ExpressEmote emote;
    
    public Emote DefaultEmote;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Awake()
    {
        emote = GetComponent<ExpressEmote>();

        if (emote == null)
        {
            Debug.LogError($"Emote did not find an ExpressEmote component");
        }

        if (DefaultEmote == null)
        {
            DefaultEmote = Data.EmoteTable.Data.Emotes[0];
        }
        
        base.Awake();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void ItemSelected(object obj)
    {
        // A selection that is not an Emote becomes null through the as cast.
        emote.EmoteObject = obj as Emote;
        base.ItemSelected(obj);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void UseDefault()
    {
        emote.EmoteObject = DefaultEmote;
        base.UseDefault();
    }
}
