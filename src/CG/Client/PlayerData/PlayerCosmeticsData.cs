/*
 * Named cosmetics, one of which carries a material, plus the player-property keys built from each
 * cosmetic type and a shared menu of default cosmetics per type. Every caller reaches the same
 * menu through Provider, whose single static instance is created with the class.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CG.Client.PlayerData
{
    public abstract class Cosmetic
    {
        public string Name;
    }

    public class ProjectionCosmetic : Cosmetic
    {
    }

    public class ProjectionColorCosmetic : Cosmetic
    {
        public Material Material;

        public Material GetMaterial() => Material;
    }

    /// <summary>
    /// The cosmetics a player wears; each type is kept in a player property of its own.
    /// </summary>
    public static class PlayerCosmeticsData
    {
        /// <summary>
        /// Each key is the prefix plus the enum member's name, so CosmeticType.Projection gives
        /// "COSMETIC_Projection".
        /// </summary>
        public static IEnumerable<string> GetAllCosmeticTypes() =>
            System.Enum.GetValues(typeof(StaticEnumerations.CosmeticType)).Cast<StaticEnumerations.CosmeticType>().Select(t => "COSMETIC_" + t);

        public static class Provider
        {
            static readonly CosmeticMenu _menu = new CosmeticMenu();

            public static CosmeticMenu GetCosmeticMenu() => _menu;
        }

        public class CosmeticMenu
        {
            readonly Dictionary<StaticEnumerations.CosmeticType, Cosmetic> _defaults = new Dictionary<StaticEnumerations.CosmeticType, Cosmetic>
            {
                [StaticEnumerations.CosmeticType.Projection] = new ProjectionCosmetic { Name = "Default" },
                [StaticEnumerations.CosmeticType.ProjectionColor] = new ProjectionColorCosmetic { Name = "Default" }
            };

            /// <summary>
            /// Only Projection and ProjectionColor have a default; the dictionary indexer throws
            /// KeyNotFoundException for any other type.
            /// </summary>
            public Cosmetic GetDefaultCosmetic(StaticEnumerations.CosmeticType type) => _defaults[type];
        }
    }

    public static class PlayerPVPData
    {
        public const string PVPKey = "PVP";
    }
}
