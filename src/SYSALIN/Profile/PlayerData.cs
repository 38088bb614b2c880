/*
 * Holds a player's profile as nine parts read from the cloud, and exposes them to play through
 * PlayerProfile. PlayerData keeps the parts as public fields. PlayerProfile wraps one PlayerData
 * and goes back to it on each property read, handing out most parts through read-only interfaces.
 * Ship loadouts and perk loadouts are reshaped when they are built: ShipLoadoutProfile turns a
 * slot-to-UUID map into slot states, and PerkLoadout turns perk GUIDs into PerkBuff keys.
 */
using System.Collections.Generic;
using System.Linq;
using Gameplay.Perks;
using Newtonsoft.Json;
using ResourceAssets;
using SYSALIN.Cloud;

namespace SYSALIN.Profile
{
    /// <summary>
    /// Every part of a player's profile, as read from the cloud.
    /// </summary>
    public class PlayerData
    {
        public PlayerLoadoutData Loadout;
        public ShipLoadoutController ShipLoadouts;
        public PlayerProfileData ProfileData;
        public PlayerPerkData Perks;
        public PlayerRewardsCollection Rewards;
        public PlayerAchievements Achievements;
        public PlayerTrackedMetrics TrackedMetrics;
        public PlayerMetaquestData MetaquestData;
        public PlayerPreservedSessionData PreservedSession;

        /// <summary>
        /// Stores each argument as given, with no copy and no null check, so the caller's objects
        /// become the profile's state.
        /// </summary>
        public PlayerData(PlayerLoadoutData loadout, ShipLoadoutController shipLoadouts, PlayerProfileData profileData,
            PlayerPerkData perks, PlayerRewardsCollection rewards, PlayerAchievements achievements,
            PlayerTrackedMetrics trackedMetrics, PlayerMetaquestData metaquestData, PlayerPreservedSessionData preservedSession)
        {
            Loadout = loadout;
            ShipLoadouts = shipLoadouts;
            ProfileData = profileData;
            Perks = perks;
            Rewards = rewards;
            Achievements = achievements;
            TrackedMetrics = trackedMetrics;
            MetaquestData = metaquestData;
            PreservedSession = preservedSession;
        }
    }

    /// <summary>
    /// The player's profile in play, built from its data; the unlocked items are the perk data's.
    /// </summary>
    public class PlayerProfile
    {
        readonly PlayerData _data;

        /// <summary>
        /// Keeps the PlayerData by reference. Every property below reads its field afresh, so a
        /// field later replaced on the data is what the profile then returns.
        /// </summary>
        public PlayerProfile(PlayerData data) => _data = data;

        public IPlayerLoadoutData Loadout => _data.Loadout;
        public IShipLoadoutController ShipLoadouts => _data.ShipLoadouts;
        /// <summary>
        /// Unlocks and Perks reach the same PlayerPerkData, so both need Perks to be set; Unlocks
        /// is its UnlockedPerks seen through ICategorisedCollection.
        /// </summary>
        public ICategorisedCollection Unlocks => _data.Perks.UnlockedPerks;
        public PlayerPerkData Perks => _data.Perks;
        public IPlayerAchievements Achievements => _data.Achievements;
        public IPlayerTrackedMetrics TrackedMetrics => _data.TrackedMetrics;
        public IPlayerMetaquestData MetaquestData => _data.MetaquestData;
        public IPlayerProfileData ProfileData => _data.ProfileData;
        /// <summary>
        /// Goes one level deeper than the others. Reading it throws NullReferenceException when
        /// PreservedSession is null, while a null Session inside it is returned as null.
        /// </summary>
        public PreservedGameSession PreservedSession => _data.PreservedSession.Session;
    }

    public interface IPlayerLoadoutData
    {
        GUIDUnion ChassisUUID { get; }
        List<GUIDUnion> GadgetUUIDs { get; }
        List<GUIDUnion> WeaponUUIDs { get; }
    }

    public class PlayerLoadoutData : IPlayerLoadoutData
    {
        public GUIDUnion ChassisUUID { get; set; }
        public List<GUIDUnion> GadgetUUIDs { get; set; }
        public List<GUIDUnion> WeaponUUIDs { get; set; }
    }

    public interface IShipLoadoutController
    {
        IEnumerable<ShipLoadoutProfile> Loadouts { get; }
        string CurrentLoadout { get; }
    }

    public class ShipLoadoutController : IShipLoadoutController
    {
        public ShipLoadoutController(List<ShipLoadoutProfile> loadouts, string currentLoadout)
        {
            Loadouts = loadouts;
            CurrentLoadout = currentLoadout;
        }

        /// <summary>
        /// Holds the list passed in, not a copy. The IEnumerable type stops adding through this
        /// property, but the list's owner can still change it.
        /// </summary>
        public IEnumerable<ShipLoadoutProfile> Loadouts { get; }
        public string CurrentLoadout { get; }
    }

    /// <summary>
    /// One named ship loadout: the part in each slot. Its cloud form is {"loadout":id,"parts":{slot:uuid}}.
    /// </summary>
    public class ShipLoadoutProfile
    {
        public string ID;
        /// <summary>
        /// Created by the field initialiser before the constructor body runs, so an empty parts
        /// object still leaves an empty, usable map.
        /// </summary>
        public Dictionary<string, ShipPartSlot> States = new Dictionary<string, ShipPartSlot>();

