// Stand-in for Unity's Input System package (UnityEngine.InputSystem). Not Unity's code: devices
// and their controls, action assets with maps, actions and bindings, PlayerInput, and binding
// overrides read from JSON, written from the game's calls. The host adds devices and sets control
// values (raising onEvent with the device); an action reads the controls that its bindings'
// effective paths name, and a press or a release counts in the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine.InputSystem.LowLevel
{
    public struct InputEventPtr { }
}

namespace UnityEngine.InputSystem
{
    public class InputControl
    {
        internal object value;
        internal int pressedFrame = -1, releasedFrame = -1;

        public string name { get; internal set; }
        public InputDevice device { get; internal set; }
        public string path => "/" + device.name + "/" + name;
        public string displayName => name;
        public string shortDisplayName => name;
        internal bool isPressed => value is float f && f >= 0.5f;
    }

    public class InputDevice
    {
        public int deviceId { get; internal set; }
        public string name { get; internal set; }
        public IReadOnlyList<InputControl> allControls { get; internal set; }
    }

    public static class InputSystem
    {
        static readonly List<InputDevice> _devices = new List<InputDevice>();
        static int _lastDeviceId;

        public static IReadOnlyList<InputDevice> devices => _devices;

        public static event Action<LowLevel.InputEventPtr, InputDevice> onEvent;

        public static InputDevice GetDeviceById(int deviceId) => _devices.FirstOrDefault(d => d.deviceId == deviceId);

        // For the host: a device whose layout is its name, with one control per name.
        public static InputDevice AddDevice(string name, params string[] controls)
        {
            var device = new InputDevice { deviceId = ++_lastDeviceId, name = name };
            device.allControls = controls.Select(c => new InputControl { name = c, device = device }).ToList();
            _devices.Add(device);
            return device;
        }

        // For the host: sets a control ("/Keyboard/space") to a value: 1f pressed, 0f released, a Vector2.
        public static void Set(string controlPath, object value)
        {
            var control = _devices.SelectMany(d => d.allControls).First(c => c.path == controlPath);
            bool wasPressed = control.isPressed;
            control.value = value;
            if (control.isPressed != wasPressed)
            {
                if (wasPressed) control.releasedFrame = Time.frameCount + 1;
                else control.pressedFrame = Time.frameCount + 1;
            }
            onEvent?.Invoke(default, control.device);
        }
    }

    public struct InputBinding
    {
        public Guid id;
        public string path;
        public string overridePath;
        public bool isComposite;

        public string effectivePath => overridePath ?? path;
    }

    public class InputAction
    {
        internal readonly InputBinding[] _bindings;

        internal InputAction(string name, string binding)
        {
            this.name = name;
            _bindings = binding == null ? new InputBinding[0] : new[] { new InputBinding { id = Guid.NewGuid(), path = binding } };
        }

        public string name { get; }
        public IReadOnlyList<InputBinding> bindings => _bindings;

        // "<Keyboard>/space" names the control "/Keyboard/space".
        IEnumerable<InputControl> controls => InputSystem.devices.SelectMany(d => d.allControls)
            .Where(c => _bindings.Any(b => "/" + b.effectivePath.Replace("<", "").Replace(">", "") == c.path));

        public bool IsPressed() => controls.Any(c => c.isPressed);
        public bool WasPressedThisFrame() => controls.Any(c => c.pressedFrame == Time.frameCount);
        public bool WasReleasedThisFrame() => controls.Any(c => c.releasedFrame == Time.frameCount);
        public TValue ReadValue<TValue>() where TValue : struct => controls.Select(c => c.value).OfType<TValue>().FirstOrDefault();
    }

    public sealed class InputActionMap
    {
        readonly List<InputAction> _actions = new List<InputAction>();

        internal InputActionMap(string name) => this.name = name;

        public string name { get; }
        public Guid id { get; } = Guid.NewGuid();
        public IReadOnlyList<InputAction> actions => _actions;

        public InputAction AddAction(string name, string binding = null)
        {
            var action = new InputAction(name, binding);
            _actions.Add(action);
            return action;
        }
    }

    public class InputActionAsset : ScriptableObject
    {
        readonly List<InputActionMap> _actionMaps = new List<InputActionMap>();

        public IReadOnlyList<InputActionMap> actionMaps => _actionMaps;

        public InputActionMap AddActionMap(string name)
        {
            var map = new InputActionMap(name);
            _actionMaps.Add(map);
            return map;
        }

        // By name in any case, or by id.
        public InputActionMap FindActionMap(string nameOrId) =>
            _actionMaps.FirstOrDefault(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase) || Guid.TryParse(nameOrId, out var id) && id == m.id);
    }

    public class PlayerInput : MonoBehaviour
    {
        public InputActionAsset actions { get; set; }
    }

    public static class InputActionRebindingExtensions
    {
        // Reads overrides saved as {"bindings":[{"action":"Map/Action","id":"<binding id>","path":"<Keyboard>/k"}]}.
        public static void LoadBindingOverridesFromJson(this InputActionAsset actions, string json, bool removeExisting = true)
        {
            var entries = JObject.Parse(json)["bindings"].ToList();
            foreach (var action in actions.actionMaps.SelectMany(m => m.actions))
            {
                for (int i = 0; i < action._bindings.Length; i++)
                {
                    var entry = entries.FirstOrDefault(e => (Guid)e["id"] == action._bindings[i].id);
                    if (entry != null) action._bindings[i].overridePath = (string)entry["path"];
                    else if (removeExisting) action._bindings[i].overridePath = null;
                }
            }
        }
    }
}
