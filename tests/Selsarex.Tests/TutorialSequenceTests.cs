/*
 * Tests TutorialSequence outside its scene by building only the pieces each case needs: a
 * SoloTable table, a disabled sequence object, or a hand-built notification UI. Console commands
 * are typed through Boot. The victory test waits for the save file on disk and reads it back.
 * Reflection reaches the SaveData singleton, the buffered credit score and the tutorial flag's
 * property. Dispose resets the static event flags so that one test's cutscene state does not carry
 * into the next.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BraleDor;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.StandIn;
using UnityEngine.UI;
using ZaltaTix;
using Xunit;

namespace Selsarex.Tests
{
    /// <summary>003 TutorialSequence without the solo scene: the cutscene registry and its commands, the victory bookkeeping into SaveData, the title screen's notifications.</summary>
    public class TutorialSequenceTests : EngineTest
    {
        /// <summary>
        /// Setting this static field to null makes the next SaveData.Instance read the save again,
        /// which is how ReadBack sees what a new start would read.
        /// </summary>
        static readonly FieldInfo saveInstance = typeof(SaveData).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
        static readonly FieldInfo scoreBuffer = typeof(TutorialSequence).GetField("s_NotifUtilityCreditsScoreDepositBuffer", BindingFlags.NonPublic | BindingFlags.Static);
        /// <summary>
        /// FreshSave deletes this file, and ReadBackOnceSaved polls it.
        /// </summary>
        static string SavePath => Path.Combine(Application.persistentDataPath, "SaveData.json");

        /// <summary>Each title screen empties the buffered credit score (its notification shows it).</summary>
        static void TitleScreenShownScore() => ((System.Collections.IList)scoreBuffer.GetValue(null)).Clear();

        /// <summary>A new player's save (no file yet).</summary>
        static SaveData FreshSave()
        {
            // Deleting the file before re-reading gives the state of a first start.
            if (File.Exists(SavePath)) File.Delete(SavePath);
            return ReadBack();
        }

        /// <summary>Frames run until the save file (written on the thread pool) holds what _check asks for; then the save as the next start reads it.</summary>
        static SaveData ReadBackOnceSaved(System.Func<SaveData, bool> _check)
        {
            bool Saved()
            {
                // The file is parsed here directly, so the SaveData singleton is not changed while
                // waiting. A missing or half-written file throws and counts as not yet saved.
                try { var saved = Newtonsoft.Json.JsonConvert.DeserializeObject<SaveData>(File.ReadAllText(SavePath)); return saved != null && _check(saved); }
                catch (System.Exception) { return false; }   // not written yet, or being written
            }
            // The wait first runs up to 100 engine frames, then up to five seconds of real time;
            // the assert fails only if both run out.
            Assert.True(Engine.RunUntil(Saved, 100) || System.Threading.SpinWait.SpinUntil(Saved, 5000));   // a busy machine's thread pool may write later than 100 frames
            // Once the file matches, the singleton is loaded again from it.
            return ReadBack();
        }

        /// <summary>The save as the next start reads it from its file.</summary>
        static SaveData ReadBack()
        {
            saveInstance.SetValue(null, null);
            return SaveData.Instance;
        }

        /// <summary>The sequence object as the solo scene holds it, awake; disabled so that Start does not run the title screen, which needs the scene.</summary>
        static TutorialSequence Sequence()
        {
            TutorialSequence ts;
            using (Engine.DeferAwake())
            {
                ts = new GameObject("TutorialSequence").AddComponent<TutorialSequence>();
                // enabled is set inside the deferred scope, before Awake fires at its end, so
                // Awake still registers the cutscenes but Start never runs.
                ts.enabled = false;
            }
            return ts;
        }

        public override void Dispose()
        {
            base.Dispose();
            // Static flags outlive each test, so both are reset here; TutorialPassed is a property
            // and is written through reflection.
            TutorialSequence.s_EventFlag_PlayerDefeatDialogue = false;
            typeof(TutorialSequence).GetProperty(nameof(TutorialSequence.s_EventFlag_TutorialPassed)).SetValue(null, false);
        }

        [Fact]
        public void Cutscenes_AreRegisteredAtAwake_AndCutscnPlayRunsOneByIndex()
        {
            // The table is built first so the defeat sequence finds a GameLogic to end.
            var game = SoloTable.Table();
            var ts = Sequence();
            // cutscn_play with no index prints its usage and the names of the registered
            // cutscenes.
            string list = Boot.Type("cutscn_play");
            Assert.Contains("Usage: <color=#FFFFFF>cutscn_play <index>", list);
            foreach (string name in new[] { "Event_PlayerVictory", "Event_PlayerDefeat", "Event_LowBattery", "Event_SpyglassOnHost", "Event_ShopDeck" })
                Assert.Contains(name, list);
            // Index 9 is past the registered cutscenes, and x is not a number.
            Assert.Contains("out of bounds", Boot.Type("cutscn_play 9"));
            Assert.Contains("Invalid cutscene index", Boot.Type("cutscn_play x"));

            // The registry keys are lower case; the index comes from their order, the same order
            // the command counts in.
            int defeat = TutorialSequence.Cutscenes.Keys.ToList().IndexOf("event_playerdefeat");
            Boot.Type("cutscn_play " + defeat);                              // the defeat sequence starts (and stops where it needs the scene)
            // Starting the defeat sequence sets the game as over and marks a sequence as ongoing.
            Assert.True(game.GameSet && ts.AnyOngoingSequence);
            Assert.True(TutorialSequence.s_EventFlag_PlayerDefeatDialogue);    // played once: the next defeat is the quick one
            Assert.Contains("s_EventFlag_PlayerDefeatDialogue: <color=#569CD6>True", Boot.Type("cutscn_flags"));
            // Clearing resets the defeat flag to false.
            Assert.Contains("Cutscene flags cleared.", Boot.Type("cutscn_flags clear"));
            Assert.False(TutorialSequence.s_EventFlag_PlayerDefeatDialogue);
        }

        [Fact]
        public void StoryCommands_SetTheOpeningFlags_OrSayThereIsNoSequence()
        {
            Boot.Load();
            // With no TutorialSequence created yet, the story commands have no instance to set.
            Assert.Contains("No instance assigned", Boot.Type("story_noWelcome true"));
            Sequence();
            // "1" is read as true, and the tutorial flag follows.
            Assert.Contains("story_skipopening set to <color=#569CD6>True", Boot.Type("story_skipopening 1"));
            Assert.True(TutorialSequence.s_EventFlag_TutorialPassed);          // the veteran's opening
            // With no value given, the command prints its current setting.
            Assert.Contains("\"story_skipopening\" = \"<color=#569CD6>True", Boot.Type("story_skipopening"));
            Assert.Contains("story_noWelcome set to <color=#569CD6>True", Boot.Type("story_noWelcome true"));
            Assert.Contains("d_noWelcome: <color=#569CD6>True", Boot.Type("cutscn_flags"));
            Boot.Type("story_noWelcome maybe");                                // not a bool: back to the default
            Assert.Contains("d_noWelcome: <color=#569CD6>False", Boot.Type("cutscn_flags"));
        }

        [Fact]
        public void Victory_RecordsTheGameAndCreditsByDifficulty_InTheSaveFile()
        {
            var game = SoloTable.Table();
            game.Setup();
            // Player 1 holds a hatchet, which adds 1 to the credit score on Normal.
            game.TryGiveUtilityToPlayer(UtilityType.Hatchet, 1, out _);
            var save = FreshSave();
            var ts = Sequence();

            game.SetCurrentDifficulty((int)GameLogic.Difficulty.Fair);
            ts.PlayerVictory_Sequence();
            // On Fair the win is counted, but no credits are paid.
            save = ReadBackOnceSaved(x => x.Solo_Fair_GamesTaken == 1);
            Assert.Equal(0, save.UtilityCredits);

            // The buffer is emptied here as a title screen would, so the next win's score starts
            // from zero.
            TitleScreenShownScore();
            game.SetCurrentDifficulty((int)GameLogic.Difficulty.Normal);
            ts.PlayerVictory_Sequence();
            Assert.Equal(1 + 28, TutorialSequence.GetUtilityCreditScore());  // the held utility and the player's 28 unburned cards
            save = ReadBackOnceSaved(x => x.Solo_Normal_GamesTaken == 1);
            // Starting from 0, the 29 credits from the Normal win give 29.
            Assert.Equal(29, save.UtilityCredits);

            TitleScreenShownScore();
            // Set to true in memory so the test can see the Pity win reset it.
            save.NotifShown_PityModeLevelIncrease = true;
            game.SetCurrentDifficulty((int)GameLogic.Difficulty.Pity);
            ts.PlayerVictory_Sequence();
            save = ReadBackOnceSaved(x => x.Solo_Pity_GamesTaken == 1);
            // The Pity win scores 29 again: its best games is 1, its best credits is 29, and the
            // total is 29 + 29 = 58.
            Assert.Equal((1, 29, 58), (save.Solo_Pity_GamesTaken_BEST, save.Solo_Pity_CreditsEarned_BEST, save.UtilityCredits));
            Assert.False(save.NotifShown_PityModeLevelIncrease);              // the title screen tells the new level
            // The earlier Fair and Normal counts are kept.
            Assert.Equal((1, 1), (save.Solo_Fair_GamesTaken, save.Solo_Normal_GamesTaken));
        }

        [Fact]
        public void TitleScreen_ShowsTheNotificationsTheSaveCallsFor_OnceEach()
        {
            Boot.Load();
            var save = FreshSave();
            // These in-memory fields are what the notification check reads. Because the
            // credit-score notice is already marked shown, only the three expected messages
            // appear.
            save.Solo_Normal_GamesTaken = 1;
            save.Solo_RejectedFinalDeal = true;
            save.Solo_Pity_GamesTaken = 3;
            save.NotifShown_UtilityCreditsScore = true;

            using (Engine.DeferAwake())
            {
                // A disabled NewPlayerController, with its blackout image under its own canvas, is
                // forced in as the singleton before the checks run.
                var player = new GameObject("Player").AddComponent<NewPlayerController>();
                player.enabled = false;
                var blackout = new GameObject("Blackout").AddComponent<Image>();
                blackout.transform.SetParent(new GameObject("Blackout Canvas").transform);
                player.Set("img_Blackout", blackout);
                player.ForceSetSingleton();
            }
            var screen = new GameObject("Notification");
            var panel = new GameObject("Panel");
            panel.transform.SetParent(screen.transform);
            var message = new GameObject("Message").AddComponent<TextMeshProUGUI>();
            message.transform.SetParent(panel.transform);
            var prompt = new GameObject("Prompt").AddComponent<TextMeshProUGUI>();
            var glyphs = ScriptableObject.CreateInstance<InputActionGlyphsTable>().Set("inputGlyphInjectionCommands", new[] { "InputGlyph.Use" });
            glyphs.InputDeviceGlyphs["Use.Keyboard"] = "[E]";
            // A zero buffer and a 0.1 s fade keep each notification to a few frames; the second
            // background is among those the notification may pick.
            var notification = screen.AddComponent<UINotification>()
                .Set("sfxSrcNotification", new GameObject("Sfx").AddComponent<AudioSFXSource>().Set("audioSFX", new AudioSFX { audioClip = AudioClip.Create("stab", 4410, 1, 44100, false) })).Set("tmpNotification", message)
                .Set("tmpInputPrompt", prompt).Set("imgBlackout", new GameObject("Fade").AddComponent<Image>()).Set("inputActionGlyphsTable", glyphs)
                .Set("uiScoreCounter", new GameObject("Counter").AddComponent<UIScoreCounter>()).Set("backgrounds", new[] { new GameObject("Plain"), new GameObject("Red") }).Set("bufferSec", 0f).Set("fadeSec", 0.1f);
            // devilsDenEnabled must be true for the Devil's Den message to be shown.
            var ts = Sequence().Set("uiNotification", notification).Set("devilsDenEnabled", true);

            List<string> Shown()
            {
                var shown = new List<string>();
                bool done = false;
                // The text is cleared first so that a message left over from the last call is not
                // recorded again.
                message.text = "";
                System.Collections.IEnumerator Check() { yield return ts.CheckSteamInvite(); yield return ts.CheckNotifications(); done = true; }   // as the title screen starts (no Steam invite here)
                ts.StartCoroutine(Check());
                Assert.True(Engine.RunUntil(() =>
                {
                    // Enter is pressed only when a new message and its prompt are visible, and
                    // released on every other frame, so each press starts from a released key.
                    if (prompt.gameObject.activeInHierarchy && message.text != "" && message.text != shown.LastOrDefault())
                    {
                        shown.Add(message.text);
                        InputSystem.QueueDeltaStateEvent(Keyboard.current.enterKey, 1f);
                    }
                    else InputSystem.QueueDeltaStateEvent(Keyboard.current.enterKey, 0f);
                    // The loop ends once both coroutines have finished, within 2000 frames.
                    return done;
                }, 2000));
                return shown;
            }

            // The messages must come in this order, one Enter press each.
            Assert.Equal(new[]
            {
                "<color=#FF0000>PITY MODE</color> is now available.",
                "<color=#9900ff>DEVIL'S DEN</color> is now available.",
                "<color=#FF0000>PITY MODE</color> level is now increased: <color=#FF0000>3%</color>",
            }, Shown());
            // Each notification marks its flag in the save once it has been shown.
            Assert.True(save.NotifShown_PityModeUnlocked && save.NotifShown_DevilsDenUnlocked && save.NotifShown_PityModeLevelIncrease);
            Assert.Empty(Shown());                                           // each is shown once
        }
    }
}
