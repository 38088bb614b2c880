using System;
using System.Collections.Generic;
using System.Linq;
using Gameplay.Utilities;
using UnityEngine;

namespace CG.Client
{
    /// <summary>
    /// A health meter whose modifiers add or take percentages.
    /// </summary>
    [Serializable]
    public class ModifiableMeter
    {
        public float Value;
        public float MaxValue = 100f;
        public List<FloatModifier> Modifiers;

        public float ValueNormalized => MaxValue > 0f ? Value / MaxValue : 0f;

        /// <summary>
        /// The modifiers, largest first.
        /// </summary>
        public List<FloatModifier> OrderedModifiers => Modifiers.OrderByDescending(m => m.Value).ToList();
    }

    /// <summary>
    /// The clonetube pod. The local player entering or leaving it, and its biomass, reach the HUD.
    /// </summary>
    public class Clonetube : MonoBehaviour
    {
        public ModifiableMeter ModifiableHealthMeter;
        public int Biomass;
        public int EfficiencyPercent;

        public int GetEfficiencyPercent() => EfficiencyPercent;
        public int GetBiomassValue() => Biomass;

        public void Enter(LocalPlayer player)
        {
            player.ActiveClonetube = this;
            var events = ClonetubeUIEvents.Instance;
            events.OnLocalOccupantChanged.Invoke(true);
            events.OnLocalPlayerHealthMeterUpdated.Invoke(ModifiableHealthMeter.ValueNormalized);
            events.OnModifiersUpdated.Invoke(ModifiableHealthMeter.OrderedModifiers);
            AddBiomass(0);
        }

        public void Leave(LocalPlayer player)
        {
            player.ActiveClonetube = null;
            ClonetubeUIEvents.Instance.OnLocalOccupantChanged.Invoke(false);
        }

        public void AddBiomass(int amount)
        {
            Biomass += amount;
            // The HUD shows the biomass, looks up its unlock cost, and rechecks the marker against
            // the efficiency.
            ClonetubeUIController._activeController?.OnBiomassUpdated(Biomass);
            ClonetubeUIController._activeController?.OnBiomassValueUpdated(Biomass);
            ClonetubeUIEvents.Instance.OnEfficiencyUpdated.Invoke(GetEfficiencyPercent());
        }
    }
}
