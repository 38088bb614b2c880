/*
 * Sends a player profile to the cloud by passing each part to CloudFunctionCaller.Call, together
 * with a call name and an anonymous argument object shaped for that call. WriteProfile calls the
 * part writers in a fixed order. Nothing here awaits or checks a result, so this class does not
 * report whether a write succeeded. Several writers first turn in-game keys into strings: perk
 * buffs and ship part states become UUID strings, and loadout indexes become decimal strings, the
 * same form CloudProfileReader sends when it reads them back.
 */
using SYSALIN.Profile;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DevelopmentData;
using Gameplay.Perks;
using ResourceAssets;

namespace SYSALIN.Cloud
{
    public static class CloudProfileWriter
    {
        /// <summary>
        /// Call to write all player profile properties to cloud.
        /// </summary>
        /// <param name="p">Profile to write</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteProfile(PlayerProfile p)
        {
            WritePlayerLoadout(p.Loadout);
            
            WriteShipLoadouts(p.ShipLoadouts);

            WritePlayerItemCollection(p.Unlocks, Constants.CloudNames.PLAYER_PROFILE_ITEMS);
            
            // One write per perk loadout the profile holds, at its list position. The reader
            // always asks for indexes 0 to 4, so with fewer loadouts here the higher indexes are
            // not written by this loop.
            for (var i = 0; i < p.Perks.PerkLoadouts.Count; i++)
            {
                WritePerkLoadout(i, p.Perks.PerkLoadouts[i].PerkLevels);
            }
            
            WriteActivePerkLoadout(p.Perks.ActiveLoadout);
            
            // Claimed achievements and their progress are separate calls, so each is stored
            // independently.
            WritePlayerClaimedAchievements(p.Achievements);
            WritePlayerAchievementsProgress(p.Achievements);
            WritePlayerTrackedMetrics(p.TrackedMetrics);
            WriteMetaquestCompletionTimes(p.MetaquestData);
            WritePlayerProfileData(p.ProfileData);
            WritePreservedSession(p.PreservedSession);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WritePlayerProfileData(IPlayerProfileData profile)
        {
            CloudFunctionCaller.Call(Constants.RPCCalls.PLAYER_CACHE_PLAYER_PROFILE, profile.ExportCurrentState());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WritePlayerLoadout(IPlayerLoadoutData loadout)
        {
            CloudFunctionCaller.Call(Constants.RPCCalls.PLAYER_SAVE_LOADOUT, new
            {
                chassisUuid = loadout.ChassisUUID.ToString(),
                gadgetUuids = loadout.GadgetUUIDs,
                weaponUuids = loadout.WeaponUUIDs
            });
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WritePerkLoadout(int index, Dictionary<PerkBuff, int> perkLevels)
        {
            // Keys are the buff's UUID string. If two buffs share a UUID, the later one overwrites
            // the earlier one through the indexer.
            var serializableDict = new SerializableDict<string, int>();
            
            foreach (var kvPair in perkLevels)
            {
                serializableDict[kvPair.Key.UUID.ToString()] = kvPair.Value;
            }
            
            CloudFunctionCaller.Call(Constants.RPCCalls.PLAYER_SAVE_PERK_LOADOUT, new
            {
                index = $"{index}",
                perkLevels = serializableDict
                
            });
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteActivePerkLoadout(int index)
        {
            CloudFunctionCaller.Call(Constants.RPCCalls.PLAYER_SET_ACTIVE_PERK_LOADOUT, new
            {
                index = $"{index}"
            });
        }
        

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WritePlayerItemCollection(ICategorisedCollection collection, string name)
        {
            // Uses the same category list that CloudProfileReader.LoadPlayerItemCollection reads
            // with, making one call per category that carries only that category's GUIDs.
            foreach (var categoryContainer in CloudFunctionMultiplexer.GUIDUnionLoader.LoadCategorised(name))
            {
                var value = collection.GetGUIDVersionsInCategory(categoryContainer);

                CloudFunctionCaller.Call(name, new
                {
                    category = categoryContainer.GetCloudName(),
                    items = value
                });
            }
        }
        
        /// <summary>
        /// Writes Loadouts to Cloud
        /// </summary>
        /// <param name="shipController">Loadouts saved inside</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteShipLoadouts(IShipLoadoutController shipController)
        {
            // Each loadout is sent as its ID plus a map from each States key to the UUID string of
            // that part's state. Only the UUID is kept from each state.
            foreach (var loadout in shipController.Loadouts)
            {
                var serializableDict = new SerializableDict<string, string>();
            
                foreach (var kvPair in loadout.States)
                {
                    serializableDict[kvPair.Key] = kvPair.Value.state.UUID.ToString();
                }
                
                CloudFunctionCaller.Call(Constants.RPCCalls.SHIP_SET_LOADOUT, new
                {
                    loadout = loadout.ID,
                    parts = serializableDict
                
                });
            }

            // The active loadout is set after every loadout has been sent, in a separate call.
            CloudFunctionCaller.Call(Constants.RPCCalls.SHIP_SET_ACTIVE_LOADOUT, new
            {
                loadout = shipController.CurrentLoadout
                
            });
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WritePlayerAchievementsProgress(IPlayerAchievements achievements)
        {
            CloudFunctionCaller.Call(Constants.RPCCalls.ACHIEVEMENT_PUT_ACHIEVEMENTS_PROGRESS, new
            {
                achievements = achievements.Data.CastToSerializable()
            });
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WritePlayerClaimedAchievements(IPlayerAchievements achievements)
        {
            CloudFunctionCaller.Call(Constants.RPCCalls.ACHIEVEMENT_PUT_CLAIMED_ACHIEVEMENTS, new
            {
                claimedAchievements = achievements.Claimed
            });
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WritePlayerTrackedMetrics(IPlayerTrackedMetrics metrics)
        {
            CloudFunctionCaller.Call(Constants.RPCCalls.METRIC_PUT_METRICS, new
            {
                metrics = metrics.Export()
            });
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteMetaquestCompletionTimes(IPlayerMetaquestData metaquestData)
        {
            CloudFunctionCaller.Call(Constants.RPCCalls.PLAYER_PUT_PLAYER_METAQUEST_COMPLETIONS, new
            {
                completions = metaquestData.Completions
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WritePreservedSession(PreservedGameSession preservedSession)
        {
            // The session object is passed as it is, under the key data, with no conversion here.
            CloudFunctionCaller.Call(Constants.RPCCalls.SESSION_PUT_PRESERVED_SESSION, new
            {
                data = preservedSession
            });
        }
    }
}
