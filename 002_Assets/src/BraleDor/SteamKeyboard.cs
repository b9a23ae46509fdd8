/*
 * Opens Steam's gamepad text overlay, either the full-screen one or the floating one, and routes
 * what the player entered back into the game. Callers first fill maxChars and existingText,
 * directly or from a TMP_InputField. An Open method then checks the Steam client, subscribes a
 * one-shot dismissal handler and asks Steamworks to show the overlay. On dismissal the handler
 * unsubscribes itself, cuts the entered text to maxChars, writes it to inputFieldRef if one is set
 * and raises OnSteamTextInput_TextGiven. A static accessor and debug console commands let the
 * overlay be opened, positioned and probed at runtime.
 */
using System;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using XtraOps;

namespace BraleDor
{
	public class SteamKeyboard : MonoBehaviour
	{
		/// <summary>
		/// Description shown on the full-screen overlay; it is localized again at each open, so a
		/// language change appears on the next open.
		/// </summary>
		[SerializeField]
		private LocalizationManagerRuntime.Lowk LK_Description = new LocalizationManagerRuntime.Lowk();

		[SerializeField]
		private GamepadTextInputMode inputMode;

		[SerializeField]
		private GamepadTextInputLineMode lineMode;

		/// <summary>
		/// Starting text for the full-screen overlay; the InputField overloads overwrite it with
		/// the field's current text before opening.
		/// </summary>
		[SerializeField]
		private string existingText = string.Empty;

		/// <summary>
		/// Upper bound sent to Steam and also used to trim the returned text; the InputField
		/// overloads overwrite it with the field's characterLimit.
		/// </summary>
		[SerializeField]
		private int maxChars;

		[SerializeField]
		private TMP_InputField inputFieldRef;

		[SerializeField]
		private int retryCount = 1;

		[SerializeField]
		private int retriesLeft = 1;

		[SerializeField]
		private TextInputMode floating_InputMode;

		/// <summary>
		/// Top-left position handed to the floating overlay; the steam_kbPos command changes it at
		/// runtime and its usage text lists (0,0) as the default.
		/// </summary>
		[SerializeField]
		private int posLeft;

		[SerializeField]
		private int posTop;

		/// <summary>
		/// Raised with the trimmed text after either overlay returns input; not raised when the
		/// full-screen overlay is cancelled.
		/// </summary>
		public UnityEvent<string> OnSteamTextInput_TextGiven;

		private float keyboardStartTime = float.MaxValue;

		[SerializeField]
		private float smallTimeSpan;

		/// <summary>
		/// Cached instance behind SKBInstance, shared by the static console commands.
		/// </summary>
		private static SteamKeyboard SKB_C = null;



		private void InitRetry()
		{
		}

		private void Retry()
		{
		}

		public static SteamKeyboard SKBInstance
		{
			get
			{
				// Searches loaded scenes only while nothing is cached; a destroyed component
				// compares equal to null in Unity, so a new lookup follows its destruction.
				if (SKB_C == null)
				{
					XtraOps.Ops.TryFindComponentInLoadedScenes(out SKB_C);
				}
				return SKB_C;
			}
		}

		[Command("steam_openKb", "Open Steam keyboard overlay maybe.")]
		private static void ProcCmd_SteamOpenKeyboard()
		{
			DebugConsole.Log<SteamKeyboard>("Calling steam keyboard...", null, true, false, true);
			// The null-conditional call makes the command do nothing when no SteamKeyboard exists
			// in any loaded scene.
			SKBInstance?.OpenKeyboard();
		}

		[Command("steam_openFloatKb", "Open Steam floating keyboard overlay maybe.")]
		private static void ProcCmd_SteamOpenFloatKeyboard()
		{
			DebugConsole.Log<SteamKeyboard>("Calling steam keyboard...", null, true, false, true);
			SKBInstance?.OpenFloatingKeyboard();
		}

