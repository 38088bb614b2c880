/*
 * Adapts Unity's Input System to the Opsive PlayerInput interface, so button and axis queries by
 * name are answered by input actions. Awake caches every action of the sibling PlayerInput
 * component by map and name. OnEnable waits until the profile, settings and match managers exist,
 * loads saved binding overrides, then takes the active action map ID from the local player's match
 * data. It also subscribes so later changes to that data switch the map and reload the overrides.
 * Each query resolves the active map first, then the action by name within it.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Opsive.Shared.Input;
using System.Collections.Generic;
using CG;
using CG.Network;
using Opsive.UltimateCharacterController.Networking.Objects;
using static UnityEngine.InputSystem.InputActionRebindingExtensions;
using System.Linq;

public class PlayerInputSystem : Opsive.Shared.Input.PlayerInput
{
    [Tooltip("Should the cursor be disabled?")]
    [SerializeField] public bool m_DisableCursor;
    [Tooltip("Should the cursor be enabled when the escape key is pressed?")]
    [SerializeField] public bool m_EnableCursorWithEscape;
    [Tooltip("If the cursor is enabled with escape should the look vector be prevented from updating?")]
    [SerializeField] public bool m_PreventLookVectorChanges;

    [SerializeField] InputActionAsset m_characterInput;


    public UnityEngine.InputSystem.PlayerInput m_PlayerInput;
    /// <summary>
    /// A two-level cache, from action map to action name to action. It is keyed by the map objects
    /// present when UpdateInputActions last ran.
    /// </summary>
    private Dictionary<InputActionMap, Dictionary<string, InputAction>> m_InputActionByName;
    /// <summary>
    /// Controller checks run only while this component is active and enabled, and the inherited
    /// flag allows them.
    /// </summary>
    public override bool CanCheckForController => isActiveAndEnabled && m_CheckForController;

    /// <summary>
    /// Prevent the cursor from being disabled with the disable cursor flag?
    /// </summary>
    public bool DisableCursor { get => m_DisableCursor; set => m_DisableCursor = value; }
    /// <summary>
    /// When the cursor is disabled can the user press escape to re-enable it?
    /// </summary>
    public bool EnableCursorWithEscape { get => m_EnableCursorWithEscape; set => m_EnableCursorWithEscape = value; }
    /// <summary>
    /// If the cursor is enabled with escape should the look vector be prevented from updating?
    /// </summary>
    public bool PreventLookMovementWithEscape { get => m_PreventLookVectorChanges; set => m_PreventLookVectorChanges = value; }


    /// <summary>
    /// Its string form is passed to FindActionMap to choose the map that GetActionByName reads
    /// from.
    /// </summary>
    public System.Guid _activeInputMapID;
    /// <summary>
    /// Owns the data-change subscription made in OnEnable; it is released in OnDestroy and
    /// OnDisable.
    /// </summary>
    public AutoUnsubscribeCollection _listeners;

    #region AUTO SUBSCRITBION SERVICE
    public override void Awake()
    {
        Debug.LogError($"[PlayerInput] Player {transform} changed isLocal {IsLocalObject()} and isOwner {IsOwner}");

        // If no Input System PlayerInput sits on the same GameObject, UpdateInputActions leaves
        // the cache unset and action lookups fail.
        m_PlayerInput = transform.GetComponent<UnityEngine.InputSystem.PlayerInput>();

        UpdateInputActions();
    }

    public void OnDestroy()
    { 
        // The null check and the reset below make a second call harmless: OnDisable calls this
        // method, and Unity may call it again on destruction.
        if(_listeners != null)
            _listeners.UnsubscribeAll();

        _listeners = null;
    }

    public void OnDisable()
    {
        // Coroutines are stopped before the listeners are released, then teardown goes through the
        // same path as destruction.
        StopAllCoroutines();
        OnDestroy();
    }

    public void UpdateInputActions()
    {
        if (m_PlayerInput)
        {
            // The cache is rebuilt from scratch on each call. Dictionary.Add throws if a map holds
            // two actions with the same name.
            m_InputActionByName = new();
            foreach (InputActionMap actionMap in m_PlayerInput.actions.actionMaps)
            {
                Dictionary<string, InputAction> actionByName = new();

                foreach (InputAction action in actionMap.actions)
                {
                    actionByName.Add(action.name, action);
                }

                m_InputActionByName.Add(actionMap, actionByName);
            }
        }
    }

    public override void OnRespawn() {}
    #endregion AUTO SUBSCRITBION SERVICE
    public void OnEnable()
    {
        // All three managers must exist before anything runs, since the callback reads the
        // profile-dependent keybind file and PlayerMatchData.Local.
        this.WaitWhile(() => ProfileInfoManager.m_CurrentProfile == null || GameSettingsManager.Instance == null || MatchServiceManager.Instance == null, delegate
        {
            // Overrides are loaded before the map ID is read, and the change handler below reloads
            // them again after each switch.
            LoadCustomKeybinds();
            _activeInputMapID = PlayerMatchData.Local._keybinds;
            _listeners = new AutoUnsubscribeCollection()
                .Add(new(new(delegate (PlayerMatchData respData)
                {
                    // Match data changes for non-local player objects are ignored, so only the
                    // local player's input reacts.
                    if (IsLocalObject() == false)
                        return;

                    // The map ID is updated before the overrides are reloaded, so queries that
                    // follow already use the new map.
                    _activeInputMapID = respData._keybinds;
                    LoadCustomKeybinds();
                }), PlayerMatchData.Local._OnDataChange));
        });
    }

    public void LoadCustomKeybinds()
    {
        string path = LocalSaveHelper.PATH + LocalSaveHelper.CUSTOM_KEYBINDS;
        // With no saved file, the asset keeps its default bindings. When the file exists, the
        // overrides in the JSON apply to the whole action asset, not only the active map.
        if (System.IO.File.Exists(path))
            m_PlayerInput.actions.LoadBindingOverridesFromJson(System.IO.File.ReadAllText(path));
    }

    public void LateUpdate()
    {
    }
    /// <summary>
    /// Every button and axis query goes through GetActionByName, so an unknown name or map throws
    /// instead of returning false or zero.
    /// </summary>
    public override bool GetButtonInternal(string name) => GetActionByName(name).IsPressed();
    public override bool GetButtonDownInternal(string name) => GetActionByName(name).WasPressedThisFrame();
    public override bool GetButtonUpInternal(string name) => GetActionByName(name).WasReleasedThisFrame();

    public override float GetAxisInternal(string name) => GetActionByName(name).ReadValue<float>();
    /// <summary>
    /// Raw and smoothed axis reads are identical here: both return the action's current float
    /// value.
    /// </summary>
    public override float GetAxisRawInternal(string name) => GetActionByName(name).ReadValue<float>();

    /// <summary>
    /// Requires an action named "MousePosition" in whichever map is active.
    /// </summary>
    public override Vector2 GetMousePosition() => GetActionByName("MousePosition").ReadValue<Vector2>();

    public override void EnableGameplayInput(bool enable) { }
    public override void OnApplicationFocus(bool hasFocus) { }

    /// <summary>
    /// Uses the map found from this object's _activeInputMapID. Throws when that map or the
    /// action name is not found.
    /// </summary>
    public InputAction GetActionByName(string name) => m_InputActionByName[m_PlayerInput.actions.FindActionMap(_activeInputMapID.ToString())][name];

    // Reset to default values.
    public void Reset()
    {
        // Unity's editor calls Reset when the component is added or reset, and it sets all four
        // flags to true.
        m_DisableCursor = true;
        m_EnableCursorWithEscape = true;
        m_PreventLookVectorChanges = true;
        m_CheckForController = true;
    }
}
