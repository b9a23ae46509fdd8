// Stand-in for the Input System's controls (the package is not available here): each control holds its
// value; InputSystem.Update applies the queued state events once a frame, before Update, and a button
// remembers whether it went down in that update (wasPressedThisFrame).
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        internal InputControl(InputDevice device, string name) { this.device = device; this.name = name; }
        public string name { get; }
        public virtual InputDevice device { get; }
        public string path => $"/{device.name}/{name}";
        public override string ToString() => $"{GetType().Name}:{path}";

        public abstract object ReadValueAsObject();
        public abstract float EvaluateMagnitude();
        internal abstract void BeginUpdate();
        internal abstract void Apply(object value);
        internal abstract bool ChangedThisUpdate { get; }
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        internal TValue value, previous;
        internal InputControl(InputDevice device, string name) : base(device, name) { }
        public virtual TValue ReadValue() => value;
        public override object ReadValueAsObject() => value;
        internal override void BeginUpdate() => previous = value;
        internal override void Apply(object v) => value = v is TValue t ? t : (TValue)System.Convert.ChangeType(v, typeof(TValue));
        internal override bool ChangedThisUpdate => !value.Equals(previous);
    }

    public static class InputControlExtensions
    {
        public const float DefaultButtonPressPoint = 0.5f;
        /// <summary>The control is actuated at least to the press point (default 0.5).</summary>
        public static bool IsPressed(this InputControl control, float buttonPressPoint = 0f) =>
            control.EvaluateMagnitude() >= (buttonPressPoint > 0f ? buttonPressPoint : DefaultButtonPressPoint);
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : InputControl<float>
    {
        bool pressedIn;
        internal ButtonControl(InputDevice device, string name) : base(device, name) { }
        public bool isPressed => value >= InputControlExtensions.DefaultButtonPressPoint;
        public bool wasPressedThisFrame => pressedIn;
        public override float EvaluateMagnitude() => Mathf.Abs(value);

        internal override void BeginUpdate() { base.BeginUpdate(); pressedIn = false; }
        internal override void Apply(object v)
        {
            bool was = isPressed;
            value = v is bool b ? (b ? 1f : 0f) : System.Convert.ToSingle(v);
            if (!was && isPressed) pressedIn = true;
        }
    }

    public class KeyControl : ButtonControl
    {
        internal KeyControl(InputDevice device, Key key) : base(device, char.ToLowerInvariant(key.ToString()[0]) + key.ToString().Substring(1)) { }
    }

    public class Vector2Control : InputControl<Vector2>
    {
        internal Vector2Control(InputDevice device, string name) : base(device, name) { }
        public override float EvaluateMagnitude() => value.magnitude;
    }

    /// <summary>A touch: its value is the touch position, also read through <see cref="position"/>.</summary>
    public class TouchControl : Vector2Control
    {
        internal TouchControl(InputDevice device, string name) : base(device, name) { }
        public Vector2Control position => this;
    }
}
