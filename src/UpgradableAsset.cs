using System;
using ResourceAssets;

/// <summary>
/// One upgrade family: the carryable, the assets that count as it, and the tiers it unlocks.
/// </summary>
[Serializable]
public class UpgradableAsset
{
    public ResourceAssetRef Carryable;
    public GUIDUnion[] AssociatedAssets;
    public GUIDUnion[] TierUnlocked;
    public GUIDUnion[] UpgradesAdded;
}
