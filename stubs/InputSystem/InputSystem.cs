// Stand-in for the Input System's InputSystem class (the package is not available here). Code sets input
// state by queueing events (QueueDeltaStateEvent for a control's value, QueueTextEvent for a typed
// character); the player loop's input update (PreUpdate, once a frame) applies them, marks the devices
// updated and current, and then drives the enabled actions (started / performed / canceled).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        static readonly List<InputDevice> deviceList = new List<InputDevice>();
        static readonly List<(InputDevice device, InputControl control, object value, char? text)> queue = new List<(InputDevice, InputControl, object, char?)>();
        internal static readonly List<InputAction> enabledActions = new List<InputAction>();

        static InputSystem() => AddDesktopDevices();
        static void AddDesktopDevices() { AddDevice<Keyboard>(); AddDevice<Mouse>(); }

        public static ReadOnlyArray<InputDevice> devices => deviceList.ToArray();

        public static TDevice AddDevice<TDevice>(string name = null) where TDevice : InputDevice, new()
        {
            var device = new TDevice();
            if (name != null) device.name = name;
            deviceList.Add(device);
            device.MakeCurrent();
            return device;
        }
        public static void RemoveDevice(InputDevice device)
        {
            if (!deviceList.Remove(device)) return;
            device.OnRemoved();
            deviceList.LastOrDefault(d => d.GetType() == device.GetType())?.MakeCurrent();
        }

        /// <summary>Sets the control to the value (1 or true presses a button) at the next input update.</summary>
        public static void QueueDeltaStateEvent<TDelta>(InputControl control, TDelta delta, double time = -1) where TDelta : struct =>
            queue.Add((control.device, control, delta, null));
        /// <summary>Types the character on the device (a keyboard) at the next input update.</summary>
        public static void QueueTextEvent(InputDevice device, char character, double time = -1) => queue.Add((device, null, null, character));

        /// <summary>The input update: applies the queued events, then drives the enabled actions.</summary>
        public static void Update()
        {
            foreach (var d in deviceList) foreach (var c in d.controls) c.BeginUpdate();
            var events = queue.ToList();
            queue.Clear();
            foreach (var e in events)
            {
                if (!deviceList.Contains(e.device)) continue;
                if (e.text.HasValue) (e.device as Keyboard)?.Type(e.text.Value);
                else e.control.Apply(e.value);
                e.device.updatedInFrame = Time.frameCount;
                e.device.MakeCurrent();
            }
            foreach (var d in deviceList) d.AfterStateApplied();
            foreach (var action in enabledActions.ToList()) action.Process();
        }

        /// <summary>Runs the static constructor, so the desktop devices exist before the first read of a device's current.</summary>
        internal static void EnsureStarted() { }

        /// <summary>Stand-in: a fresh start (StandIn.Engine.Reset): only a new keyboard and mouse, nothing queued, no action enabled.</summary>
        internal static void ResetStandIn()
        {
            foreach (var a in enabledActions.ToList()) a.Disable();
            foreach (var d in deviceList.ToList()) RemoveDevice(d);
            queue.Clear();
            AddDesktopDevices();
        }
    }
}

namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        readonly TValue[] array;
        public ReadOnlyArray(TValue[] array) => this.array = array;
        public int Count => array?.Length ?? 0;
        public TValue this[int index] => array[index];
        public IEnumerator<TValue> GetEnumerator() => ((IEnumerable<TValue>)(array ?? Array.Empty<TValue>())).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public static implicit operator ReadOnlyArray<TValue>(TValue[] array) => new ReadOnlyArray<TValue>(array);
    }
}