		[Command("steam_kbPos", "Set Steam keyboard position.")]
		private static void ProcCmd_TemplateSetInteger()
		{
			try
			{
				if (SKBInstance == null)
				{
					DebugConsole.LogError("No instance of SteamKeyboard found!", null, true, false, false);
					return;
				}

				string alias = "steam_kbPos";
				// Builds the help text from the live position, so posLeft 100 and posTop 40 show
				// as (100,40) next to the (0,0) default.
				string CommandInfo()
				{
					string currentIntVarStr = XtraOps.StrOps.Qt($"({SKBInstance?.posLeft},{SKBInstance?.posTop})");
					string defaultValueStr = XtraOps.StrOps.Qt("(0,0)");
					string cmdDesc;
					CommandManager.TryGetCommandDesc(alias, out cmdDesc);

					return
						XtraOps.StrOps.Clrd(XtraOps.StrOps.Qt(alias), "#FF5A5A") +
						" = " +
						XtraOps.StrOps.Clrd(currentIntVarStr, "#FF5A5A") +
						" ( def. " + XtraOps.StrOps.Clrd(defaultValueStr, "#FF5A5A") + " )\n" +
						" - " + cmdDesc + "\n" +
						" - " + "Usage: <color=#FFFFFF>" + alias + " <left:int> <top:int></color>" +
						"\n";
				}

				// With no arguments the command only prints its current value and usage.
				if (!CommandManager.AnyArgumentProvided())
				{
					DebugConsole.Log(CommandInfo(), null, true, false, false);
					return;
				}

				int _left;
				// Arguments are read in order, left then top; both are assigned only after both
				// parse, so a single number leaves the position unchanged.
				if (!CommandManager.TryParseNextArg_Int(out _left))
				{
					DebugConsole.LogError("ERROR: arg 'left' not provided!\n", null, true, false, false);
					DebugConsole.Log(CommandInfo(), null, true, false, false);
					return;
				}
				int _top;
				if (!CommandManager.TryParseNextArg_Int(out _top))
				{
					DebugConsole.LogError("ERROR: arg 'top' not provided!\n", null, true, false, false);
					DebugConsole.Log(CommandInfo(), null, true, false, false);
					return;
				}

				SKBInstance.posLeft = _left;
				SKBInstance.posTop = _top;

				DebugConsole.Log<SteamKeyboard>(
					XtraOps.StrOps.QtClrd(alias, "#FF5A5A") + " set to (" +
					XtraOps.StrOps.Colored(SKBInstance.posLeft) + "," +
					XtraOps.StrOps.Colored(SKBInstance.posTop) + ")",
					null, true, false, true
				);

			}
			catch (Exception e)
			{
				DebugConsole.LogError<SteamKeyboard>($"{e}", null, true, false, true);
			}
		}

		[Command("steam_isBigPictureMode", "Check Steam Big Picture Mode flag.")]
		private static void ProcCmd_SteamIsBigPictureMode()
		{
			try
			{
				DebugConsole.Log<SteamKeyboard>("IsSteamInBigPictureMode: " + XtraOps.StrOps.Colored(SteamUtils.IsSteamInBigPictureMode), null, true, false, true);
			}
			catch (Exception e)
			{
				DebugConsole.LogError<SteamKeyboard>($"{e}", null, true, false, true);
			}
		}

		[UnityEventCallback]
		public void OpenKeyboard() => OpenKeyboard(true);

		[UnityEventCallback]
		public void OpenKeyboard(bool _initRetries)
		{
			if (!SteamClient.IsValid)
			{
				return;
			}

			// Subscribed before the overlay is shown so the dismissal cannot be missed; the
			// handler removes this subscription itself, so each open adds one.
			SteamUtils.OnGamepadTextInputDismissed += OnSteamTextInputDismissed;

			if (_initRetries)
			{
				InitRetry();
			}

			SteamUtils.ShowGamepadTextInput(
				inputMode,
				lineMode,
				LK_Description.GetLocalizedString(),
				maxChars,
				existingText
			);

			DebugConsole.Log<SteamKeyboard>(
				$"ShowGamepadTextInput():\n" +
				$"  inputMode:      {StrOps.Colored(inputMode)}\n" +
				$"  lineMode:       {StrOps.Colored(lineMode)}\n" +
				$"  LK_Description: {StrOps.QtClrd(LK_Description.GetLocalizedString())}\n" +
				$"  maxChars:       {StrOps.Colored(maxChars)}\n" +
				$"  existingText:   {StrOps.QtClrd(existingText)}\n",
				null, true, false, true
			);
		}

		// The provided InputField should be a field the user typed into, since it
		// serves as the source of the character limit and existing text.
		[UnityEventCallback]
		public void OpenKeyboard(TMP_InputField _inputField)
		{
			if (!SteamClient.IsValid)
			{
				return;
			}

			// This argument only supplies the limit and starting text; the chosen text is
			// delivered to inputFieldRef and the event.
			maxChars = _inputField.characterLimit;
			existingText = _inputField.text;
			OpenKeyboard();
		}