        /// <summary>
        /// Newtonsoft fills the parameters from the JSON keys "loadout" and "parts" by name. E.g.
        /// {"loadout":"A","parts":{"hull":G}} gives ID "A" and States["hull"].state.UUID == G. A
        /// missing or null "parts" makes the foreach throw.
        /// </summary>
        [JsonConstructor]
        public ShipLoadoutProfile(string loadout, Dictionary<string, GUIDUnion> parts)
        {
            ID = loadout;
            foreach (var part in parts)
            {
                States[part.Key] = new ShipPartSlot { state = new ShipPartState { UUID = part.Value } };
            }
        }
    }

    public class ShipPartSlot
    {
        public ShipPartState state;
    }

    public class ShipPartState
    {
        public GUIDUnion UUID;
    }

    public interface ICategorisedCollection
    {
        List<GUIDUnion> GetGUIDVersionsInCategory(CategoryContainer category);
    }

    public class CategorisedItemCollection : ICategorisedCollection
    {
        public List<GUIDUnion> Items;
        public string Name;

        public CategorisedItemCollection(List<GUIDUnion> items, string name)
        {
            Items = items;
            Name = name;
        }

        /// <summary>
        /// Builds a new list on each call, keeping order and any duplicates, from the items for
        /// which category.Contains returns true.
        /// </summary>
        public List<GUIDUnion> GetGUIDVersionsInCategory(CategoryContainer category) => Items.Where(category.Contains).ToList();
    }

    public class PlayerPerkData
    {
        public CategorisedItemCollection UnlockedPerks;
        public List<PerkLoadout> PerkLoadouts;
        /// <summary>
        /// Stored with no check against the count of PerkLoadouts.
        /// </summary>
        public int ActiveLoadout;

        public PlayerPerkData(CategorisedItemCollection unlockedPerks, List<PerkLoadout> perkLoadouts, int activeLoadout)
        {
            UnlockedPerks = unlockedPerks;
            PerkLoadouts = perkLoadouts;
            ActiveLoadout = activeLoadout;
        }
    }

    /// <summary>
    /// One perk slot: the level of each perk in it. No levels (null) makes an empty slot.
    /// </summary>
    public class PerkLoadout
    {
        public PerkLoadout(Dictionary<GUIDUnion, int> perkLevels)
        {
            // A null map gives an empty loadout. PerkBuff.Get turns each GUID key into its
            // PerkBuff; if two GUIDs yield the same PerkBuff, ToDictionary throws
            // ArgumentException. Levels are copied with no range check.
            PerkLevels = (perkLevels ?? new Dictionary<GUIDUnion, int>()).ToDictionary(p => PerkBuff.Get(p.Key), p => p.Value);
        }

        public Dictionary<PerkBuff, int> PerkLevels { get; }
    }

    public class PlayerRewardsCollection
    {
    }

    public interface IPlayerAchievements
    {
        UnitySerializedDictionary<GUIDUnion, PlayerAchievementProgress> Data { get; }
        List<GUIDUnion> Claimed { get; }
    }

    public class PlayerAchievements : IPlayerAchievements
    {
        public PlayerAchievements(UnitySerializedDictionary<GUIDUnion, PlayerAchievementProgress> data, List<GUIDUnion> claimed)
        {
            Data = data;
            Claimed = claimed;
        }

        public UnitySerializedDictionary<GUIDUnion, PlayerAchievementProgress> Data { get; }
        public List<GUIDUnion> Claimed { get; }
    }

    public class PlayerAchievementProgress
    {
        // The cloud's content, kept as it is so that it is written back.
        [JsonExtensionData] public Dictionary<string, object> Content;
    }

    public interface IPlayerTrackedMetrics
    {
        Dictionary<string, string> Export();
    }

    public class PlayerTrackedMetrics : IPlayerTrackedMetrics
    {
        readonly Dictionary<string, string> _metrics;

        public PlayerTrackedMetrics(Dictionary<string, string> metrics) => _metrics = metrics;

        /// <summary>
        /// Returns a new dictionary each time, so callers may change what they get without touching
        /// the held metrics. The map given to the constructor is still held by reference.
        /// </summary>
        public Dictionary<string, string> Export() => new Dictionary<string, string>(_metrics);
    }

    public interface IPlayerMetaquestData
    {
        List<string> Completions { get; }
    }

    public class PlayerMetaquestData : IPlayerMetaquestData
    {
        public PlayerMetaquestData(List<string> completions) => Completions = completions;

        public List<string> Completions { get; }
    }

    public class PlayerPreservedSessionData
    {
        public PreservedGameSession Session;

        public PlayerPreservedSessionData(PreservedGameSession session) => Session = session;
    }

    public class PreservedGameSession
    {
        // The cloud's content, kept as it is so that it is written back.
        [JsonExtensionData] public Dictionary<string, object> Content;
    }

    public interface IPlayerProfileData
    {
        UnitySerializedDictionary<string, string> ExportCurrentState();
    }

    public class PlayerProfileData : IPlayerProfileData
    {
        readonly UnitySerializedDictionary<string, string> _state;

        public PlayerProfileData(UnitySerializedDictionary<string, string> state) => _state = state;

        /// <summary>
        /// Unlike PlayerTrackedMetrics.Export, this hands out the held dictionary itself, so a
        /// change made by the caller changes this profile's state.
        /// </summary>
        public UnitySerializedDictionary<string, string> ExportCurrentState() => _state;
    }
}
