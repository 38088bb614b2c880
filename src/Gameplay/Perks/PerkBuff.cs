using System.Collections.Generic;
using ResourceAssets;
using UnityEngine;

namespace Gameplay.Perks
{
    /// <summary>
    /// A perk asset, known by its UUID.
    /// </summary>
    public class PerkBuff : ScriptableObject
    {
        static readonly Dictionary<GUIDUnion, PerkBuff> _perks = new Dictionary<GUIDUnion, PerkBuff>();

        public GUIDUnion UUID;

        /// <summary>
        /// The perk with this UUID; created the first time it is asked for.
        /// </summary>
        public static PerkBuff Get(GUIDUnion uuid)
        {
            if (!_perks.TryGetValue(uuid, out var perk) || perk == null)
            {
                perk = CreateInstance<PerkBuff>();
                perk.UUID = uuid;
                _perks[uuid] = perk;
            }
            return perk;
        }
    }
}
