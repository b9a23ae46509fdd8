// Stand-in for the Input System's actions (the package is not available here). An action's bindings are
// control paths ("<Keyboard>/enter", "<Gamepad>/leftStick") resolved against the present devices. While
// enabled, each input update drives it as the package's default interaction does: a Button starts and
// performs when a bound control reaches the press point and cancels on release; a Value starts and performs
// when actuated, performs again on each change and cancels when back at rest; a PassThrough performs on
// every change. Each step calls the started/performed/canceled listeners with a CallbackContext. A "2DVector"
// composite (AddCompositeBinding(...).With("Up", path)...) is one Vector2 control made of its four parts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public sealed class InputAction
    {
        readonly List<string> bindings = new List<string>();
        readonly List<Vector2Composite> composites = new List<Vector2Composite>();
        object lastValue;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.name = name;
            this.type = type;
            if (binding != null) bindings.Add(binding);
        }

        public string name { get; }
        public InputActionType type { get; }
        public Guid id { get; } = Guid.NewGuid();
        public InputActionMap actionMap { get; internal set; }
        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;
        public bool enabled => phase != InputActionPhase.Disabled;
        public InputControl activeControl { get; private set; }
        public override string ToString() => actionMap == null ? name : $"{actionMap.name}/{name}";

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public InputAction AddBinding(string path) { bindings.Add(path); return this; }
        public CompositeSyntax AddCompositeBinding(string composite)
        {
            var binding = new Vector2Composite();
            composites.Add(binding);
            return new CompositeSyntax(binding);
        }

        /// <summary>The controls of the present devices that the bindings name.</summary>
        public ReadOnlyArray<InputControl> controls => bindings.SelectMany(Resolve).Concat(composites.Where(c => c.device != null)).Distinct().ToArray();
        internal static IEnumerable<InputControl> Resolve(string path)
        {
            // Only a layout and one control name are understood here: a control part with a
            // further slash, such as "<Gamepad>/leftStick/x", is looked up as a single name,
            // matches no control and so binds nothing, whereas the package resolves such a path to
            // the child control.
            var parts = path.Trim().TrimStart('/').Split(new[] { '/' }, 2);
            if (parts.Length < 2) yield break;
            var layout = parts[0].Trim('<', '>');
            foreach (var device in InputSystem.devices)
            {
                bool match = layout == "*";
                for (var t = device.GetType(); !match && t != null; t = t.BaseType) match = string.Equals(t.Name, layout, StringComparison.OrdinalIgnoreCase);
                if (!match) continue;
                var control = device.FindControl(parts[1]);
                if (control != null) yield return control;
            }
        }

        public void Enable()
        {
            if (enabled) return;
            phase = InputActionPhase.Waiting;
            InputSystem.enabledActions.Add(this);
        }
        public void Disable()
        {
            if (!enabled) return;
            if (phase == InputActionPhase.Started || phase == InputActionPhase.Performed) Step(InputActionPhase.Canceled, canceled);
            phase = InputActionPhase.Disabled;
            activeControl = null;
            InputSystem.enabledActions.Remove(this);
        }

        /// <summary>One input update: follows the most actuated bound control (on a tie, one that changed).</summary>
        internal void Process()
        {
            var bound = controls.ToList();
            if (type == InputActionType.PassThrough)
            {
                foreach (var c in bound.Where(c => c.ChangedThisUpdate))
                {
                    activeControl = c;
                    Step(InputActionPhase.Performed, performed);
                }
                return;
            }
            var control = bound.OrderByDescending(c => c.EvaluateMagnitude()).ThenByDescending(c => c.ChangedThisUpdate).FirstOrDefault();
            float magnitude = control?.EvaluateMagnitude() ?? 0f;
            bool actuated = type == InputActionType.Button ? magnitude >= InputControlExtensions.DefaultButtonPressPoint : magnitude > 0f;
            bool inProgress = phase == InputActionPhase.Started || phase == InputActionPhase.Performed;
            if (actuated && !inProgress)
            {
                activeControl = control;
                lastValue = control.ReadValueAsObject();
                Step(InputActionPhase.Started, started);
                Step(InputActionPhase.Performed, performed);
            }
            else if (actuated && type == InputActionType.Value && (control != activeControl || !Equals(control.ReadValueAsObject(), lastValue)))
            {
                activeControl = control;
                lastValue = control.ReadValueAsObject();
                Step(InputActionPhase.Performed, performed);
            }
            else if (!actuated && inProgress)
            {
                Step(InputActionPhase.Canceled, canceled);
                phase = InputActionPhase.Waiting;
                activeControl = null;
                lastValue = null;
            }
        }

        void Step(InputActionPhase to, Action<CallbackContext> listeners)
        {
            phase = to;
            var context = new CallbackContext(this, activeControl, to);
            if (listeners != null)
                foreach (Action<CallbackContext> l in listeners.GetInvocationList())
                {
                    try { l(context); }
                    catch (Exception e) { Debug.LogException(e); }
                }
        }

        public readonly struct CompositeSyntax
        {
            readonly Vector2Composite composite;
            internal CompositeSyntax(Vector2Composite composite) => this.composite = composite;
            /// <summary>Binds a part ("Up", "Down", "Left", "Right") to a control path.</summary>
            public CompositeSyntax With(string name, string binding)
            {
                composite.parts.Add((name.ToLowerInvariant(), binding));
                return this;
            }
        }

        public readonly struct CallbackContext
        {
            internal CallbackContext(InputAction action, InputControl control, InputActionPhase phase)
            {
                this.action = action; this.control = control; this.phase = phase;
            }
            public InputAction action { get; }
            public InputControl control { get; }
            public InputActionPhase phase { get; }
            public bool performed => phase == InputActionPhase.Performed;
            /// <summary>
            /// When the bound control is not an InputControl&lt;TValue&gt;, for example
            /// ReadValue&lt;Vector2&gt;() on an action bound to a button, this stub returns
            /// default, unlike the package, which throws InvalidOperationException for a value type
            /// that does not match the control.
            /// </summary>
            public TValue ReadValue<TValue>() where TValue : struct => control is InputControl<TValue> c && phase != InputActionPhase.Canceled ? c.ReadValue() : default;
            public override string ToString() => $"{{ action={action} phase={phase} control={control} }}";
        }
    }

    public sealed class InputActionMap : IEnumerable<InputAction>
    {
        readonly List<InputAction> actionList = new List<InputAction>();
        public InputActionMap(string name = null) => this.name = name;
        public string name { get; }

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null)
        {
            var action = new InputAction(name, type, binding) { actionMap = this };
            actionList.Add(action);
            return action;
        }
        public InputAction FindAction(string actionNameOrId) =>
            actionList.FirstOrDefault(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase) || a.id.ToString() == actionNameOrId);
        public void Enable() { foreach (var a in actionList) a.Enable(); }
        public void Disable() { foreach (var a in actionList) a.Disable(); }
        public IEnumerator<InputAction> GetEnumerator() => actionList.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class InputActionAsset : ScriptableObject, IEnumerable<InputAction>
    {
        readonly List<InputActionMap> maps = new List<InputActionMap>();
        public ReadOnlyArray<InputActionMap> actionMaps => maps.ToArray();

        public InputActionMap AddActionMap(string name)
        {
            var map = new InputActionMap(name);
            maps.Add(map);
            return map;
        }
        /// <summary>
        /// Only map names are matched in this stub, whereas the package's FindActionMap also
        /// accepts the map's id.
        /// </summary>
        public InputActionMap FindActionMap(string nameOrId) => maps.FirstOrDefault(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase));
        public IEnumerator<InputAction> GetEnumerator() => maps.SelectMany(m => m).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace UnityEngine.InputSystem.Controls
{
    /// <summary>A 2D vector composite: (right - left, up - down) of its parts' buttons, normalized as the package's
    /// default mode does; it belongs to the device of its parts.</summary>
    internal sealed class Vector2Composite : InputControl<Vector2>
    {
        internal readonly List<(string part, string path)> parts = new List<(string, string)>();
        internal Vector2Composite() : base(null, "2DVector") { }
        public override InputDevice device => Part("up").Concat(Part("down")).Concat(Part("left")).Concat(Part("right")).FirstOrDefault()?.device;
        IEnumerable<InputControl> Part(string name) => parts.Where(p => p.part == name).SelectMany(p => InputAction.Resolve(p.path));
        float Pressed(string name) => Part(name).Any(c => c.IsPressed()) ? 1f : 0f;
        public override Vector2 ReadValue() => new Vector2(Pressed("right") - Pressed("left"), Pressed("up") - Pressed("down")).normalized;
        public override object ReadValueAsObject() => ReadValue();
        public override float EvaluateMagnitude() => ReadValue().magnitude;
        internal override bool ChangedThisUpdate => parts.SelectMany(p => InputAction.Resolve(p.path)).Any(c => c.ChangedThisUpdate);
    }
}
