/*
 * Tests the clone tube HUD controller and the emote wheel by building scenes from new GameObjects
 * and driving them with pod calls, events and frames. Hud creates the player, the pod and a
 * UIDocument loaded with the ClonetubeUI tree, fills the item table and unlock costs, then runs
 * two frames so the controller is set up before any event is raised. Tests then check the
 * controller's private elements, states and animation fields directly. Events are raised through
 * the ClonetubeUIEvents singleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CG;
using CG.Client;
using CG.DataTable;
using CG.GameLoopStateMachine;
using Gameplay;
using Gameplay.Utilities;
using Photon.Pun;
using UI.Core;
using UI.Core.Audio;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

public class HudTests : EngineTest
{
    LocalPlayer _player;
    Clonetube _pod;
    ClonetubeUIEvents Events => ClonetubeUIEvents.Instance;

    ClonetubeUIController Hud()
    {
        _player = new GameObject("Player").AddComponent<LocalPlayer>();
        _pod = new GameObject("Pod").AddComponent<Clonetube>();
        var hud = new GameObject("HUD");
        hud.AddComponent<UIDocument>().visualTreeAsset = Resources.Load<VisualTreeAsset>("ClonetubeUI");
        var controller = hud.AddComponent<ClonetubeUIController>();
        // Items 4 to 7 are added, with item 5 at tier 2 and the rest at tier 1; the biomass and
        // efficiency figures in the tests below depend on these rows and on the unlock costs.
        var items = ScriptableObject.CreateInstance<RigidItemTable>().Items;
        for (int id = 4; id < 8; id++) items.Add(new RigidItemData { Id = id, Tier = id == 5 ? 2 : 1 });
        ItemPurchaseData.UnlockCosts = new[] { (0, 0), (1, 25), (900, 50) };
        RunFrames(2);
        return controller;
    }

    static List<Emote> Emotes()
    {
        // Two blank emotes go into a new table, and the returned list lets tests compare emotes by
        // reference.
        var table = ScriptableObject.CreateInstance<Data.EmoteTable>();
        table.Emotes.AddRange(new[] { ScriptableObject.CreateInstance<Emote>(), ScriptableObject.CreateInstance<Emote>() });
        return table.Emotes;
    }

    [Fact]
    public void HealthMeterMaskShowsOnlyValuesUpToOne()
    {
        var mask = Hud()._meterMask.style;
        Events.OnLocalPlayerHealthMeterUpdated.Invoke(0.3f);
        // 0.3 becomes a 30 percent width, with a tolerance of three decimal places.
        Assert.Equal(30f, mask.width.value.value, 3);
        Assert.Equal(LengthUnit.Percent, mask.width.value.unit);
        Assert.Equal(Visibility.Visible, mask.visibility.value);
        foreach (var value in new[] { 0f, 1.5f })
        {
            // Both 0 and 1.5 must hide the mask.
            Events.OnLocalPlayerHealthMeterUpdated.Invoke(value);
            Assert.Equal(Visibility.Hidden, mask.visibility.value);
        }
    }

    [Fact]
    public void ModifierLabelsAreRebuiltWithTheirSign()
    {
        var hud = Hud();
        Events.OnModifiersUpdated.Invoke(new List<FloatModifier> { new() { Source = "Old", Value = 1f } });
        // The second update must replace the first one's labels rather than add to them.
        Events.OnModifiersUpdated.Invoke(new List<FloatModifier> { new() { Source = "Armor", Value = 12.5f }, new() { Source = "Zero", Value = 0f } });
        var labels = hud._stats.Children().Cast<Label>().ToList();
        // Each label is the source, two spaces and the value with one decimal and a percent sign;
        // a value of zero gets the NEGATIVE class.
        Assert.Equal(new[] { "Armor  12.5%", "Zero  0.0%" }, labels.Select(l => l.text));
        Assert.True(labels[0].ClassListContains(ClonetubeUIController.POSITIVE));
        Assert.True(labels[1].ClassListContains(ClonetubeUIController.NEGATIVE));
    }

    [Fact]
    public void UnlockMarkerShowsWhileEfficiencyIsBelowTheTierCost()
    {
        var hud = Hud();
        _pod.Biomass = 5;
        _pod.EfficiencyPercent = 30;
        _pod.Enter(_player);
        // With biomass 5 the unlock percent is 50, and the marker shows because the efficiency of
        // 30 is below it; efficiency 60 hides it and 40 shows it again.
        Assert.Equal(50, hud._unlockPercent);
        Assert.True(hud._unlockAnchor.visible);
        Events.OnEfficiencyUpdated.Invoke(60);
        Assert.False(hud._unlockAnchor.visible);
        Events.OnEfficiencyUpdated.Invoke(40);
        Assert.True(hud._unlockAnchor.visible);
        _pod.AddBiomass(1); // item 6 costs 25; the pod's efficiency is 30
        Assert.Equal(25, hud._unlockPercent);
        Assert.False(hud._unlockAnchor.visible);
        hud.OnBiomassValueUpdated(0);
        Events.OnEfficiencyUpdated.Invoke(0);
        // With both biomass and efficiency at 0 the unlock percent becomes -1 and the marker stays
        // hidden.
        Assert.Equal(-1, hud._unlockPercent);
        Assert.False(hud._unlockAnchor.visible);
    }

    [Fact]
    public void EnteringThePodOpensAndAnimatesLeavingClosesAndZeroes()
    {
        var hud = Hud();
        _pod.ModifiableHealthMeter.Value = 50f;
        _pod.ModifiableHealthMeter.Modifiers.Add(new FloatModifier { Source = "Armor", Value = 5f });
        _pod.Biomass = 4;
        _pod.Enter(_player);
        // Entering opens the main and door states, starts both animations and builds one label for
        // the single armor modifier.
        Assert.Equal(ControlState.Open, hud._mainState.State);
        Assert.Equal(ControlState.Open, hud._doorState.State);
        Assert.True(hud._heartbeatAnimation._scheduledItem.isActive && hud._histogramAnimation._scheduledItem.isActive);
        Assert.Single(hud._stats.Children());
        _pod.Leave(_player);
        Assert.Equal(ControlState.Closed, hud._mainState.State);
        Assert.Equal(ControlState.Closed, hud._doorState.State);
        Assert.False(hud._heartbeatAnimation._scheduledItem.isActive);
        Assert.Empty(hud._stats.Children());
        // Leaving must also zero the bound biomass and hide the health mask, not only close the
        // states.
        Assert.Equal(0, hud._biomassAmount.Value);
        Assert.Equal(Visibility.Hidden, hud._meterMask.style.visibility.value);
    }

    [Fact]
    public void BoundLabelsShowBiomassAndEfficiencyWhileAnimating()
    {
        var hud = Hud();
        // Before the pod is entered the bound labels show zero.
        Assert.Equal("0", hud._biomass.text);
        Assert.Equal("0.0%", hud._efficiency.text);
        _pod.EfficiencyPercent = 42;
        _pod.Enter(_player);
        _pod.AddBiomass(7);
        // One frame is run before the labels are read.
        RunFrames(1);
        Assert.Equal("7", hud._biomass.text);
        Assert.Equal("42.0%", hud._efficiency.text);
    }

    [Fact]
    public void AThrowingWheelStartIsLoggedAndTheFrameGoesOn()
    {
        new GameObject("Wheel").AddComponent<EmoteWheel>();
        var hud = Hud();
        // The wheel is added with no setup, and its failure is expected in the log while the HUD
        // still binds its labels on the same frames.
        Assert.Contains(Logs, l => l.StartsWith("NullReferenceException"));
        Assert.Equal("0", hud._biomass.text);
    }

    [Fact]
    public void RingTogglesItsTransitionClassOnEachTransitionEnd()
    {
        var hud = Hud();
        _pod.Enter(_player);
        RunFrames(1);
        // The class is present one frame after entering and must be removed by the next
        // TransitionEndEvent.
        Assert.True(hud._ring.ClassListContains(ClonetubeUIController.TRANSITION));
        hud._ring.SendEvent(TransitionEndEvent.GetPooled());
        RunFrames(1);
        Assert.False(hud._ring.ClassListContains(ClonetubeUIController.TRANSITION));
    }

    [Fact]
    public void AnimationStepsWrapAtMaxStepsAndResetShowsStepZero()
    {
        var hud = Hud();
        var animation = hud._heartbeatAnimation;
        _pod.Enter(_player);
        RunFrames(6 * 9); // nine steps of 100 ms at 17 ms a frame: 1..7, 0, 1
        Assert.Equal(1, animation._currentStep);
        // At step 1 the anchor sits at -64; Reset must both unschedule the animation and move the
        // anchor back to 0.
        Assert.Equal(-64f, hud._heartBeatAnchor.style.left.value.value);
        animation.Reset();
        Assert.False(animation._scheduledItem.isActive);
        Assert.Equal(0f, hud._heartBeatAnchor.style.left.value.value);
    }

    [Fact]
    public void WheelHandsTheChosenEmoteOrTheDefaultToExpressEmote()
    {
        var emotes = Emotes();
        var gameplay = new GameObject("Gameplay");
        gameplay.AddComponent<UIDocument>();
        gameplay.AddComponent<GameplayManager>();
        var wheelObject = new GameObject("Wheel");
        // The object stays inactive while the audio provider and document are assigned, and is
        // only activated once the ability points at the wheel.
        wheelObject.SetActive(false);
        var wheel = wheelObject.AddComponent<EmoteWheel>();
        wheel.uiAudio = wheelObject.AddComponent<UIAudioProvider>();
        wheel.doc = wheelObject.AddComponent<UIDocument>();
        var player = new GameObject("Player");
        var express = player.AddComponent<ExpressEmote>();
        var ability = player.AddComponent<EmoteWheelAbility>();
        ability.Menu = wheel;
        // Closing a wheel that was never opened gives no selection.
        wheel.Close(out object selection);
        Assert.Null(selection);
        wheelObject.SetActive(true);
        RunFrames(2);
        Assert.True(wheel.doc.rootVisualElement.ClassListContains(EmoteWheel.RADIAL_OPTIONS_STYLE));
        // After activation the radial menu is reparented under the gameplay document's root.
        Assert.Same(gameplay.GetComponent<UIDocument>().rootVisualElement, wheel.radialMenu.parent);
        ability.OpenWheel();
        Assert.Equal(DisplayStyle.Flex, wheel.radialMenu.style.display.value);
        wheel.radialMenu.Q<Button>("radial-option-1").SendEvent(ClickEvent.GetPooled());
        ability.CloseWheel();
        // Clicking option 1 and closing hands emotes[1] to ExpressEmote; opening and closing again
        // with no click below falls back to emotes[0].
        Assert.Same(emotes[1], express.EmoteObject);
        Assert.Equal(DisplayStyle.None, wheel.radialMenu.style.display.value);
        ability.OpenWheel();
        ability.CloseWheel();
        Assert.Same(emotes[0], express.EmoteObject);
    }

    [Fact]
    public void AbilityTakesTheFirstTableEmoteAndLogsAMissingExpressEmote()
    {
        var emotes = Emotes();
        var ability = new GameObject("Player").AddComponent<EmoteWheelAbility>();
        // The default is the first emote in the table, and the player object has no ExpressEmote,
        // so the missing component is logged.
        Assert.Same(emotes[0], ability.DefaultEmote);
        Assert.Contains("Emote did not find an ExpressEmote component", Logs);
    }

    [Theory]
    [InlineData(StaticEnumerations.PlayerType.Clone, 1)]
    [InlineData(StaticEnumerations.PlayerType.Remote, 0)]
    public void ContextInfoInitialisesForALocalPlayerAndCleansUp(StaticEnumerations.PlayerType type, int handlers)
    {
        PhotonNetwork.OfflineMode = true;
        new GameObject("Game").AddComponent<ClientGame>();
        var player = new GameObject("Player").AddComponent<LocalPlayer>();
        player.Type = type;
        var info = new GameObject("Info").AddComponent<ContextInfoController>();
        RunFrames(2);
        // Only a Clone player initialises the controller and adds one handler to the player's
        // InteractionModeChanged; a Remote player gets none.
        Assert.Equal(handlers == 1, info._initialized);
        Assert.Equal(handlers, ModeHandlers(player));
        PhotonNetwork.LocalPlayer.CustomProperties["CUSTOM_MUTATOR_KEY"] = 1;
        UnityEngine.Object.Destroy(info.gameObject);
        GameLoopStateMachine.ChangeState(new StateGameController());
        GameLoopStateMachine.ChangeState(null);
        // After the controller is destroyed and the state machine moves through
        // StateGameController and back to null, the mutator property must be gone and no handler
        // may remain.
        Assert.False(PhotonNetwork.LocalPlayer.CustomProperties.ContainsKey("CUSTOM_MUTATOR_KEY"));
        Assert.Equal(0, ModeHandlers(player));
    }

    /// <summary>
    /// Reads the private event's backing field through reflection; a null delegate means no handler
    /// and counts as 0.
    /// </summary>
    static int ModeHandlers(LocalPlayer player) =>
        ((Delegate)typeof(LocalPlayer).GetField("InteractionModeChanged", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(player))?.GetInvocationList().Length ?? 0;
}
