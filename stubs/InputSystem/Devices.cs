// Stand-in for the Input System's devices (the package is not available here): a keyboard and a mouse are
// present from the start, as on a desktop; a gamepad only once code adds one (InputSystem.AddDevice).
// Controls are named and pathed as in the package ("/Keyboard/enter", "/Gamepad/buttonSouth").
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public abstract class InputDevice
    {
        internal readonly List<InputControl> controls = new List<InputControl>();
        internal int updatedInFrame = -1;

        /// <summary>
        /// Every device of one type gets the same name here unless AddDevice is given one, so two
        /// added gamepads are both "Gamepad" and share control paths, whereas the package makes
        /// each added device's name unique by appending a number.
        /// </summary>
        protected InputDevice() => name = GetType().Name;
        public string name { get; internal set; }
        public bool wasUpdatedThisFrame => updatedInFrame == Time.frameCount && updatedInFrame >= 0;
        public ReadOnlyArray<InputControl> allControls => controls.ToArray();
        public override string ToString() => $"{GetType().Name}:/{name}";

        public virtual void MakeCurrent() { }
        internal virtual void OnRemoved() { }
        internal virtual void AfterStateApplied() { }
        internal TControl Add<TControl>(TControl control) where TControl : InputControl { controls.Add(control); return control; }
        internal InputControl FindControl(string controlName) => controls.FirstOrDefault(c => string.Equals(c.name, controlName, StringComparison.OrdinalIgnoreCase));
    }

    public enum Key
    {
        None, Space, Enter, Tab, Backquote, Quote, Semicolon, Comma, Period, Slash, Backslash, LeftBracket, RightBracket, Minus, Equals,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        LeftShift, RightShift, LeftAlt, RightAlt, LeftCtrl, RightCtrl, LeftMeta, RightMeta, ContextMenu, Escape,
        LeftArrow, RightArrow, UpArrow, DownArrow, Backspace, PageDown, PageUp, Home, End, Insert, Delete,
        CapsLock, NumLock, PrintScreen, ScrollLock, Pause,
        NumpadEnter, NumpadDivide, NumpadMultiply, NumpadPlus, NumpadMinus, NumpadPeriod, NumpadEquals,
        Numpad0, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
    }

    public class Keyboard : InputDevice
    {
        readonly Dictionary<Key, KeyControl> keys = new Dictionary<Key, KeyControl>();
        static Keyboard currentValue;
        public static Keyboard current { get { InputSystem.EnsureStarted(); return currentValue; } }
        /// <summary>Characters typed on this keyboard (InputSystem.QueueTextEvent).</summary>
        public event Action<char> onTextInput;

        public Keyboard()
        {
            anyKey = Add(new ButtonControl(this, "anyKey"));
            foreach (Key k in Enum.GetValues(typeof(Key))) if (k != Key.None) keys[k] = Add(new KeyControl(this, k));
            shiftKey = Add(new ButtonControl(this, "shift"));
            ctrlKey = Add(new ButtonControl(this, "ctrl"));
        }

        public KeyControl this[Key key] => keys[key];
        public ButtonControl anyKey { get; }
        public ButtonControl shiftKey { get; }
        public ButtonControl ctrlKey { get; }
        public KeyControl enterKey => keys[Key.Enter];
        public KeyControl numpadEnterKey => keys[Key.NumpadEnter];
        public KeyControl tabKey => keys[Key.Tab];
        public KeyControl backquoteKey => keys[Key.Backquote];
        public KeyControl upArrowKey => keys[Key.UpArrow];
        public KeyControl downArrowKey => keys[Key.DownArrow];
        public KeyControl pageUpKey => keys[Key.PageUp];
        public KeyControl pageDownKey => keys[Key.PageDown];
        public KeyControl endKey => keys[Key.End];
        public KeyControl leftShiftKey => keys[Key.LeftShift];
        public KeyControl leftCtrlKey => keys[Key.LeftCtrl];
        public KeyControl numpad0Key => keys[Key.Numpad0];
        public KeyControl cKey => keys[Key.C];
        public KeyControl tKey => keys[Key.T];
        public KeyControl xKey => keys[Key.X];

        public override void MakeCurrent() => currentValue = this;
        internal override void OnRemoved() { if (currentValue == this) currentValue = null; }
        internal override void AfterStateApplied()
        {
            // The combined controls follow the keys, as the package derives them.
            shiftKey.Apply(keys[Key.LeftShift].isPressed || keys[Key.RightShift].isPressed);
            ctrlKey.Apply(keys[Key.LeftCtrl].isPressed || keys[Key.RightCtrl].isPressed);
            anyKey.Apply(keys.Values.Any(k => k.isPressed));
        }
        internal void Type(char c) => onTextInput?.Invoke(c);
    }

    public class Mouse : InputDevice
    {
        static Mouse currentValue;
        public static Mouse current { get { InputSystem.EnsureStarted(); return currentValue; } }
        public Mouse()
        {
            position = Add(new Vector2Control(this, "position"));
            leftButton = Add(new ButtonControl(this, "leftButton"));
            rightButton = Add(new ButtonControl(this, "rightButton"));
        }
        public Vector2Control position { get; }
        public ButtonControl leftButton { get; }
        public ButtonControl rightButton { get; }
        public override void MakeCurrent() => currentValue = this;
        internal override void OnRemoved() { if (currentValue == this) currentValue = null; }
    }

    /// <summary>A touch screen; none is present unless code adds one.</summary>
    public class Touchscreen : InputDevice
    {
        /// <summary>
        /// The primary touch's own value is its position Vector2 in this stub, unlike the package,
        /// where a TouchControl holds a whole touch state and the position is one of its child
        /// controls. Touchscreen.current here is the last touchscreen added, not the last one used,
        /// because this class has no MakeCurrent override and input never changes it.
        /// </summary>
        public Touchscreen() => primaryTouch = Add(new TouchControl(this, "primaryTouch"));
        /// <summary>The first finger's touch (its position is the control's value).</summary>
        public TouchControl primaryTouch { get; }
        /// <summary>The touchscreen last used; none is present on this desktop unless code adds one.</summary>
        public static Touchscreen current => InputSystem.devices.OfType<Touchscreen>().LastOrDefault();
    }

    public class Gamepad : InputDevice
    {
        static Gamepad currentValue;
        public static Gamepad current { get { InputSystem.EnsureStarted(); return currentValue; } }
        public Gamepad()
        {
            foreach (var button in new[] { "buttonSouth", "buttonEast", "buttonWest", "buttonNorth", "start", "select",
                "leftShoulder", "rightShoulder", "leftTrigger", "rightTrigger", "leftStickPress", "rightStickPress" })
                Add(new ButtonControl(this, button));
            Add(new Vector2Control(this, "dpad"));
            leftStick = Add(new Vector2Control(this, "leftStick"));
            Add(new Vector2Control(this, "rightStick"));
        }
        public Vector2Control leftStick { get; }
        public override void MakeCurrent() => currentValue = this;
        internal override void OnRemoved() { if (currentValue == this) currentValue = null; }
    }
}
