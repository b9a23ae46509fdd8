using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using BraleDor;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.StandIn;
using UnityEngine.UI;
using XtraOps;
using Xunit;

namespace Selsarex.Tests
{
    /// <summary>001_Selsarex: the start's console session, the dev console and its commands, logging, game config, forced initialization.</summary>
    public class DevConsoleTests : EngineTest
    {
        /// <summary>
        /// Runs the game as its own process with a fresh data folder, types the input on its
        /// standard input and returns all it printed.
        /// </summary>
        static string Run(string input, params string[] args)
        {
            var data = Path.Combine(Path.GetTempPath(), "selsarex-start-" + Guid.NewGuid().ToString("N"));
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            // Extra arguments come after the fixed ones.
            foreach (var a in new[] { typeof(Scenes).Assembly.Location, "-datapath", data, "-lineframes", "5" }.Concat(args)) start.ArgumentList.Add(a);
            using var process = Process.Start(start);
            process.StandardInput.Write(input);
            // Closing the input tells the start there are no more lines.
            process.StandardInput.Close();
            // Read while waiting, so output filling the pipe cannot stall the child before it
            // exits.
            var output = process.StandardOutput.ReadToEndAsync();
            if (!process.WaitForExit(120000)) process.Kill();   // a start that hangs fails its test
            // Waits again so a killed process has ended before its data folder is deleted.
            process.WaitForExit();
            Directory.Delete(data, true);
            return output.Result;
        }

        [Fact]
        public void Start_TypesEachInputLineIntoTheDevConsole()
        {
            // q quits, so the echo after it must never run.
            string output = Run("help\ndc_logInputActions true +freq 0\necho hi\ntimescale 2\ntimescale abc\nq\necho never\n", "-devconsole", "1");   // a rate of 0 fails each frame, the game goes on
            Assert.Matches(@"-<color=#FFFFFF>prefs_gamesTaken +</color>: \[DEPRICATED\] Get/Set PlayerPrefs.GamesTaken", output);   // padded to the longest name
            Assert.Contains("<color=#FFFFFF>> echo hi</color>\nhi\n", output);
            Assert.Contains("Time.timeScale set to <color=#B5CEA8>2</color>", output);
            Assert.Contains("ERROR: Invalid timescale!", output);
            Assert.Contains(" - Usage: <color=#FFFFFF>timescale <float-value></color>", output);
            Assert.Contains("ExitGame(): Quitting application.", output);
            Assert.DoesNotContain("never", output);

            Assert.DoesNotContain("hi", Run("echo hi\n"));               // without -devconsole 1 the console is off
        }

