/*
 * Tests gameplay data components and data tables, each against objects created fresh in that test.
 * Component tests add MonoBehaviours to new GameObjects and run frames so their lifecycle hooks
 * fire; table and asset tests fill fields on ScriptableObject instances and call their methods
 * directly. Random state is seeded in each weighted-pick test so that its counts repeat, and file
 * and Steam tests go through the LocalSaveHelper path and a reset SteamHost.
 */
using System;
using System.IO;
using System.Linq;
using CG.Space;
using ResourceAssets;
using Steamworks;
using UnityEngine;
using Xunit;

public class DataTests : EngineTest
{
    [Fact]
    public void CriticalPartsAreFlaggedAndRegisteredWithTheShipAtStart()
    {
        var ship = new GameObject("Ship").AddComponent<OrbitObject>();
        var part = new GameObject("Reactor").AddComponent<DestroyableComponent>();
        var controller = new GameObject("Controller").AddComponent<CriticalDestroyableComponentController>();
        controller.Ship = ship;
        controller.CriticalDestroyableComponents.Add(part);
        // The same part is added twice and is expected to be registered twice, so registration
        // does not remove duplicates.
        controller.CriticalDestroyableComponents.Add(part);

        RunFrames(2);

        Assert.True(part.isCritical);
        Assert.Equal(new[] { part, part }, ship.CriticalDestroyables);
    }

    [Fact]
    public void WithoutAShipNothingIsFlagged()
    {
        var part = new GameObject("Reactor").AddComponent<DestroyableComponent>();
        var controller = new GameObject("Controller").AddComponent<CriticalDestroyableComponentController>();
        // Ship is left unset, and after a frame the part must stay unflagged.
        controller.CriticalDestroyableComponents.Add(part);

        RunFrames(1);

        Assert.False(part.isCritical);
    }

    static Emote EmoteWithWeights(params float[] weights)
    {
        var emote = ScriptableObject.CreateInstance<Emote>();
        emote.Variations.AddRange(weights.Select(w => new EmoteVariant { Weight = w }));
        // OnValidate is called by hand because Unity only calls it in the editor; weightSum is
        // read after it has run.
        emote.OnValidate();
        return emote;
    }

    [Fact]
    public void VariantsArePickedInProportionToTheirWeights()
    {
        UnityEngine.Random.InitState(7);
        var emote = EmoteWithWeights(1, 2, 3);
        var counts = new int[3];
        // Weights 1, 2 and 3 sum to 6, so 6000 picks should give about 1000, 2000 and 3000; each
        // range allows 200 either way.
        for (int i = 0; i < 6000; i++) counts[emote.GetVariantIndex()]++;

        Assert.Equal(6f, emote.weightSum);
        Assert.InRange(counts[0], 800, 1200);
        Assert.InRange(counts[1], 1800, 2200);
        Assert.InRange(counts[2], 2800, 3200);
    }

    [Fact]
    public void AnExcludedVariantIsNeverPickedAndAnOutOfRangeExcludeSkipsNone()
    {
        UnityEngine.Random.InitState(11);
        var emote = EmoteWithWeights(1, 2, 3);
        // Excluding index 1 leaves weights 1 and 3, so index 2 should take about 3/4 of 3000
        // picks, near 2250, within 2000..2500.
        var picks = Enumerable.Range(0, 3000).Select(_ => emote.GetVariantIndex(1)).ToList();
        // Index 7 is outside the three variants, so nothing is excluded and all three indices
        // still appear.
        var unexcluded = Enumerable.Range(0, 3000).Select(_ => emote.GetVariantIndex(7)).ToList();

        Assert.DoesNotContain(1, picks);
        Assert.InRange(picks.Count(p => p == 2), 2000, 2500);
        Assert.Equal(new[] { 0, 1, 2 }, unexcluded.Distinct().OrderBy(i => i));
    }

    [Theory]
    [InlineData("1.0", true, true)]
    [InlineData("1.0.0", true, false)]
    [InlineData("1.0.1", false, false)]
    public void ProfileVersionGates(string version, bool earlyAccessAwards, bool outdatedByPerkTokens)
    {
        // System.Version treats an unset build as lower than 0, so "1.0" sorts below "1.0.0". That
        // is why the two gates split on these three strings: "1.0" passes both, "1.0.0" passes
        // only the award gate, and "1.0.1" passes neither.
        Assert.Equal(earlyAccessAwards, PlayerProfileVersionComparer.ShouldGiveEAAwards(new Version(version)));
        Assert.Equal(outdatedByPerkTokens, PlayerProfileVersionComparer.IsOutdatedByPerkTokens(new Version(version)));
    }

    [Fact]
    public void RemoveFileDeletesASaveAndIgnoresAMissingOne()
    {
        File.WriteAllText(LocalSaveHelper.PATH + LocalSaveHelper.PERKS, "{}");

        LocalSaveHelper.RemoveFile(LocalSaveHelper.PERKS);
        // The second call meets a missing file and the third a null name, and neither may throw.
        LocalSaveHelper.RemoveFile(LocalSaveHelper.PERKS);
        LocalSaveHelper.RemoveFile(null);

        Assert.False(File.Exists(LocalSaveHelper.PATH + LocalSaveHelper.PERKS));
    }

    static GUIDUnion NewGuid() => new GUIDUnion(Guid.NewGuid());