		[UnityEventCallback]
		public void OpenKeyboardIfGamepad(bool _initRetries)
		{
			// Proceeds when the current device is a gamepad, or on a Steam Deck regardless of
			// device.
			if (!InputOps.IsCurrentInputDeviceGamepad() && !SteamUtils.IsRunningOnSteamDeck)
			{
				return;
			}

			OpenKeyboard(_initRetries);
		}

		// Note that the provided InputField should be the actual field the user is typing into,
		// since it supplies the character limit and existing text.
		[UnityEventCallback]
		public void OpenKeyboardIfGamepad(TMP_InputField _inputField)
		{
			if (!InputOps.IsCurrentInputDeviceGamepad() && !SteamUtils.IsRunningOnSteamDeck)
			{
				return;
			}

			// Checked here too so maxChars and existingText keep their values when Steam is not
			// running.
			if (!SteamClient.IsValid)
			{
				return;
			}

			maxChars = _inputField.characterLimit;
			existingText = _inputField.text;
			OpenKeyboardIfGamepad(true);
		}

		private void OnSteamTextInputDismissed(bool _submitted)
		{
			DebugConsole.Log<SteamKeyboard>(
				$"OnSteamTextInputDismissed():\n" +
				$"  _submitted: {StrOps.Colored(_submitted)}\n" +
				$"  text:       {StrOps.QtClrd(SteamUtils.GetEnteredGamepadText())}",
				null, true, false, true
			);
			SteamUtils.OnGamepadTextInputDismissed -= OnSteamTextInputDismissed;

			// A cancelled overlay goes to Retry; nothing is written and the event is not raised.
			if (!_submitted)
			{
				Retry();
				return;
			}

			// Trimmed from index 0 to maxChars, so a limit of 5 turns "hello world" into "hello".
			string text = StrOps.SafeSubstring(
				SteamUtils.GetEnteredGamepadText(),
				0,
				maxChars);

			if (inputFieldRef != null)
			{
				inputFieldRef.text = text;
			}
			OnSteamTextInput_TextGiven?.Invoke(text);
		}

		[UnityEventCallback]
		public void OpenFloatingKeyboard(bool _initRetries = true)
		{
			if (!SteamClient.IsValid)
			{
				return;
			}

			if (_initRetries)
			{
				InitRetry();
			}

			// The floating overlay is given the whole screen size as its width and height; only a
			// successful show subscribes the dismissal handler, otherwise Retry is called.
			bool success = SteamUtils.ShowFloatingGamepadTextInput(
				floating_InputMode,
				posLeft,
				posTop,
				UnityEngine.Screen.width,
				UnityEngine.Screen.height
			);

			DebugConsole.Log<SteamKeyboard>(
				$"ShowFloatingGamepadTextInput():\n" +
				$"  success:    {StrOps.Colored(success)}\n" +
				$"  mode:       {StrOps.Colored(floating_InputMode)}\n" +
				$"  left:       {StrOps.Colored(posLeft)}\n" +
				$"  top:        {StrOps.Colored(posTop)}\n" +
				$"  width:      {StrOps.Colored(Screen.width)}\n" +
				$"  height:     {StrOps.Colored(Screen.height)}\n",
				null, true, false, true
			);

			if (success)
			{
				SteamUtils.OnFloatingGamepadTextInputDismissed += OnFloatingGamepadTextInputDismissed;
			}
			else
			{
				Retry();
			}
		}

		private void OnFloatingGamepadTextInputDismissed()
		{
			// Floating dismissal carries no submitted flag, so the entered text, even empty, is
			// always delivered.
			SteamUtils.OnFloatingGamepadTextInputDismissed -= OnFloatingGamepadTextInputDismissed;
			string text = SteamUtils.GetEnteredGamepadText();

			DebugConsole.Log<SteamKeyboard>(
				$"OnFloatingGamepadTextInputDismissed():\n" +
				$"  text:       {StrOps.QtClrd(text)}",
				null, true, false, true
			);

			text = XtraOps.StrOps.SafeSubstring(text, 0, maxChars);
			if (inputFieldRef != null)
			{
				inputFieldRef.text = text;
			}
			OnSteamTextInput_TextGiven?.Invoke(text);
		}
	}
}