        [Fact]
        public void EveryCommand_PrintsItsResultOrUsage()
        {
            Boot.Load();
            // q quits and reset reloads from scratch; these are not checked for output here.
            var silent = new[] { "debugconsole", "gameconfigutils", "q", "reset", "doubletime_swing", "foldedlogtest" };
            // 002's online commands (mp_...) act on a running match: OnlineTests tries one in its session; 003's act on the solo table (SoloTests).
            foreach (var name in CommandManager.Commands.Keys.Except(silent).Where(n => CommandManager.Commands[n].DeclaringType.Assembly.GetName().Name is not ("DalmeTia" or "ZaltaTix")))
            {
                string shown = Boot.Type(name);
                // There must be at least one line that is not the echoed input.
                Assert.True(shown.Split('\n').Any(l => l.Trim().Length > 0 && !l.StartsWith("<color=#FFFFFF>> ")), $"{name} printed nothing");
            }
            // 37 in DebugConsole.cs (one a section header), gameversion, the GameConfigUtils header and prefs_gamesTaken
            Assert.Equal(40, CommandManager.Commands.Values.Count(m => m.DeclaringType.Assembly == typeof(DebugConsole).Assembly));

            // Each malformed input must print both an error and its usage; the check is in lower
            // case.
            foreach (var bad in new[] { "echo", "timescale abc", "dc_charLimit x", "dc_lineLimit x", "dc_drawRate x", "quality_lv x", "camera 9",
                "sceneload_clean x", "map 9", "gcf nope", "locale xx", "mixervol music.Volume abc", "bind zz", "dc_muteType Nope true",
                "dc_logInputActions 0 +freq x", "prefs_gamesTaken x" })
            {
                string shown = Boot.Type(bad).ToLowerInvariant();
                Assert.True(shown.Contains("error") && shown.Contains("usage"), $"{bad}: {shown}");
            }

            Assert.Contains("Time.timeScale set to", Boot.Type("timescale 500"));
            Assert.Equal(100f, Time.timeScale);                          // clamped to 1/60..100
            Boot.Type("mixervol music.Volume -6");
            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.GetFloat("music.Volume", out float db);
            Assert.Equal(-6f, db);
            Boot.Type("prefs_gamesTaken 7");
            Assert.Equal(7, SaveData.Instance.Solo_Normal_GamesTaken);
            // The save file is written later, so up to 50 frames are run until it exists.
            Assert.True(Engine.RunUntil(() => File.Exists(Path.Combine(Application.persistentDataPath, "SaveData.json")), 50));
            var config = GameConfig.Instance;
            DebugConsole.ProcessCommandInput("map 0");                      // the scene again, persistent objects kept
            Engine.Frames(3);
            Assert.Same(config, GameConfig.Instance);
            DebugConsole.ProcessCommandInput("reset");                      // the first scene again, from scratch
            Engine.Frames(3);
            Assert.NotSame(config, GameConfig.Instance);
            // The reset leaves exactly one GameConfig.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<GameConfig>());
            Boot.Type("q");
            // q asks the engine to quit; the test itself goes on.
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void Commands_SplitChainQuoteAndRaiseEvents()
        {
            Boot.Load();
            int pings = 0;
            var ping = new DebugCommandEvent { Command = "Ping", UnityEvent = new UnityEvent() };
            ping.UnityEvent.AddListener(() => pings++);
            DebugConsole.Instance.Set("debugCommandEvents", new[] { ping });
            var heard = new List<string>();
            var inputOut = new UnityEvent<string>();
            inputOut.AddListener(heard.Add);
            DebugConsole.Instance.Set("InputOut_UnityEvent", inputOut);

            // The quotes keep the two words one argument.
            Assert.Contains("\ntwo words\n", Boot.Type("echo \"two words\""));
            // ';' splits commands, names are case-insensitive, and words a command leaves run as the next command
            Assert.Contains("</color>\none\ntwo\nthree\n", Boot.Type("ECHO one; echo two echo three"));

            Boot.Type("ping now");                                          // the command event sees this very input
            Boot.Type("echo later");
            Assert.Equal(1, pings);
            Assert.Equal(new[] { "ping now" }, heard);                      // words that are no command go out to the game

            // Matching ignores case, and no other command begins with "time".
            Assert.Equal(new[] { "timescale" }, CommandManager.GetCommandMatches("TIME"));
            Assert.Contains(" - Print every gamepad button press", Boot.Type("dc_logButtons"));   // its usage finds its description
        }

        [Fact]
        public void ConsoleWindow_FromTheStart_BackquoteTypingHistoryTabKeyBindsAndClose()
        {
            // The mixervol check below relies on the first start's notice.
            SoloSceneTests.FirstStart();
            GameLogic.Ending = GameLogic.Endings.None;                      // as a new process starts
            Boot.Load(scene: "Selsarex");                                   // scene 0, as the start loads it
            var window = DebugConsole.Instance.DebugConsoleLogUI.gameObject;
            var input = window.GetComponentsInChildren<TMP_InputField>(true).Single(f => f.name == "(TMP) Debug Console Input");
            var logs = new List<string>();
            Application.LogCallback onLog = (text, stack, type) => logs.Add(text);
            Application.logMessageReceived += onLog;
            // The key is down for one frame, then up for one, so each press is seen once.
            void Press(Key key)
            {
                InputSystem.QueueDeltaStateEvent(Keyboard.current[key], 1f);
                Engine.Frame();
                InputSystem.QueueDeltaStateEvent(Keyboard.current[key], 0f);
                Engine.Frame();
            }
            string Enter(string line)                                       // typed into the field, then Enter
            {
                DebugConsole.ClearLog();
                // Typed as text events; one frame lets the field take them before Enter.
                foreach (char c in line) InputSystem.QueueTextEvent(Keyboard.current, c);
                Engine.Frame();
                Press(Key.Enter);
                return Boot.ConsoleText();
            }
            // The finally removes the log handler even when an assertion fails, so later tests'
            // logs stay out of this list.
            try
            {
                Press(Key.Backquote);
                Assert.True(window.activeSelf);
                Assert.Same(input.gameObject, EventSystem.current.currentSelectedGameObject);
                // the first start's notice mutes the game's sounds, the boosted group too (-80 dB, not NaN)
                Assert.Contains("\"sfxDiegeticBoosted.Volume\"</color>: <color=#B5CEA8>-80</color>dB", Enter("mixervol"));
                // Enter leaves the field empty.
                Assert.Equal("", input.text);

                var start = UnityEngine.Object.FindObjectsOfType<Button>(true).Single(b => b.name == "(Button) Start Game");
                // the title replaces the notice (whose waits are partly in real time, so the frames it takes vary); its
                // fade-in clears the EventSystem's selection each frame, but not the open console's
                Assert.True(Engine.RunUntil(() => start.gameObject.activeInHierarchy, 10000));
                // The console's selection must survive 50 more fade-in frames.
                Engine.Frames(50);
                Assert.Same(input.gameObject, EventSystem.current.currentSelectedGameObject);
                // Taken before the switch, since afterwards only the chosen camera is listed.
                var cameras = Camera.allCameras;
                Assert.Contains("<color=#FFFFFF>> camera 1</color>", Enter("camera 1"));
                Assert.Equal(new[] { cameras[1] }, Camera.allCameras);     // that camera alone, the main one
                Assert.Same(cameras[1], Camera.main);
                Assert.Contains("ERROR: Invalid camera index!", Enter("camera 99"));
                Assert.Same(cameras[1], Camera.main);
                Enter("camera 0");                                          // another after the first switch, then back
                Assert.Same(cameras[0], Camera.main);
                Enter("camera 1");
                Assert.Same(cameras[1], Camera.main);

                Enter("dc_logInputActions true");                           // the game's actions, as the player presses them
                InputSystem.QueueDeltaStateEvent(Keyboard.current[Key.E], 1f);   // held: they are logged 4 times a second of real time
                // Up to 20000 frames are allowed for the held key to be logged.
                Assert.True(Engine.RunUntil(() => logs.Any(l => l.Contains("Player/Use: <color=#B5CEA8>1</color>")), 20000));
                InputSystem.QueueDeltaStateEvent(Keyboard.current[Key.E], 0f);
                Press(Key.UpArrow);                                         // the last command again
                Assert.Equal("dc_logInputActions true", input.text);
                input.text = "times";
                Press(Key.Tab);                                             // completed
                Assert.Equal("timescale", input.text);

                // Emptied so the bind line starts from a clear field.
                input.text = "";
                // The quotes keep the bound command one argument.
                Enter("bind F1 \"echo bound\"");
                Press(Key.Backquote);                                       // closed
                Assert.False(window.activeSelf);
                DebugConsole.ClearLog();
                Press(Key.F1);                                              // binds wait while an input field is selected,
                Assert.DoesNotContain("\nbound\n", Boot.ConsoleText());
                InputSystem.QueueDeltaStateEvent(Mouse.current.leftButton, 1f);   // until a click in the game clears it
                Engine.Frame();
                InputSystem.QueueDeltaStateEvent(Mouse.current.leftButton, 0f);
                Press(Key.F1);
                Assert.Contains("\nbound\n", Boot.ConsoleText());
                // No exception may be logged in the whole session.
                Assert.DoesNotContain(logs, l => l.Contains("Exception"));
            }
            finally { Application.logMessageReceived -= onLog; }
        }

        [Fact]
        public void ConsoleWindow_BackquoteStillOpensItWhenScene0ComesBack()
        {
            Boot.Load(scene: "Selsarex");
            Boot.Type("map 0");                                             // as an ending's SceneLoadClean(0): a second console is built and goes
            Engine.Frames(2);
            InputSystem.QueueDeltaStateEvent(Keyboard.current[Key.Backquote], 1f);
            Engine.Frame();
            // The console left after the scene comes back still opens on backquote.
            Assert.True(DebugConsole.Instance.DebugConsoleLogUI.gameObject.activeSelf);
        }

        [Fact]
        public void Logging_PrefixesColoursFoldsRepeatsAndMutesTypes()
        {
            Boot.Load();
            var unityLog = new List<string>();
            Application.LogCallback onLog = (text, stack, type) => unityLog.Add(text);
            Application.logMessageReceived += onLog;
            try
            {
                DebugConsole.ClearLog();
                DebugConsole.Log<SFXSourcePool>("hello");
                DebugConsole.LogError("bad");
                // Three identical folded logs show as one line counted 3.
                for (int i = 0; i < 3; i++) DebugConsole.FoldedLog("again");
                string shown = Boot.ConsoleText();
                Assert.Contains("[<color=#4EC9B0>SFXSourcePool</color>] hello", shown);
                Assert.Contains("<color=#FF0000>bad</color>", shown);
                Assert.Contains("[<color=#B5CEA8>3</color>] again", shown);
                Assert.Single(shown.Split('\n'), l => l.EndsWith("again"));

                // false mutes logs tagged with that type; true lets them through again.
                Boot.Type("dc_muteType SFXSourcePool false");
                DebugConsole.Log<SFXSourcePool>("muted");
                Assert.DoesNotContain("muted", Boot.ConsoleText());
                Boot.Type("dc_muteType SFXSourcePool true");
                DebugConsole.Log<SFXSourcePool>("heard");
                Assert.Contains("heard", Boot.ConsoleText());

                EnumOps.ClearFlag(ref GameConfig.Flags, GameConfigFlags.DevConsole);   // console off: logs go nowhere
                unityLog.Clear();
                DebugConsole.Log("quiet");
                Assert.Empty(unityLog);
            }
            finally
            {
                Application.logMessageReceived -= onLog;
                // Turned back on even when an assertion fails, since GameConfig.Flags is static
                // and later tests expect the console.
                Boot.DevConsoleOn();
            }
        }

        [Fact]
        public void GameConfig_MetaDataFlagsVersionAndWindowMode()
        {
            // Both are set before Load, so GameConfig reads them at start.
            PlayerPrefs.SetInt("Screen.fullScreenMode", (int)FullScreenMode.Windowed);
            EnumOps.ClearFlag(ref GameConfig.Flags, GameConfigFlags.StartFirstTime);
            Boot.Load();
            var config = GameConfig.Instance;
            Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);  // the saved window mode, loaded on the first start
            Assert.Equal(1280, Screen.width);
            GameConfig.SetWindowMode((int)FullScreenMode.FullScreenWindow);
            // Setting the mode also saves it.
            Assert.Equal((int)FullScreenMode.FullScreenWindow, PlayerPrefs.GetInt("Screen.fullScreenMode"));

            config.SetMetaData("lives", "3");
            // A Vector3 is read back from "(x, y, z)" text.
            config.SetMetaData("spawn", "(1, 2.5, -3)");
            Assert.Equal(3, GameConfig.GetInt("lives", 0));
            Assert.Equal(7, GameConfig.GetInt("missing", 7));
            Assert.True(config.TryGetMetaData_Vector3("spawn", out var spawn));
            Assert.Equal(new Vector3(1, 2.5f, -3), spawn);
            // "lives_" is no key, so nothing is found.
            Assert.False(config.TryGetMetaData_Float("lives_", out _));

            Boot.Type("gcf FlagF true");
            Assert.True(GameConfig.Flags.IsFlagSet(GameConfigFlags.FlagF));
            // Flag names ignore case, and 0 counts as false.
            Boot.Type("gcf flagf 0");
            Assert.False(GameConfig.Flags.IsFlagSet(GameConfigFlags.FlagF));

            Boot.Type("gameversion 9.9");
            Assert.Equal("9.9", GameConfig.BuildVersion);
            EnumOps.ClearFlag(ref GameConfig.Flags, GameConfigFlags.DevConsole);
            Assert.Equal(Application.version, GameConfig.BuildVersion);   // the override holds only with the dev console on
            Boot.DevConsoleOn();
            // Puts the version back to the application's own.
            Boot.Type("gameversion " + Application.version);
            Assert.False(GameConfig.IsRunningOnSteamOS());

            // A second GameConfig leaves the first as the instance and is gone after a frame.
            new GameObject("second").AddComponent<GameConfig>();
            Engine.Frame();
            Assert.Same(config, GameConfig.Instance);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<GameConfig>());
        }

