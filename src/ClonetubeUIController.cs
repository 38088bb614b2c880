/*
 * Drives the clonetube panel of the player UI: it shows efficiency, biomass, the health meter, the
 * unlock marker and stat labels for the local player's clonetube, and runs the ring, heartbeat and
 * histogram animations while the player is inside. Awake runs Setup, which queries the elements,
 * builds the two sprite animations and binds the efficiency and biomass labels to event variables.
 * Start registers handlers on the shared ClonetubeUIEvents channels once the local player has
 * loaded, then seeds every value from the active clonetube. Occupancy changes flip one animation
 * flag, and that flag both starts or stops all animations and switches the bound labels between
 * real values and zeros. OnDestroy removes the same handlers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CG;
using CG.Client;
using SYSALIN.Cloud;
using CG.DataTable;
using CG.GameLoopStateMachine;
using CG.Menu;
using CG.Network;
using CG.Network.Photon;
using CG.Player.Device;
using CG.Player.Settings;
using CG.UIStates;
using Cinemachine;
using DG.Tweening;
using FMODUnity;
using Gameplay.Combat.Interactions;
using Gameplay.Inventory;
using Gameplay.Utilities;
using JetBrains.Annotations;
using Network.StateMonitor;
using Opsive.UltimateCharacterController.Inventory;
using UI;
using UI.Common;
using UI.Core;
using UI.Debug;
using UI.HelpText;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;
using Action = System.Action;

public class ClonetubeUIController : MonoBehaviour
{
    /// <summary>
    /// Set by OnEnable and cleared by OnDisable only while it still points at this instance, so
    /// with several controllers the most recently enabled one stays registered.
    /// </summary>
    public static ClonetubeUIController _activeController;
    
    /// <summary>
    /// Element names looked up in Setup, plus USS class names for stat labels and for the ring
    /// toggle that drives its animation.
    /// </summary>
    public const string CLONETUBE = "clonetube";
    public const string DOOR_STATE = "door-state";
    public const string EFFICIENCY = "clonetube-efficiency";
    public const string BIOMASS = "clonetube-biomass";
    public const string CLONETUBE_STAT = "clonetube-stat";
    public const string POSITIVE = "clonetube-stat-positive";
    public const string NEGATIVE = "clonetube-stat-negative";
    public const string TRANSITION = "clonetube-transition";
    
    //MAIN OPEN
    public StateVE _mainState;
    
    //DOOR OVERLAY
    public StateVE _doorState;
    public Label _efficiency;
    public Label _biomass;
    //CENTER STAGE
    public Label _enhancement;
    public Label _defects;
    public VisualElement _ring;
    public VisualElement _heartBeatAnchor;
    public VisualElement _histogramAnchor;
    public VisualElement _meterMask;
    public VisualElement _meterFill;
    public VisualElement _unlockAnchor;
    public VisualElement _stats;
    /// <summary>
    /// Sources for the label bindings built in Setup; Update pushes both values to their observers
    /// every frame.
    /// </summary>
    public EventVariable<int> _biomassAmount;
    public EventVariable<float> _efficiencyAmount;
    /// <summary>
    /// Set through SetAnimationState: each change raises OnAnimationActiveChanged, and the bindings
    /// show zeros while it is false.
    /// </summary>
    public EventVariable<bool> _animationsActive;
    public List<Label> _statLabels = new();
    
    //CALCULATION VALUES CACHE
    public int _unlockPercent;
    
    /// <summary>
    /// _hasLeftOnce is only ever set to true, on entry, and gates the reset-to-zero branch of
    /// OnOccupantChanged.
    /// </summary>
    public bool _hasLeftOnce;
    public bool _localPlayerInClonetube;
    
    /// <summary>
    /// Handle of the pending one-shot ring toggle, kept so AnimateRing and OnAnimationActiveChanged
    /// can pause it.
    /// </summary>
    public IVisualElementScheduledItem _ringAnimation;
    
    public RepeatedScheduledAnimation _heartbeatAnimation;
    public RepeatedScheduledAnimation _histogramAnimation;

    /// <summary>
    /// Steps a sprite strip through frames on the target element's scheduler, passing each step
    /// index to StepAction, which does the drawing.
    /// </summary>
    public class RepeatedScheduledAnimation
    {
        public readonly IVisualElementScheduledItem _scheduledItem;

        public VisualElement Target;
        public System.Action<int> StepAction;
        
        public int _currentStep;
        public int MaxSteps;

        public int StepSize;
        public RepeatedScheduledAnimation(VisualElement target, System.Action<int> stepAction, int maxSteps, int stepInterval, int stepSize)
        {
            Target = target;
            StepAction = stepAction;
            MaxSteps = maxSteps;
            StepSize = stepSize;
            
            // The item repeats every stepInterval ms after an equal first delay and is paused at
            // once, so nothing runs until Resume is called.
            _scheduledItem = Target.schedule.Execute(DoStep).Every(stepInterval).StartingIn(stepInterval);
            _scheduledItem.Pause();
        }

        public void Resume()
        {
            _scheduledItem.Resume();
        }

        public void Pause()
        {
            _scheduledItem.Pause();
        }

        public void Reset()
        {
            // Returns to frame 0 and draws it at once, leaving the item paused.
            _scheduledItem.Pause();
            _currentStep = 0;
            StepAction(_currentStep);
        }

        public void DoStep()
        {
            // Advances only while the item is active and wraps with the modulo: with MaxSteps 8
            // the index runs 0 to 7 and 7 goes back to 0. The current frame is drawn either way.
            if (_scheduledItem.isActive)
            {
                _currentStep = (_currentStep + 1) % MaxSteps;
            }

            StepAction(_currentStep);
        }
    }
    
    
    public bool _initialized;
    public Action _onInitialized;
    
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake()
    {
        // Element lookup, animations and bindings are all set up in Awake, before Start or any
        // event handler reads those fields.
        Setup();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public IEnumerator Start()
    {
        LocalPlayer localPlayer = LocalPlayer.Instance;
        //LocalPlayer isn't initialized on Awake so we have to wait until OnLoaded to register events
        localPlayer.OnLoaded((() =>
        {
            if (ClonetubeUIEvents.Instance != null)
            {
                ClonetubeUIEvents.Instance.OnLocalOccupantChanged.Register(OnOccupantChanged);
                ClonetubeUIEvents.Instance.OnLocalPlayerHealthMeterUpdated.Register(OnHealthMeterUpdated);
                ClonetubeUIEvents.Instance.OnEfficiencyUpdated.Register(OnEfficiencyUpdated);
                ClonetubeUIEvents.Instance.OnModifiersUpdated.Register(OnModifiersUpdated);
            }
        }));

        // Once the player has loaded, current values are pulled from the active clonetube, if
        // there is one, so the panel is right without waiting for the next event.
        yield return new WaitUntil(() => localPlayer.OnLoadedChecked);
        if (localPlayer.ActiveClonetube)
        {
            OnHealthMeterUpdated(localPlayer.ActiveClonetube.ModifiableHealthMeter.ValueNormalized);
            OnEfficiencyUpdated(localPlayer.ActiveClonetube.GetEfficiencyPercent());
            OnBiomassValueUpdated(localPlayer.ActiveClonetube.GetBiomassValue());
            OnModifiersUpdated(localPlayer.ActiveClonetube.ModifiableHealthMeter.OrderedModifiers);
        }
        // Pushes the biomass value out now instead of waiting for the next Update.
        _biomassAmount.NotifyVisualElementObservers();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update()
    {
        // Both values go to their observers every frame, changed or not.
        _biomassAmount.NotifyVisualElementObservers();
        _efficiencyAmount.NotifyVisualElementObservers();
    }

    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Setup()
    {
        
        // Each query result is kept in a field that the handlers use without null checks, so every
        // named element has to exist in the document.
        var root = GetComponent<UIDocument>().rootVisualElement;
        _mainState = root.Q<StateVE>(CLONETUBE);
        _doorState = root.Q<StateVE>(DOOR_STATE);
        _efficiency = root.Q<Label>(EFFICIENCY);
        _biomass = root.Q<Label>(BIOMASS);
        _enhancement = root.Q<Label>("clonetube-enhancement");
        _defects = root.Q<Label>("clonetube-defects");
        _ring = root.Q("clonetube-ring");
        _heartBeatAnchor = root.Q("clonetube-heartbeat");
        _histogramAnchor = root.Q("clonetube-histogram");
        _meterMask = root.Q("clonetube-meter-mask");
        _meterFill = root.Q("clonetube-meter-fill");
        _unlockAnchor = root.Q("clonetube-unlock");
        _stats = root.Q("clonetube-stats");
        // Sprite strips of 8 frames, 64 px apart, stepped every 100 ms.
        _heartbeatAnimation = new RepeatedScheduledAnimation(_heartBeatAnchor, i => _heartBeatAnchor.style.left = -i * _heartbeatAnimation.StepSize, 8, 100, 64);
        _histogramAnimation = new RepeatedScheduledAnimation(_histogramAnchor, i => _histogramAnchor.style.left = -i * _histogramAnimation.StepSize, 8, 100, 64);
        
        _initialized = true;
        // The event variables have to exist before the bindings below capture them.
        _biomassAmount = new EventVariable<int>();
        _efficiencyAmount = new EventVariable<float>();
        _animationsActive = new EventVariable<bool>(false);
        // Subscribed before any value is set, so the first SetAnimationState call drives the state
        // elements and animations.
        _animationsActive.OnValueChanged += OnAnimationActiveChanged;
        
        // The efficiency label reads the efficiency as a fraction. It shows 0.0% while animations
        // are off, and negative values are clamped to zero. Example: 0.425 gives "42.5%".
        _efficiency.SetFormattedBinding(x => x
            .From(_efficiencyAmount, (y) => y)
            .WithPair(x => x.From(_animationsActive, y => y))
            .Format((eff, active) =>
            {
                if (!active)
                {
                    return $"{0:0.0}%";    
                }
                return $"{Mathf.Max(0f, eff) * 100f:0.0}%";
            }));

        // The biomass label shows the raw amount while animations are active and "0" otherwise.
        _biomass.SetFormattedBinding(x => x
            .From(_biomassAmount, (y) => y)
            .WithPair(x => x.From(_animationsActive, y => y))
            .Format((x, active) =>
            {
                if (!active)
                {
                    return $"0";    
                }
                return $"{x}";
            }));
        
        // When the ring's transition ends, AnimateRing toggles the class again, so the ring keeps
        // going back and forth while the shared context info tooltip is visible; once it is
        // hidden, the loop stops at the next end.
        _ring.RegisterCallback<TransitionEndEvent>((_) =>
        {
            //Stop this from getting messed up if hide the UI
            if (ContextInfoController.SharedContextInfoVe.Visible)
            {
                AnimateRing();
            }
        }, TrickleDown.TrickleDown);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnEnable()
    {
        // If the main state is already open when enabled, the door overlay is closed.
        if (_mainState.State == ControlState.Open)
        {
            _doorState.SetState(false);
        }
        
        _activeController = this;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnDisable()
    {
        if (_activeController == this)
        {
            _activeController = null;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnOccupantChanged(bool active)
    {
        this.RunOnceVEAttached(() =>
        {
            // Leaving clears the stat labels and stops the animations; the third block then also
            // runs, because the flag is now false and _hasLeftOnce is set, so biomass is zeroed,
            // the meter hidden and efficiency set to 0.
            if (!active && _localPlayerInClonetube)
            {
                _localPlayerInClonetube = false;
                ClearStatLabels();
                SetAnimationState(false);
            }
            
            // Entering sets both flags and starts the animations.
            if (active)
            {
                _hasLeftOnce = true;
                _localPlayerInClonetube = true;
                SetAnimationState(true);
            }
            
            // Also taken on a false notification when the player was not inside, but only after a
            // first entry; before any entry a false changes nothing.
            if (!active && _localPlayerInClonetube == false && _hasLeftOnce)
            {
                _biomassAmount.Value = 0;
                SetAnimationState(false);
                OnHealthMeterUpdated(0.0f);
                OnEfficiencyUpdated(0);
            }
        });

    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnHealthMeterUpdated(float normalizedValue)
    {
        this.RunOnceVEAttached(() =>
        {
            // Only a value in (0, 1] is drawn: 0.25 gives a mask 25% wide, while 0, negative
            // values and values above 1 hide the mask.
            if (normalizedValue > 0 && normalizedValue <= 1)
            {
                _meterMask.style.width = new StyleLength(new Length(normalizedValue * 100.0f, LengthUnit.Percent));
                _meterMask.style.visibility = Visibility.Visible;
            }
            else
            {
                _meterMask.style.visibility = Visibility.Hidden;
            }
        });

    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnEfficiencyUpdated(int percent)
    {
        // Stored as a fraction for the binding: 42 becomes 0.42 and is shown as 42.0%.
        _efficiencyAmount.Value = percent / 100f;
        this.RunOnceVEAttached(() =>
        {
            // The unlock marker shows while efficiency is below the unlock cost and never when the
            // cost is -1: with cost 60, 45 shows it and 60 hides it.
            if (percent < _unlockPercent && _unlockPercent >= 0)
            {
                _unlockAnchor.visible = true;
            }
            else
            {
                _unlockAnchor.visible = false;
            }
        });

        
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnBiomassUpdated(int amount)
    {
        // Only sets the bound value; unlike OnBiomassValueUpdated it leaves the unlock marker
        // alone.
        _biomassAmount.Value = amount;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnBiomassValueUpdated(int amount)
    {
        this.RunOnceVEAttached(() =>
        {
            // An amount of 0 or less means there is nothing to unlock (-1); otherwise the amount
            // is looked up as a rigid item and the cost for that item's tier becomes the
            // threshold.
            _unlockPercent = amount > 0 ? 1 : -1;
            if (_unlockPercent > -1)
            {
                var itemData = DataTableManager.GetRigidItem(amount);
                (int unlockId, int cost) = ItemPurchaseData.UnlockCosts[itemData.Tier];
                _unlockPercent = cost;
            }
            // The marker shows only when there is a cost and the local player is in the clonetube.
            if (_unlockPercent < 0 || _localPlayerInClonetube == false)
            {
                _unlockAnchor.visible = false;
            }
            else
            {
                _unlockAnchor.visible = true;
            }
        });
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnModifiersUpdated(List<FloatModifier> modifiers)
    {
        this.RunOnceVEAttached(() =>
        {
            // The labels are rebuilt from scratch on each update, so old ones do not pile up.
            ClearStatLabels();
        
            modifiers.ForEach((modifier) =>
            {
                // Shown as "Source  12.5%"; a value of exactly 0 gets the negative style.
                AddStatLabel(modifier.Source, $"{modifier.Value:0.0}%", modifier.Value > 0f);
            });
        });

    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ClearStatLabels()
    {
        // Removes each tracked label from the stats container, then forgets them all; children
        // added to that container by any other route stay.
        _statLabels.ForEach((x) =>
        {
            _stats.Remove(x);
        });
        _statLabels.Clear();
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddStatLabel([NotNull]string source, [NotNull]string value, bool isPositive)
    {
        var label = new Label($"{source}  {value}");
        if (isPositive)
        {
            label.AddToClassList(CLONETUBE_STAT);
            label.AddToClassList(POSITIVE);
        }
        else
        {
            label.AddToClassList(CLONETUBE_STAT);
            label.AddToClassList(NEGATIVE);
        }
        // Tracked in _statLabels so that ClearStatLabels can remove it later.
        _statLabels.Add(label);
        _stats.Add(label);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetAnimationState(bool active)
    {
        // Goes through the event variable, which raises OnAnimationActiveChanged and switches the
        // bound labels between real values and zeros.
        _animationsActive.Value = active;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnAnimationActiveChanged(bool active)
    {
        this.RunOnceVEAttached(() =>
        {
            // Opening sets both state elements and resumes all three animations; closing undoes
            // each step and pauses the pending ring toggle if there is one.
            if (active)
            {
                
                _mainState.SetState(true);
                _doorState.SetState(true);

                AnimateRing();
                _heartbeatAnimation.Resume();
                _histogramAnimation.Resume();
            }
            else
            {
                _mainState.SetState(false);
                _doorState.SetState(false);

                _ringAnimation?.Pause();
                _heartbeatAnimation.Pause();
                _histogramAnimation.Pause();
            }
        });

    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AnimateRing()
    {
        // The previous pending toggle is paused first, so only one is queued at a time.
        _ringAnimation?.Pause();
        
        // Runs once on the ring's scheduler; when the class change runs a USS transition, its end
        // calls AnimateRing again through the callback added in Setup.
        _ringAnimation = _ring.schedule.Execute(() =>
        {
            _ring.ToggleInClassList(TRANSITION);
        });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnDestroy()
    {
        // Removes the four handlers added in Start, so the shared channels stop calling into a
        // destroyed controller.
        ClonetubeUIEvents.Instance?.OnLocalOccupantChanged?.Unregister(OnOccupantChanged);
        ClonetubeUIEvents.Instance?.OnLocalPlayerHealthMeterUpdated?.Unregister(OnHealthMeterUpdated);
        ClonetubeUIEvents.Instance?.OnEfficiencyUpdated?.Unregister(OnEfficiencyUpdated);
        ClonetubeUIEvents.Instance?.OnModifiersUpdated?.Unregister(OnModifiersUpdated);
    }
}
