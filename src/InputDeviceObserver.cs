using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;

public enum InputDeviceSource { Keyboard, Mouse, Gamepad }

/// <summary>
/// The input device the player used last: its id (such as "SteamOS") and its kind, followed while
/// the observer is in the scene.
/// </summary>
public class InputDeviceObserver : MonoBehaviour
{
    public static string m_CurrentDeviceID;
    public static InputDeviceSource currentInputDeviceSource;

    void OnEnable() => InputSystem.onEvent += OnEvent;
    void OnDisable() => InputSystem.onEvent -= OnEvent;

    void OnEvent(InputEventPtr eventPtr, InputDevice device)
    {
        m_CurrentDeviceID = device.name;
        currentInputDeviceSource = device.name == "Keyboard" ? InputDeviceSource.Keyboard : device.name == "Mouse" ? InputDeviceSource.Mouse : InputDeviceSource.Gamepad;
    }
}
