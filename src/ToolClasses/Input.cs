/*
 * Answers menu input queries from one lazily built Input System action map, reading one action
 * afresh on each query. Action builds the map on its first call and looks actions up by name.
 * ActiveControllerCategory derives the device kind from two of the key reads.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

namespace ToolClasses
{
    /// <summary>
    /// The menus' reading of the devices: mouse scrolling, keyboard navigation and scrolling, shift,
    /// and which kind of device is in use.
    /// </summary>
    public static class Input
    {
        public enum ActiveInputController { Mouse, Keyboard }

        static InputActionMap _actions;

        /// <summary>
        /// An unknown name makes First throw InvalidOperationException; only Scroll, Navigate,
        /// KeyboardScroll and Shift exist, each with a single binding.
        /// </summary>
        static InputAction Action(string name)
        {
            if (_actions == null)
            {
                _actions = ScriptableObject.CreateInstance<InputActionAsset>().AddActionMap("Menus");
                _actions.AddAction("Scroll", "<Mouse>/scroll");
                _actions.AddAction("Navigate", "<Keyboard>/tab");
                _actions.AddAction("KeyboardScroll", "<Keyboard>/pageDown");
                _actions.AddAction("Shift", "<Keyboard>/shift");
            }
            return _actions.actions.First(a => a.name == name);
        }

        public static bool IsMouseScrolling => Action("Scroll").ReadValue<Vector2>().y != 0;
        public static bool IsKeyboardNavigating => Action("Navigate").IsPressed();
        public static bool IsKeyboardScrolling => Action("KeyboardScroll").IsPressed();
        public static bool IsShiftHeld => Action("Shift").IsPressed();

        /// <summary>
        /// Not remembered between reads: it is Keyboard only while Tab or Page Down is held and
        /// Mouse at any other moment. Shift never counts.
        /// </summary>
        public static ActiveInputController ActiveControllerCategory =>
            IsKeyboardNavigating || IsKeyboardScrolling ? ActiveInputController.Keyboard : ActiveInputController.Mouse;
    }
}
