/*
 * Looks up upgrade data by asset GUID. Each query finds the first UpgradableAsset whose
 * AssociatedAssets contains the GUID or whose Carryable has that GUID, then returns one of that
 * entry's fields. When several entries match, array order decides which one is used. The buildbox
 * query turns the associated GUIDs into crafting recipe GUIDs through KeyableItemSetDataTable.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using ResourceAssets;
using UnityEngine;

[CreateAssetMenu(fileName = "UpgradableAssetDataTable", menuName = "CG/Data Tables/UpgradableAssetDataTable")]
public class UpgradableAssetDataTable : DataTable<UpgradableAssetDataTable>
{
    public UpgradableAsset[] UpgradableAssets;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ResourceAssetRef GetUpgradedAsset(GUIDUnion assetGuid)
    {
        var asset = UpgradableAssets.FirstOrDefault(_ => _.AssociatedAssets.Contains(assetGuid) || _.Carryable.AssetGuid == assetGuid);

        return asset != null ? asset.Carryable : null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public GUIDUnion[] GetAllAssociatedAssetGuids(GUIDUnion assetGuid)
    {
        var assets = UpgradableAssets.FirstOrDefault(_ => _.AssociatedAssets.Contains(assetGuid) || _.Carryable.AssetGuid == assetGuid);

        if (assets != null)
        {
            // A match found through Carryable alone returns that entry's AssociatedAssets, which
            // need not include the GUID passed in.
            return assets.AssociatedAssets;
        }

        // An unmatched GUID is treated as its own only associate.
        return new[] { assetGuid };
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public GUIDUnion[] GetSmallerTierUnlocks(GUIDUnion carryableGuid)
    {
        var unlocks = UpgradableAssets.FirstOrDefault(_ => _.AssociatedAssets.Contains(carryableGuid) || _.Carryable.AssetGuid == carryableGuid);

        if (unlocks != null)
        {
            return unlocks.TierUnlocked;
        }

        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public GUIDUnion[] GetHigherTierUnlocks(GUIDUnion carryableGuid)
    {
        var unlocks = UpgradableAssets.FirstOrDefault(_ => _.AssociatedAssets.Contains(carryableGuid) || _.Carryable.AssetGuid == carryableGuid);

        if (unlocks != null)
        {
            return unlocks.UpgradesAdded;
        }

        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public GUIDUnion[] GetAssociatedAssetBuildboxesGuids(GUIDUnion assetGuid)
    {
        var allAssociatedAssets = GetAllAssociatedAssetGuids(assetGuid);
        
        if (allAssociatedAssets != null)
        {
            // Entries with no crafting recipe are dropped. For associated GUIDs A and B where only
            // A has recipe R, the result is just R wrapped as a GUIDUnion.
            return allAssociatedAssets
                .Select(e => KeyableItemSetDataTable.Data.GetCraftingRecipeGUID(e))
                .Where(e => e.HasValue).Select(e => new GUIDUnion(e.Value)).ToArray();
        }

        return new[] { assetGuid };
    }
}
