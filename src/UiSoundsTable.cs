/*
 * Data table asset holding FMOD event references for interface and gameplay sounds, each picked in
 * the inspector through the EventRef field picker. Static read-only properties expose the fields
 * through the shared Data instance of the table, so sound calls can name an event without holding
 * a table reference. Each property reads its field afresh on every access, so a value changed on
 * that instance is seen at once.
 */
using System.Runtime.CompilerServices;
using FMODUnity;
using UnityEngine;

[CreateAssetMenu(fileName = "UiSoundsTable", menuName = "CG/Data Tables/UI Sounds Table")] public class UiSoundsTable : DataTable<UiSoundsTable>
{
    /// <summary>
    /// Serialized strings keep their values by field name, so renaming any field here drops the
    /// event assigned in existing assets unless the old name is mapped.
    /// </summary>
    [SerializeField] [EventRef] public string click;
    [SerializeField] [EventRef] public string enter;
    /// <summary>
    /// The events in this table are optional data: the class itself never checks whether a field is
    /// assigned.
    /// </summary>
    [SerializeField] [EventRef] public string inputField;
    [SerializeField] [EventRef] public string negative;
    [SerializeField] [EventRef] public string insideTerminalLoop;
    [SerializeField] [EventRef] public string terminalEnter;
    [SerializeField] [EventRef] public string terminalLeave;

    [SerializeField] [EventRef] public string tacticalTerminalCombatMenuPress;
    [SerializeField] [EventRef] public string tacticalTerminalScanMenuPress;
    [SerializeField] [EventRef] public string tacticalTerminalScanStart;
    [SerializeField] [EventRef] public string tacticalTerminalScanStop;
    [SerializeField] [EventRef] public string tacticalTerminalTargetLocked;

    /// <summary>
    /// Inspector rows follow declaration order, so moving a field regroups it in the editor without
    /// changing any stored value.
    /// </summary>
    [SerializeField] [EventRef] public string powerTerminalModuleOn;
    [SerializeField] [EventRef] public string powerTerminalModuleOff;
    [SerializeField] [EventRef] public string powerTerminalAbilityOn;
    [SerializeField] [EventRef] public string powerTerminalAbilityOff;
    [SerializeField] [EventRef] public string powerTerminalAddPower;
    [SerializeField] [EventRef] public string powerTerminalRemovePower;

    /// <summary>
    /// The six defense terminal entries are read independently; leaving one unassigned does not
    /// affect the others.
    /// </summary>
    [SerializeField] [EventRef] public string defenseTerminalShieldRotate;
    [SerializeField] [EventRef] public string defenseTerminalShieldChargeLoop;
    [SerializeField] [EventRef] public string defenseTerminalShieldChargeFull;
    [SerializeField] [EventRef] public string defenseTerminalShieldCollapse;
    [SerializeField] [EventRef] public string defenseTerminalAbilityOn;
    [SerializeField] [EventRef] public string defenseTerminalAbilityOff;

    /// <summary>
    /// These galaxy map entries are grouped by a blank line only; without a Header attribute no
    /// heading appears for them in the inspector.
    /// </summary>
    [SerializeField][EventRef] public string galaxyMapZoomIn;
    [SerializeField][EventRef] public string galaxyMapZoomOut;
    [SerializeField][EventRef] public string galaxyMapTargetOrbitChanged;
    [SerializeField][EventRef] public string galaxyMapVoidJumpTargetLocked;

    /// <summary>
    /// Alarm events are plain event strings like the rest; whether they repeat depends on how the
    /// referenced FMOD event is authored.
    /// </summary>
    [SerializeField][EventRef] public string oxygenAlarm;
    [SerializeField][EventRef] public string tooFarFromShipAlarm;

    /// <summary>
    /// Activation and deactivation are separate events rather than one toggled event.
    /// </summary>
    [SerializeField][EventRef] public string activateJetpack;
    [SerializeField][EventRef] public string deactivateJetpack;

    [SerializeField][EventRef] public string repairProgressionLoop;

    [SerializeField][EventRef] public string helmGizmoActivation;
    [SerializeField][EventRef] public string helmWarning;

    /// <summary>
    /// The objectiveMarker and missionWaitDurationCountdown entries share this mission block in the
    /// inspector.
    /// </summary>
    [SerializeField][EventRef] public string missionAccepted;
    [SerializeField][EventRef] public string missionStepCompleted;
    [SerializeField][EventRef] public string missionCompleted;
    [SerializeField][EventRef] public string missionFailed;
    [SerializeField][EventRef] public string objectiveMarker;
    [SerializeField][EventRef] public string missionWaitDurationCountdown;

    [SerializeField][EventRef] public string turretPowerTurnedOn;
    [SerializeField][EventRef] public string turretPowerTurnedOff;

    /// <summary>
    /// A Header attribute draws its heading above only the field it decorates, and this one opens
    /// the bullet group that runs down to reloadCompleted.
    /// </summary>
    [Header("Bullet based weapon")]
    [SerializeField][EventRef] public string outOfAmmo;
    [SerializeField][EventRef] public string dryFire;
    [SerializeField][EventRef] public string lowAmmoWarning;
    [SerializeField][EventRef] public string transferToReservoirLoop;

    [SerializeField][EventRef] public string bulletAmmoInserted;
    [SerializeField][EventRef] public string bulletAmmoRemoved;

    /// <summary>
    /// Reload events come in start and loop pairs for the normal, success and fail cases, plus one
    /// reloadCompleted entry.
    /// </summary>
    [SerializeField][EventRef] public string reloadNormalStart;
    [SerializeField][EventRef] public string reloadNormalLoop;

    [SerializeField][EventRef] public string reloadSuccessStart;
    [SerializeField][EventRef] public string reloadSuccessLoop;

    [SerializeField][EventRef] public string reloadFailStart;
    [SerializeField][EventRef] public string reloadFailLoop;

    [SerializeField][EventRef] public string reloadCompleted;

    /// <summary>
    /// This heading starts the battery group, which holds three events.
    /// </summary>
    [Header("Battery based weapon")]
    [SerializeField][EventRef] public string batteryAmmoInserted;
    [SerializeField][EventRef] public string batteryAmmoRemoved;
    [SerializeField][EventRef] public string batteryChargedShot;

    /// <summary>
    /// Under this heading sit defectCorrectInput and firstWaveStarted. The second appears here in
    /// the inspector although its accessor sits with the mission group.
    /// </summary>
    [Header("Defects")]
    [SerializeField][EventRef] public string defectCorrectInput;
    [SerializeField][EventRef] public string firstWaveStarted;
    
    /// <summary>
    /// Each accessor dereferences Data when called, so it can only be used once that shared
    /// instance is available.
    /// </summary>
    public static string HelmGizmoActivation => Data.helmGizmoActivation;
    public static string HelmWarning => Data.helmWarning;

    /// <summary>
    /// Property names are the field names with a leading capital; a new field needs its own
    /// matching line here to be reachable statically.
    /// </summary>
    public static string Click => Data.click;
    public static string Enter => Data.enter;
    public static string InputField=> Data.inputField;
    public static string Negative => Data.negative;

    public static string InsideTerminalLoop => Data.insideTerminalLoop;
    public static string TerminalEnter => Data.terminalEnter;
    public static string TerminalLeave => Data.terminalLeave;

    public static string PowerTerminalModuleOn => Data.powerTerminalModuleOn;
    public static string PowerTerminalModuleOff => Data.powerTerminalModuleOff;
    public static string PowerTerminalAbilityOn => Data.powerTerminalAbilityOn;
    public static string PowerTerminalAbilityOff => Data.powerTerminalAbilityOff;
    public static string PowerTerminalAddPower => Data.powerTerminalAddPower;
    public static string PowerTerminalRemovePower => Data.powerTerminalRemovePower;

    public static string DefenseTerminalShieldRotate => Data.defenseTerminalShieldRotate;
    public static string DefenseTerminalShieldChargeLoop => Data.defenseTerminalShieldChargeLoop;
    public static string DefenseTerminalShieldChargeFull => Data.defenseTerminalShieldChargeFull;
    public static string DefenseTerminalShieldCollapse => Data.defenseTerminalShieldCollapse;
    public static string DefenseTerminalAbilityOn => Data.defenseTerminalAbilityOn;
    public static string DefenseTerminalAbilityOff => Data.defenseTerminalAbilityOff;

    public static string GalaxyMapZoomIn => Data.galaxyMapZoomIn;
    public static string GalaxyMapZoomOut => Data.galaxyMapZoomOut;
    public static string GalaxyMapTargetOrbitChanged => Data.galaxyMapTargetOrbitChanged;
    public static string GalaxyMapVoidJumpTargetLocked => Data.galaxyMapVoidJumpTargetLocked;


    /// <summary>
    /// The tactical terminal accessors come after the galaxy map ones here even though their fields
    /// come first; order among properties has no effect.
    /// </summary>
    public static string TacticalTerminalCombatMenuPress => Data.tacticalTerminalCombatMenuPress;
    public static string TacticalTerminalScanMenuPress => Data.tacticalTerminalScanMenuPress;
    public static string TacticalTerminalScanStart => Data.tacticalTerminalScanStart;
    public static string TacticalTerminalScanStop => Data.tacticalTerminalScanStop;
    public static string TacticalTerminalTargetLocked => Data.tacticalTerminalTargetLocked;

    public static string OxygenAlarm => Data.oxygenAlarm;
    public static string TooFarFromShipAlarm => Data.tooFarFromShipAlarm;

    public static string ActivateJetpack => Data.activateJetpack;
    public static string DeactivateJetpack => Data.deactivateJetpack;

    /// <summary>
    /// DefectCorrectInput reads the field under the Defects heading although it is listed beside
    /// the repair accessor.
    /// </summary>
    public static string RepairProgressionLoop => Data.repairProgressionLoop;
    public static string DefectCorrectInput => Data.defectCorrectInput;

    public static string MissionAccepted => Data.missionAccepted;
    public static string MissionStepCompleted => Data.missionStepCompleted;
    public static string MissionCompleted => Data.missionCompleted;
    public static string MissionFailed => Data.missionFailed;
    public static string ObjectiveMarker => Data.objectiveMarker;
    public static string MissionWaitDurationCountdown => Data.missionWaitDurationCountdown;
    /// <summary>
    /// FirstWaveStarted likewise reads a field declared under the Defects heading.
    /// </summary>
    public static string FirstWaveStarted => Data.firstWaveStarted;

    public static string TurretPowerTurnedOn => Data.turretPowerTurnedOn;
    public static string TurretPowerTurnedOff => Data.turretPowerTurnedOff;

    /// <summary>
    /// These accessors are read-only, so assigning a different event means editing the asset, not
    /// code.
    /// </summary>
    public static string OutOfAmmo => Data.outOfAmmo;
    public static string LowAmmoWarning => Data.lowAmmoWarning;

    public static string DryFire => Data.dryFire;
    public static string TransferToReservoirLoop => Data.transferToReservoirLoop;

    public static string BulletAmmoInserted => Data.bulletAmmoInserted;
    public static string BulletAmmoRemoved => Data.bulletAmmoRemoved;

    public static string ReloadNormalStart => Data.reloadNormalStart;
    public static string ReloadNormalLoop => Data.reloadNormalLoop;

    public static string ReloadSuccessStart => Data.reloadSuccessStart;
    public static string ReloadSuccessLoop => Data.reloadSuccessLoop;

    public static string ReloadFailStart => Data.reloadFailStart;
    public static string ReloadFailLoop => Data.reloadFailLoop;

    public static string ReloadCompleted => Data.reloadCompleted;

    /// <summary>
    /// The battery accessors list the charged shot first, while in the asset the field order is
    /// inserted, removed, charged shot.
    /// </summary>
    public static string BatteryChargedShot => Data.batteryChargedShot;
    public static string BatteryAmmoInserted => Data.batteryAmmoInserted;
    public static string BatteryAmmoRemoved => Data.batteryAmmoRemoved;
    
}