        [Fact]
        public void ForceInitializer_InitsFlaggedComponentsOnce()
        {
            AudioSFX Sfx()
            {
                var clip = AudioClip.Create("use", 4410, 1, 44100, false);
                // Unloaded, so the load that initialization does shows in loadState.
                clip.UnloadAudioData();
                return new AudioSFX { audioClip = clip, memoryOptions = AudioSFXMemoryOptions.Preload };
            }
            AudioSFX inScene = Sfx(), skipped = Sfx(), instantiated = Sfx();
            Boot.Load(() =>
            {
                new GameObject("lamp").AddComponent<GenericInteractable>().Set("use_sfxpath", inScene);
                // With forceInitialize off, this one is not initialized at load.
                new GameObject("door").AddComponent<GenericInteractable>().Set("use_sfxpath", skipped).Set("forceInitialize", false);
            });
            Assert.True(inScene.Initialized);
            Assert.Equal(AudioDataLoadState.Loaded, inScene.audioClip.loadState);
            Assert.False(skipped.Initialized);

            // The SFX sits on a child of the prefab; FInitUtils.Instantiate initializes it in the
            // copy.
            var prefab = Engine.Prefab("Crate", p => new GameObject("lid").AddComponent<AudioSFXSource>().Set("audioSFX", instantiated).transform.SetParent(p.transform));
            var copy = FInitUtils.Instantiate(prefab);
            Assert.True(copy.GetComponentInChildren<AudioSFXSource>().AudioSFX.Initialized);
        }
    }
}
