/*
 * Builds a PlayerData by fetching each part of the player's profile through LoadCallHandler calls
 * and turning the string or JSON replies into profile objects. GetProfile awaits every loader one
 * after another. An exception from any of them ends the whole load, except a
 * RequestFailedException on the claimed-achievements call, which is caught. Most loaders make a
 * single call and parse it with JsonParser. The item collection loader makes one call per
 * category, the perk loader one per index, and the ship loader one per loadout id.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SYSALIN.Profile;
using ResourceAssets;
using Unity.Services.CloudSave;
using Unity.Services.Core;
using UnityEngine;

namespace SYSALIN.Cloud
{
    public static class CloudProfileReader
    {
        /// <summary>
        /// Gets player profile as called 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<PlayerData> GetProfile()
        {
            // The loads run strictly in sequence, so the total time is the sum of every round trip
            // and the calls inside the nested loaders.
            var loadout = await LoadPlayerLoadout();
            var ship = await LoadShipLoadouts();
            var items = await LoadPlayerItemCollection(Constants.CloudNames.PLAYER_PROFILE_ITEMS);
            var profileData = await LoadPlayerProfileData();
            var perkLoadouts = await LoadPerkLoadouts();
            
            // Unlocked perks are the categorised item collection loaded under
            // PLAYER_PROFILE_ITEMS. The active loadout index is fetched inline as the last
            // argument.
            var perks = new PlayerPerkData
                (
                    unlockedPerks: items,
                    perkLoadouts: perkLoadouts,
                    activeLoadout: await LoadActiveLoadout()
                );
            
            var currency = await LoadRewards();


            var achievements = await LoadAchievements();

            var tracker = await LoadMetrics();

            var metaquests = await LoadMetaquests();
            var cache = await LoadPreservedSession();

            return new PlayerData(
                loadout,
                ship,
                profileData,
                perks,
                currency,
                achievements,
                tracker,
                metaquests,
                cache
                );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<int> LoadActiveLoadout()
        {
            var value = await LoadCallHandler<string>.LoadAsync(Constants.RPCCalls.PLAYER_GET_ACTIVE_PERK_LOADOUT);
            // A null or empty reply becomes 0 and "3" becomes 3. Any non-numeric text makes
            // int.Parse throw a FormatException, which ends GetProfile.
            return int.Parse(value is null or "" ? "0" : value);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<PlayerRewardsCollection> LoadRewards()
        {
            var value = await LoadCallHandler<string>.LoadAsync(Constants.RPCCalls.REWARD_GET_REWARDS);
            var json = JsonParser.FromJson<PlayerRewardsCollection>(value);
            return json;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<PlayerAchievements> LoadAchievements()
        {
            // Starts empty, so if the claimed call fails with a RequestFailedException the
            // achievements are still built with no claimed entries. The progress call below is not
            // guarded.
            List<GUIDUnion> claimed = new List<GUIDUnion>();
            try
            {
                var claimedJson = await LoadCallHandler<string>.LoadAsync(Constants.RPCCalls.ACHIEVEMENT_GET_CLAIMED_ACHIEVEMENTS);
                var claimedUuids = JsonParser.FromJson<List<GUIDUnion>>(claimedJson);
                claimed = claimedUuids;
            }
            catch (RequestFailedException e)
            {
                Debug.LogWarning("Cloud achievement data inaccessible. " + e.Message);
            }

            var value = await LoadCallHandler<string>.LoadAsync(Constants.RPCCalls.ACHIEVEMENT_GET_ACHIEVEMENTS_PROGRESS);
            var json = JsonParser.FromJson<UnitySerializedDictionary<GUIDUnion, PlayerAchievementProgress>>(value);

            return new PlayerAchievements(json, claimed);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<PlayerTrackedMetrics> LoadMetrics()
        {
            var value = await LoadCallHandler<string>.LoadAsync(Constants.RPCCalls.METRIC_GET_METRICS);
            var data = JsonParser.FromJson<Dictionary<string, string>>(value);

            return new PlayerTrackedMetrics(data);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<PlayerMetaquestData> LoadMetaquests()
        {
            var value = await LoadCallHandler<string>.LoadAsync(Constants.RPCCalls.PLAYER_GET_PLAYER_METAQUEST_COMPLETIONS);
            var timestamps = JsonParser.FromJson<List<string>>(value);

            return new PlayerMetaquestData(timestamps);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<PlayerPreservedSessionData> LoadPreservedSession()
        {
            var value = await LoadCallHandler<string>.LoadAsync(Constants.RPCCalls.SESSION_GET_PRESERVED_SESSION);
            var data = JsonParser.FromJson<PreservedGameSession>(value);

            return new PlayerPreservedSessionData(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<PlayerProfileData> LoadPlayerProfileData()
        {
            var value = await LoadCallHandler<string>.LoadAsync(Constants.RPCCalls.PLAYER_GET_PLAYER_PROFILE);
            var json = JsonParser.FromJson<UnitySerializedDictionary<string, string>>(value);
            return new PlayerProfileData(json);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<CategorisedItemCollection> LoadPlayerItemCollection(string name)
        {
            List<GUIDUnion> items = new List<GUIDUnion>();
            // Makes one request per category container that the multiplexer lists for this name
            // and concatenates every reply into a single list. Three categories cost three
            // sequential calls, and any repeats across categories are kept.
            foreach (var categoryContainer in CloudFunctionMultiplexer.GUIDUnionLoader.LoadCategorised(name))
            {
                // The category is sent by its cloud name, the same key that
                // CloudProfileWriter.WritePlayerItemCollection uses when it saves.
                var value = await LoadCallHandler<string>.LoadAsync(name, new { category = categoryContainer.GetCloudName() });
                var json = JsonParser.FromJson<List<GUIDUnion>>(value);
                items.AddRange(json);
            }
            
            return new CategorisedItemCollection(items, name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<PlayerLoadoutData> LoadPlayerLoadout()
        {
            var value = await LoadCallHandler<string>.LoadAsync(Constants.RPCCalls.PLAYER_GET_LOADOUT);
            var json = JsonParser.FromJson<PlayerLoadoutData>(value);
            return json;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<Dictionary<GUIDUnion, int>> TryLoadOldPerks()
        {
            // Reads the PLAYER_GET_PLAYER_PERKS reply as a map from id to integer. GetProfile does
            // not call this method.
            var value = await LoadCallHandler<string>.LoadAsync(Constants.RPCCalls.PLAYER_GET_PLAYER_PERKS);
            var json = JsonParser.FromJson<Dictionary<GUIDUnion, int>>(value);
            return json;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<List<PerkLoadout>> LoadPerkLoadouts()
        {
            // Always asks for exactly five loadouts, sending the index as the strings "0" to "4",
            // so GetProfile always gets five PerkLoadout entries.
            const int MAX_LOADOUTS = 5;
            List<PerkLoadout> loadouts = new(MAX_LOADOUTS);
            for (int i = 0; i < MAX_LOADOUTS; i++)
            {
                var value = await LoadCallHandler<string>.LoadAsync(Constants.RPCCalls.PLAYER_GET_PERK_LOADOUT, new { index = $"{i}" });
                // A null reply is replaced with an empty string before it is parsed.
                var json = JsonParser.FromJson<Dictionary<GUIDUnion, int>>(value ?? "");
                loadouts.Add(new PerkLoadout(json));
            }

            return loadouts;
        }

        /// <summary>
        /// Loads Player Ship Loadouts.
        /// </summary>
        /// <returns>Ship Loadouts - a list of ShipLoadoutProfiles</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<ShipLoadoutController> LoadShipLoadouts()
        {
            // The capacity of 2 is only an initial size, and the list grows if more loadout ids
            // come back.
            List<ShipLoadoutProfile> output = new(2);
            // First fetches the list of loadout ids, then one SHIP_GET_LOADOUT call per id, in the
            // order the ids were returned.
            foreach (var loadout in await LoadCallHandler<List<string>>.LoadAsync(Constants.RPCCalls.SHIP_GET_ALL_LOADOUTS))
            {
                var value = await LoadCallHandler<string>.LoadAsync(Constants.RPCCalls.SHIP_GET_LOADOUT, new{loadout = loadout});
                output.Add(JsonParser.FromJson<ShipLoadoutProfile>(value));
            }
            
            // The active loadout id is fetched after every loadout has been read and is passed as
            // a raw string alongside them.
            return new ShipLoadoutController(output,await LoadCallHandler<string>.LoadAsync(Constants.RPCCalls.SHIP_GET_ACTIVE_LOADOUT));
        }
    }
}
