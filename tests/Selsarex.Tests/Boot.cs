using System;
using System.Reflection;
using BraleDor;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using XtraOps;

namespace Selsarex.Tests
{
    /// <summary>001 tests: the boot scene as the start builds it, with the dev console on, and what its console window shows.</summary>
    static class Boot
    {
        /// <summary>
        /// Found by name as a private static method; if it is renamed, this is null and
        /// DevConsoleOn fails on Invoke.
        /// </summary>
        static readonly MethodInfo registerCommands = typeof(CommandManager).GetMethod("RegisterCommands_V2", BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>The test host has no "-devconsole 1" launch argument: the flag turns the console on, and the
        /// commands are registered as CommandManager's static constructor does when it sees that argument.</summary>
        public static void DevConsoleOn()
        {
            EnumOps.SetFlag(ref GameConfig.Flags, GameConfigFlags.DevConsole);
            // Every Load calls this, so the commands are registered only while none are.
            if (CommandManager.Commands.Count == 0) registerCommands.Invoke(null, null);
        }

        /// <summary>Loads the boot scene (Selsarex/Scenes.cs), or the named scene ("Selsarex": scene 0 as the start loads
        /// it), adds the given objects to it and runs its first frame.
        /// The game starts in English, the system language, whatever locale an earlier test chose.</summary>
        public static void Load(Action addToScene = null, string scene = "Boot")
        {
            DevConsoleOn();
            // Chosen before the scene loads, so the scene starts in English.
            LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.GetLocale(new LocaleIdentifier("en"));
            // Scenes are registered only while the build settings list none.
            if (SceneManager.sceneCountInBuildSettings == 0) Scenes.Register();
            SceneManager.LoadScene(scene);
            addToScene?.Invoke();
            Engine.Frame();
        }

        /// <summary>Types a line into the console as the start does, runs a frame and returns what the console window shows since.</summary>
        public static string Type(string line)
        {
            // Cleared first, so the text returned holds only what this line printed.
            DebugConsole.ClearLog();
            DebugConsole.ProcessCommandInput(line);
            Engine.Frame();
            return ConsoleText();
        }

        /// <summary>The console window's log text, drawn now (a hidden window is opened for it, then hidden again).</summary>
        public static string ConsoleText()
        {
            var window = DebugConsole.Instance.DebugConsoleLogUI.gameObject;
            bool open = window.activeSelf;
            window.SetActive(true);
            DebugConsole.Instance.RenderLogToTextGUI_Draw();
            string text = GameObject.Find("(TMP) Debug Console Log").GetComponent<TMP_InputField>().text;
            // The window's earlier open state is restored.
            window.SetActive(open);
            return text;
        }
    }
}
