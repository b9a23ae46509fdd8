/*
 * Turns marker commands hidden in text into glyph strings for the input device that is currently
 * in use, using a table asset that maps "Command.Device" keys to replacement text.
 */
using System;
using UnityEngine;
using XtraOps;


[Serializable]
public class InputActionDeviceGlyphs
{
    [SerializeField][Unused] public UDictionary<InputDeviceType, string> InputActionGlyphs = new UDictionary<InputDeviceType, string>();

    // @@ STATIC
    public static string InjectInputDeviceGlyph(string _text, InputActionGlyphsTable _inputActionGlyphsTable)
    {
        // Text without the prefix is returned unchanged, before any device lookup is done.
        if (!_text.Contains("InputGlyph.")) return _text;

        string inputGlyphName = "";
        string injectedInputGlyph = "";

        // Find a suggested InputDeviceGlyph
        var inputDeviceType = InputOps.TryGetCurrentInputDeviceType();
        // The device type is switched to SteamDeck when the game runs on a Steam Deck, the mouse
        // was the last device used, and the keyboard has never been used.
        if (GameConfig.IsRunningOnSteamDeck && InputOps.LastUsedInputDevice is UnityEngine.InputSystem.Mouse && !InputOps.HasUsedKeyboardBefore)
        {
            inputDeviceType = InputDeviceType.SteamDeck;
        }

        foreach (var cmd in _inputActionGlyphsTable.InputGlyphInjectionCommands)
        {
            if (_text.Contains(cmd))
            {
                // The lookup key is the command with its prefix removed, followed by the device
                // name, as in the tooltip's "Start.XboxGamepad".
                inputGlyphName = StrOps.RemovedFromStart(cmd, "InputGlyph.") + "." + inputDeviceType.ToString();

                injectedInputGlyph = _inputActionGlyphsTable.InputDeviceGlyphs[inputGlyphName];

                // Only a command wrapped in that exact color tag is replaced. A bare match that
                // passes the Contains check stays in the text.
                _text = _text.Replace("<color=#00000000>" + cmd + "</color>", injectedInputGlyph);
            }
        }

        return _text;
    }

}
