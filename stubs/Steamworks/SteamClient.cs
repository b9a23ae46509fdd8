// Stand-in for Facepunch.Steamworks' SteamClient and SteamUtils (the package is not available here): a
// local stand-in user is signed in; this machine is not a Steam Deck and Steam is not in Big Picture mode, so
// the gamepad text input overlays do not open (as in Steam outside Big Picture). No Steam client or server is reached.
using System;

namespace Steamworks
{
    public static class SteamClient
    {
        public static bool IsValid => true;
        public static bool IsLoggedOn => true;
        /// <summary>The local stand-in user.</summary>
        public static SteamId SteamId => SteamBackend.LocalUser;
        public static string Name => SteamBackend.NameOf(SteamBackend.LocalUser);

        /// <summary>Steam's callbacks wait for the callback pump, which Facepunch runs on the main thread's loop: they are
        /// raised in a later frame, after the call that caused them has returned its result.</summary>
        internal static void Dispatch(Action callback) => UnityEngine.StandIn.Engine.Post(callback);
    }

    public static class SteamUtils
    {
        public static bool IsRunningOnSteamDeck => false;
        public static bool IsSteamInBigPictureMode => false;

        public static event Action<bool> OnGamepadTextInputDismissed;
        public static event Action OnFloatingGamepadTextInputDismissed;

        /// <summary>Steam shows the gamepad text input only in Big Picture mode; elsewhere it returns false.</summary>
        public static bool ShowGamepadTextInput(GamepadTextInputMode inputMode, GamepadTextInputLineMode lineInputMode, string description, int maxChars, string existingText = "")
            => IsSteamInBigPictureMode;
        public static bool ShowFloatingGamepadTextInput(TextInputMode mode, int left, int top, int width, int height)
            => IsSteamInBigPictureMode;
        public static string GetEnteredGamepadText() => string.Empty;
    }

    public enum GamepadTextInputMode { Normal = 0, Password = 1 }
    public enum GamepadTextInputLineMode { SingleLine = 0, MultipleLines = 1 }
    public enum TextInputMode { SingleLine = 0, MultipleLines = 1, Email = 2, Numeric = 3 }
}
