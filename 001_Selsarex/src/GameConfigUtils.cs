/*
 * Adds a console command that shows or sets the saved count of solo normal games taken. With no
 * argument it prints the current value, default and usage. A non-integer argument logs an error
 * followed by the usage text; otherwise the value is stored and saved asynchronously.
 */
using BraleDor;
using Cysharp.Threading.Tasks;
using UnityEngine;
using XtraOps;

public static partial class GameConfigUtils
{
    #region Commands
    [Command("prefs_gamesTaken", "[DEPRICATED] Get/Set PlayerPrefs.GamesTaken")]
    public static void ProcessCommand_PrefsGamesTaken()
    {
        string CommandInfo()
        {
            string _alias = "prefs_gamesTaken";
            string _nowValue = SaveData.Instance.Solo_Normal_GamesTaken.ToString();
            string _defValue = StrOps.Colored(0);
            CommandManager.TryGetCommandDesc(_alias, out string _desc);
            string _result;
            _result = "<color=#ff5a5a>\"" + _alias + "\" = \"" + _nowValue + "\"</color> ( def. " + "\"" + _defValue + "\"" + " )" + "\n";
            _result += " - " + _desc + "\n";
            _result += " - " + "Usage: " + StrOps.Clrd($"{_alias} <int>", Color.white);

            return _result;
        }

        if (!CommandManager.AnyArgumentProvided())
        {
            DebugConsole.Log(CommandInfo());
            return;
        }

        if (!CommandManager.TryParseNextArg_Int(out int _sectionID))
        {
            DebugConsole.LogError($"\n[ERROR] Invalid score!\n");
            DebugConsole.Log(CommandInfo());
            return;
        }

        // The cast wraps values outside 0..65535 without checking: 70000 becomes 4464 and -1
        // becomes 65535.
        SaveData.Instance.Solo_Normal_GamesTaken = (ushort)_sectionID;
        // The save runs fire-and-forget, so the command returns before writing finishes.
        SaveData.Save_Async().Forget();
    }
    #endregion
}
