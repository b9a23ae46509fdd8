using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

namespace XtraOps
{
    public static class InputOps
    {
        #region CURRENT DEVICE
        // The player controllers report each input's device (TryUpdateCurrentInputDeviceType); the rest reads it here.

        public static InputDevice LastUsedInputDevice { get; private set; }
        public static bool HasUsedKeyboardBefore { get; private set; }
        public static string LastUsedInputDeviceName => LastUsedInputDevice?.name ?? "None";

        /// <summary>Makes _device the current one; true when that changes the current device.</summary>
        public static bool TryUpdateCurrentInputDeviceType(InputDevice _device)
        {
            // A repeat of the current device returns false, so callers only react to a switch.
            if (_device == null || _device == LastUsedInputDevice) return false;

            LastUsedInputDevice = _device;
            // Never reset, so it stays true once a keyboard has been used.
            if (_device is Keyboard) HasUsedKeyboardBefore = true;
            return true;
        }

        /// <summary>The kind of the current device (Keyboard until a device was reported).</summary>
        public static InputDeviceType TryGetCurrentInputDeviceType() =>
            LastUsedInputDevice == null ? InputDeviceType.Keyboard : TryGetInputDeviceType(LastUsedInputDevice);

        /// <summary>
        /// Checks the device type directly; touch, mouse and keyboard all give false.
        /// </summary>
        public static bool IsCurrentInputDeviceGamepad() => LastUsedInputDevice is Gamepad;

        /// <summary>The kind of _device; gamepads by their make (PlayStation, Switch, otherwise XInput).</summary>
        public static InputDeviceType TryGetInputDeviceType(InputDevice _device)
        {
            switch (_device)
            {
                case Mouse _:       return InputDeviceType.Mouse;
                case Touchscreen _: return InputDeviceType.Touch;
                // Gamepads are told apart by name only; PS, XBox and SteamDeck are never returned
                // here.
                case Gamepad _:
                    string name = _device.name ?? "";
                    if (name.Contains("DualShock") || name.Contains("DualSense")) return InputDeviceType.Playstation;
                    if (name.Contains("Switch")) return InputDeviceType.Switch;
                    return InputDeviceType.XInput;
                default:            return InputDeviceType.Keyboard;
            }
        }

        #endregion

        #region ANY INPUT

        /// <summary>Waits for any key or button press (keyboard, mouse or gamepad) between Start and Cleanup.</summary>
        public class AnyInputAwait
        {
            private CancellationTokenSource cts;

            public bool AnyInputDetected { get; private set; }

            public void CheckAnyInput_KBM_Start()
            {
                // Starting again cancels any earlier listener, so only one loop runs at a time.
                CheckAnyInput_KBM_Cleanup();
                AnyInputDetected = false;
                cts = new CancellationTokenSource();
                ListenAsync(cts.Token).Forget();
            }

            public void CheckAnyInput_KBM_Cleanup()
            {
                // Cancel must come before Dispose, since cancelling a disposed source throws.
                cts?.Cancel();
                cts?.Dispose();
                cts = null;
            }

            private async UniTaskVoid ListenAsync(CancellationToken _token)
            {
                // The loop ends at the first press; the flag stays true until the next Start.
                while (!AnyInputDetected)
                {
                    if (await UniTaskOps.Yield_SCT(_token)) return;
                    AnyInputDetected = IsAnyButtonPressedThisFrame();
                }
            }

            private static bool IsAnyButtonPressedThisFrame() =>
                (Keyboard.current != null && Keyboard.current.anyKey.wasPressedThisFrame) ||
                (Mouse.current != null && (Mouse.current.leftButton.wasPressedThisFrame || Mouse.current.rightButton.wasPressedThisFrame)) ||
                (Gamepad.current != null && Gamepad.current.allControls.OfType<ButtonControl>().Any(b => b.wasPressedThisFrame));
        }

        /// <summary>Holds nothing yet; files import it with `using static`.</summary>
        public static class PlayerInputSingletonOps { }

        #endregion
    }
}
