/*
 * Holds the marker commands that the glyph injector searches for, and the map from
 * "Command.Device" keys to the text that replaces them.
 */
using System;
using UnityEngine;
using XtraOps;


[CreateAssetMenu(menuName = "Scriptable Object/InputActionGlyphsTable", fileName = "New InputActionGlyphsTable")]
public class InputActionGlyphsTable : ScriptableObject
{
    /// <summary>
    /// Entries are checked in array order. Each one should carry the "InputGlyph." prefix, which
    /// the injector removes to build its key.
    /// </summary>
    [SerializeField] string[] inputGlyphInjectionCommands = new string[0];
    [Tooltip("Links InputActions to InputDeviceGlyphs.\nEx: \"Start.XboxGamepad\"  =>  \"<font=\"EsquireGenericGamepdFont_CS SDF\">J</font>\"")]
    [SerializeField] public UDictionary<string, string> InputDeviceGlyphs = new UDictionary<string, string>();

    /// <summary>
    /// Only the array is exposed read-only. The dictionary is a public field.
    /// </summary>
    public string[] InputGlyphInjectionCommands => inputGlyphInjectionCommands;

}