    [Fact]
    public void UpgradableAssetLookupsForAKnownAndAnUnknownGuid()
    {
        // One entry links the carryable to a1 and a2, one tier unlock and one upgrade, and the
        // recipe table maps a1 to a recipe. The lookups below take either the carryable or an
        // associated guid.
        GUIDUnion carryable = NewGuid(), a1 = NewGuid(), a2 = NewGuid(), tier = NewGuid(), upgrade = NewGuid(), recipe = NewGuid(), unknown = NewGuid();
        var recipes = ScriptableObject.CreateInstance<KeyableItemSetDataTable>();
        recipes.CraftingRecipes = new[] { new KeyableItemSetDataTable.CraftingRecipe { Item = a1, Recipe = recipe } };
        var table = ScriptableObject.CreateInstance<UpgradableAssetDataTable>();
        var entry = new UpgradableAsset { Carryable = new ResourceAssetRef { AssetGuid = carryable }, AssociatedAssets = new[] { a1, a2 }, TierUnlocked = new[] { tier }, UpgradesAdded = new[] { upgrade } };
        table.UpgradableAssets = new[] { entry };

        Assert.Same(entry.Carryable, table.GetUpgradedAsset(a2));
        Assert.Equal(new[] { a1, a2 }, table.GetAllAssociatedAssetGuids(carryable));
        Assert.Equal(new[] { tier }, table.GetSmallerTierUnlocks(a1));
        Assert.Equal(new[] { upgrade }, table.GetHigherTierUnlocks(carryable));
        // Asking with the carryable finds the recipe stored under a1, so this lookup goes from the
        // carryable through its associated assets.
        Assert.Equal(new[] { recipe }, table.GetAssociatedAssetBuildboxesGuids(carryable));

        Assert.Null(table.GetUpgradedAsset(unknown));
        // An unknown guid is its own only associated asset, while its tier lookups give null and
        // its buildbox lookup gives an empty result.
        Assert.Equal(new[] { unknown }, table.GetAllAssociatedAssetGuids(unknown));
        Assert.Null(table.GetSmallerTierUnlocks(unknown));
        Assert.Null(table.GetHigherTierUnlocks(unknown));
        Assert.Empty(table.GetAssociatedAssetBuildboxesGuids(unknown));
    }

    [Fact]
    public void TrackedMetricActivatesDeactivatesAndCleans()
    {
        SteamHost.Reset();
        // The Steam stat starts at 0, so the 5 read back below can only come from Activate.
        SteamHost.Stats["KILLS"] = 0;
        new GameObject("Steam").AddComponent<SteamManager>();
        new GameObject("Steam").AddComponent<SteamService>();
        var metric = ScriptableObject.CreateInstance<TrackedMetric>();
        metric.SteamID = "KILLS";
        metric.Metric = new PlayerMetric();

        metric.Activate(5);
        Assert.Equal(5, metric.Metric.Progress);
        Assert.Equal(5, SteamHost.Stats["KILLS"]);
        // Deactivate returns the progress, and Clean must then zero it.
        Assert.Equal(5, metric.Deactivate());
        metric.Clean();
        Assert.Equal(0, metric.Metric.Progress);
    }

    [Fact]
    public void AFailedFetchLeavesTheProgressAndWarns()
    {
        var metric = ScriptableObject.CreateInstance<TrackedMetric>();
        metric.name = "Kills";
        metric.Metric = new PlayerMetric { Progress = 3 };

        // Without Steam set up the fetch fails, so the stored progress of 3 stays and a warning
        // naming the metric asset is logged.
        metric.Activate(-1);

        Assert.Equal(3, metric.Metric.Progress);
        Assert.Contains("[PlayfabClient] Failed to fetch: Kills", Logs);
    }

    [Fact]
    public void IconCollectionFindsTheFirstIconForAPathAndMatchesDevicesAndPlatforms()
    {
        var collection = ScriptableObject.CreateInstance<ControllerIconCollection>();
        // An empty collection finds no icon and matches no device.
        Assert.Null(collection.FindIcon("<Gamepad>/buttonSouth"));
        Assert.False(collection.ContainsDeviceID("SteamOS"));

        var first = new ControllerIconCollection.Icon { InputPath = "<Gamepad>/buttonSouth" };
        // Two icons share one path; FindIcon must return the first, and the lowercased path below
        // finds nothing, so matching is case-sensitive.
        collection.Icons = new[] { first, new ControllerIconCollection.Icon { InputPath = "<Gamepad>/buttonSouth" } };
        collection.DeviceIDs = new[] { "SteamOS" };
        collection.RuntimePlaforms = new[] { RuntimePlatform.LinuxPlayer };

        Assert.Same(first, collection.FindIcon("<Gamepad>/buttonSouth"));
        Assert.Null(collection.FindIcon("<gamepad>/buttonsouth"));
        Assert.True(collection.ContainsDeviceID("SteamOS"));
        Assert.False(collection.ContainsDeviceID("Xbox"));
        Assert.True(collection.ContainsPlatform(RuntimePlatform.LinuxPlayer));
        Assert.False(collection.ContainsPlatform(RuntimePlatform.Android));
    }

    [Fact]
    public void UiSoundsReadTheTableTheGameCreated()
    {
        var table = ScriptableObject.CreateInstance<UiSoundsTable>();
        table.click = "event:/UI/Click";

        // The static Click reads the value set on the table instance created above.
        Assert.Equal("event:/UI/Click", UiSoundsTable.Click);
    }

    [Fact]
    public void TheMainMenuIsFoundOnceAndCached()
    {
        var menuBase = new GameObject("Menus").AddComponent<MainMenuBase>();
        // The first call finds no MainMenu and returns null; that null does not stop a later call
        // from finding one.
        Assert.Null(menuBase.GetMainMenu());

        var menu = new GameObject("MainMenu").AddComponent<MainMenu>();
        Assert.Same(menu, menuBase.GetMainMenu());
        new GameObject("Other").AddComponent<MainMenu>();
        // A second MainMenu does not replace the one already found.
        Assert.Same(menu, menuBase.GetMainMenu());
    }
}
