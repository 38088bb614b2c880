public enum InputDeviceSource { Keyboard, Mouse, Gamepad }

/// <summary>
/// The input device the player used last: its id (such as "SteamOS") and its kind.
/// </summary>
public static class InputDeviceObserver
{
    public static string m_CurrentDeviceID;
    public static InputDeviceSource currentInputDeviceSource;
}
