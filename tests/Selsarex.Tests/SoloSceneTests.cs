using System.Linq;
using BraleDor;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using ZaltaTix;
using Xunit;

namespace Selsarex.Tests
{
    /// <summary>003 through the solo scene the start builds (build index 0): title screen, round against the Host, endings.</summary>
    public class SoloSceneTests : EngineTest
    {
        public SoloSceneTests() => FirstStart();

        /// <summary>A first start: no saved progress (the file is removed and the loaded copy forgotten).</summary>
        internal static void FirstStart()
        {
            System.IO.File.Delete(System.IO.Path.Combine(Application.persistentDataPath, "SaveData.json"));
            typeof(SaveData).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            TutorialSequence.s_EventFlag_PlayerDefeatDialogue = false;   // as a new process has it: the first defeat brings the fireman mask
        }

        /// <summary>Loads scene 0 as the start does and runs until the title screen shows (past the first start's notifications).</summary>
        static TutorialSequence Title()
        {
            GameLogic.Ending = GameLogic.Endings.None;   // as a new process starts
            Boot.Load();
            SceneManager.LoadScene(0);
            Assert.True(RunPressing(() => { System.Threading.Thread.Sleep(2); return TitleButton("Start Game")?.gameObject.activeInHierarchy == true; }, 3000),
                RunningCoroutines());   // frames at a player's pace: the first start's notification waits on the wall clock (UINotification's bufferSec)
            return TutorialSequence.Instance;
        }

        /// <summary>Runs frames until the condition holds, the player pressing Use (E) every second (continuing prompts and dialogue).</summary>
        static bool RunPressing(System.Func<bool> _condition, int _maxFrames) => Engine.RunUntil(() =>
        {
            if (Time.frameCount % 25 == 0) InputSystem.QueueDeltaStateEvent(Keyboard.current[Key.E], Time.frameCount % 50 == 0 ? 1f : 0f);
            return _condition();
        }, _maxFrames);

        static string RunningCoroutines()
        {
            var list = (System.Collections.IList)typeof(Engine).GetField("coroutines", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            var sb = new System.Text.StringBuilder();
            foreach (var c in list)
            {
                var t = c.GetType(); var f = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                var stack = (System.Collections.IEnumerable)t.GetField("stack", f).GetValue(c);
                sb.Append($"[{t.GetField("owner", f).GetValue(c)} {t.GetField("done", f).GetValue(c)} {t.GetField("waitingOn", f).GetValue(c)}: ");
                foreach (var e in stack) sb.Append(e.GetType().Name + "@" + e.GetType().GetField("<>1__state", f | System.Reflection.BindingFlags.Public)?.GetValue(e) + " < ");
                sb.Append("] ");
            }
            return Application.persistentDataPath + " " + sb.ToString();
        }

        /// <summary>Once the player has input, the player points the cursor at _target and presses Use (E) (the Use action, raycast from the player's camera).</summary>
        static void Click(Component _target)
        {
            Assert.True(Engine.RunUntil(() => NewPlayerController.Instance.InputAllowed, 500), "no input");
            NewPlayerController.Instance.SetCursorToWorldPoint(_target.transform.position);
            PressUse();
        }

        /// <summary>The player presses Use (E) and lets go.</summary>
        static void PressUse()
        {
            InputSystem.QueueDeltaStateEvent(Keyboard.current[Key.E], 0f);
            Engine.Frame();
            InputSystem.QueueDeltaStateEvent(Keyboard.current[Key.E], 1f);
            Engine.Frame();
            InputSystem.QueueDeltaStateEvent(Keyboard.current[Key.E], 0f);
            Engine.Frame();
        }

        /// <summary>Once the player has input and the on-screen arrows show, the player presses the arrow key (Move) until the camera
        /// heads for _station, then lets it get there.</summary>
        static void Turn(Key _arrow, string _station)
        {
            for (int i = 0; i < 3 && NewPlayerController.Instance.CurrentRefCamera?.name != _station; i++)
            {
                Assert.True(Engine.RunUntil(() => NewPlayerController.Instance.InputAllowed && TitleButton("Nav Right").gameObject.activeInHierarchy, 500), "no navigation");
                InputSystem.QueueDeltaStateEvent(Keyboard.current[_arrow], 1f);
                Engine.Frame();
                InputSystem.QueueDeltaStateEvent(Keyboard.current[_arrow], 0f);
                Engine.Frame();
            }
            Assert.Equal(_station, NewPlayerController.Instance.CurrentRefCamera.name);
            Engine.Frames(GameLogic.Instance.CameraLookAwaitTicks);
        }

        /// <summary>From the title: starts the game, takes the deck the lift brings and throws it in the bin (the tutorial's short way), the Host deals.</summary>
        static GameLogic DealtRound()
        {
            Title();
            Random.InitState(0);   // the same deal every run (the title's notice waits on the wall clock, so the frames before it vary)
            OnlineSceneTests.Press(TitleButton("Start Game"));
            var lift = GameLogic.Instance.GetPlayerNumberUtilityShelf(1).UtilityLiftRef;
            Assert.True(RunPressing(() => lift.ShelfSlot.StoredUtility != null && NewPlayerController.Instance.InputAllowed, 5000), RunningCoroutines());
            Click(lift.ShelfSlot.StoredUtility);
            Assert.True(Engine.RunUntil(() => Utility.HeldUtility != null, 300), RunningCoroutines());
            Assert.Equal(UtilityType.X_Deck, Utility.HeldUtility.UtilityType);
            var bin = Object.FindObjectsOfType<GenericInteractable>().First(g => g.Desc == "DISCARD UTILITY");
            Click(bin);
            Assert.True(RunPressing(() => GameLogic.Instance.FieldCards.Length == 49, 5000), RunningCoroutines());
            return GameLogic.Instance;
        }

        static Button TitleButton(string _name) => Object.FindObjectsOfType<Button>(true).FirstOrDefault(b => b.name == "(Button) " + _name);

        [Fact]
        public void TitleScreen_Multiplayer_FadesOut_ThenTheNextSceneLoads()
        {
            Title();
            OnlineSceneTests.Press(TitleButton("Multiplayer"));
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 1, 1000), RunningCoroutines());   // where the online scenes begin
        }

        [Fact]
        public void TitleScreen_ExitButtonQuits()
        {
            Title();
            Assert.NotNull(GameLogic.Instance.GetPlayerNumberUtilityShelf(2).Lockers[0, 0]);   // the table behind the title is set
            OnlineSceneTests.Press(TitleButton("Exit Game"));
            Engine.Frame();
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void ConsoleCommands_OnTheDealtTable()
        {
            var game = DealtRound();
            Assert.True(RunPressing(() => game.CurrentTurnPlayerNumber == 1 && NewPlayerController.Instance.InputAllowed, 3000), RunningCoroutines());
            Assert.Contains("Gave P2 utility: Hatchet", Boot.Type("give 2 hatchet"));
            Assert.Equal(UtilityType.Hatchet, game.GetPlayerNumberUtilityShelf(2).Lockers[0, 0].StoredUtility.UtilityType);

            Boot.Type("hold spyglass");
            Assert.True(Engine.RunUntil(() => Utility.HeldUtility?.UtilityType == UtilityType.Spyglass, 200));
            Assert.Contains("Spyglass.allowStorage set to <color=#569CD6>False</color>", Boot.Type("ut_allowStorage false"));
            Assert.Contains("Spyglass.allowDiscard set to <color=#569CD6>False</color>", Boot.Type("ut_allowDiscard false"));
            Assert.Contains("Discarded held utility: Spyglass", Boot.Type("discard"));
            Assert.True(Engine.RunUntil(() => Utility.HeldUtility == null, 10));
            Assert.Contains("set to <color=#569CD6>True</color>", Boot.Type("smoothcam true"));
            Assert.Contains("\"ai_showmemory\"</color> <color=#B5CEA8>2</color> set to", Boot.Type("ai_showmemory 2 true"));
            Assert.Contains("\"ai_showscore\"</color> <color=#B5CEA8>2</color> set to", Boot.Type("ai_showscore 2 true"));

            var lift = game.GetPlayerNumberUtilityShelf(1).UtilityLiftRef;
            Assert.Contains("Calling delivery routine... (amount:<color=#B5CEA8>1</color>)", Boot.Type("delivery 1"));
            Assert.True(Engine.RunUntil(() => lift.IsPresent && lift.ShelfSlot.StoredUtility != null, 1000), RunningCoroutines());   // the lift brings a utility
        }

        [Fact]
        public void StartGame_TheTitleGoes_TheDeckIsThrownAway_HostDealsTheBoard()
        {
            DealtRound();
            Assert.DoesNotContain(new[] { "Start Game", "Multiplayer", "Exit Game", "??? (1)" }, b => TitleButton(b).gameObject.activeInHierarchy);   // the title's buttons gone
            Assert.True(GameLogic.Instance.FieldCards[6, 3].IsVictoryCard() && GameLogic.Instance.FieldCards[0, 3].IsGameOverCard());
            var lift = GameLogic.Instance.GetPlayerNumberUtilityShelf(1).UtilityLiftRef;
            Assert.True(Engine.RunUntil(() => !lift.IsPresent, 1000), RunningCoroutines());
            Assert.Equal(lift.GetPositionClosed(), lift.transform.localPosition);   // the emptied lift went back down its own shaft
        }

        [Fact]
        public void Player_FlipsABlankThroughInput_Stands_ThenTheHostTakesItsTurn()
        {
            var game = DealtRound();
            Assert.True(RunPressing(() => game.CurrentTurnPlayerNumber == 1 && NewPlayerController.Instance.InputAllowed, 3000), RunningCoroutines());
            var card = game.GetAvailableFieldCards()[0];
            card.SetAcreEvent(AcreCard.AcreEvents.Nothing);
            Click(card);
            Assert.True(Engine.RunUntil(() => game.MostRecentCardFlipped == card, 500), RunningCoroutines());
            var stand = card.transform.Find("(GenericInteractable) Stand (1)").GetComponent<GenericInteractable>();
            Assert.True(Engine.RunUntil(() => stand.State == UseState.Ready, 500), RunningCoroutines());   // a blank: double down or stand?
            Click(stand);
            Assert.True(Engine.RunUntil(() => game.CurrentTurnPlayerNumber == 2, 1000), RunningCoroutines());
            Assert.True(Engine.RunUntil(() => MusicManager.Instance.MusicAudioSource.isPlaying, 100), RunningCoroutines());   // the game's music starts with the turn,
            Assert.Equal(0, MusicManager.Instance.GetQueueLength());   // queued once
            Assert.True(Engine.RunUntil(() => game.MostRecentCardFlipped != card, 3000), RunningCoroutines());
            Assert.True(game.MostRecentCardFlipped.IsOwnedByPlayerNumber(2) || game.MostRecentCardFlipped.IsMutualCard);
        }

        /// <summary>A win by play: the Host's cards burned down to its tower, the player flips a blank and stands; the Host, left with its
        /// tower alone, flips it; the victory sequence follows by itself.</summary>
        [Fact]
        public void Victory_TheHostFlipsItsTower_TheWinIsSaved_TheKeyOpensTheExit_TheVictoryTitleShows() => WinByPlay(DealtRound());

        /// <summary>A pity game won by play after a pity delivery (the utility floats out of the lift into the player's hand): the lift's locker still gives up the key;
        /// the pity victory card leads back to the plain title (only the normal one sets the victory ending).</summary>
        [Fact]
        public void Victory_OnPity_AfterAPityDelivery_TheWinIsSaved_TheKeyOpensTheExit_TheTitleComesBack()
        {
            var game = PityRound();
            FlipAndStand(game.GetAvailableFieldCards()[0], AcreCard.AcreEvents.FoundUtility);
            Assert.True(Engine.RunUntil(() => Utility.HeldUtility != null && NewPlayerController.Instance.InputAllowed, 1000), RunningCoroutines());
            Engine.Frames(game.CameraLookAwaitTicks);   // the camera at the shelf
            var locker = game.GetPlayerNumberUtilityShelf(1).Lockers.Cast<ShelfSlot>().OrderBy(l => l.transform.position.x).Last();   // one the open lift does not hide
            Click(locker);
            Assert.True(Engine.RunUntil(() => locker.StoredUtility != null && Utility.HeldUtility == null, 500), RunningCoroutines());
            WinByPlay(game, false);
        }

        /// <summary>The player flips the card, its event set to _event, and stands on it.</summary>
        static void FlipAndStand(AcreCard _card, AcreCard.AcreEvents _event)
        {
            _card.SetAcreEvent(_event);
            Click(_card);
            var stand = _card.transform.Find("(GenericInteractable) Stand (1)").GetComponent<GenericInteractable>();
            Assert.True(Engine.RunUntil(() => stand.State == UseState.Ready, 500), RunningCoroutines());
            Click(stand);
        }

        /// <summary>From the player's turn of a dealt round, the win by play through to the title (with _victoryTitle, the victory title) and the saved win.</summary>
        static void WinByPlay(GameLogic game, bool _victoryTitle = true)
        {
            int won = SaveData.Instance.Solo_Fair_GamesTaken + SaveData.Instance.Solo_Normal_GamesTaken + SaveData.Instance.Solo_Pity_GamesTaken;
            Assert.True(RunPressing(() => game.CurrentTurnPlayerNumber == 1 && NewPlayerController.Instance.InputAllowed, 3000), RunningCoroutines());
            foreach (var locker in game.GetPlayerNumberUtilityShelf(2).Lockers) locker.RemoveStoredUtility();   // the Host plays a card
            foreach (var card in game.GetFieldCardsWithinDomainOfPlayer(2).Where(c => !c.IsTowerCard && !c.IsOnFire).ToArray())
            {
                card.SetAcreEvent(AcreCard.AcreEvents.Null);   // flipped to burn, its effect aside
                card.Flip();
            }
            Engine.Frames(100);
            FlipAndStand(game.GetAvailableFieldCards()[0], AcreCard.AcreEvents.Nothing);
            Assert.True(RunPressing(() => game.GameSet, 3000), RunningCoroutines());   // the Host flips its tower
            Assert.True(game.FieldCards[6, 3].IsOnFire);
            var lift = game.GetPlayerNumberUtilityShelf(1).UtilityLiftRef;
            Assert.True(RunPressing(() => lift.IsPresent && lift.ShelfSlot.StoredUtility != null, 5000), RunningCoroutines());
            Assert.Equal(UtilityType.X_Key, lift.ShelfSlot.StoredUtility.UtilityType);   // the key to the exit door
            Click(lift.ShelfSlot.StoredUtility);
            Assert.True(Engine.RunUntil(() => Utility.HeldUtility?.UtilityType == UtilityType.X_Key, 500), RunningCoroutines());
            Turn(Key.RightArrow, "Exit Camera");
            Click(GameObject.Find("Exit Door").transform);
            Assert.True(Engine.RunUntil(() => GameLogic.Instance != game && GameLogic.Instance != null, 5000), RunningCoroutines());   // scene 0 again
            Assert.True(RunPressing(() => TitleButton("Start Game").gameObject.activeInHierarchy, 20000), RunningCoroutines());   // the title again,
            Assert.Equal(_victoryTitle, GameObject.Find("Title Screen Victory Set Piece(Clone)")?.activeInHierarchy == true);   // the victory title after a normal game

            typeof(SaveData).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            Assert.Equal(won + 1, SaveData.Instance.Solo_Fair_GamesTaken + SaveData.Instance.Solo_Normal_GamesTaken + SaveData.Instance.Solo_Pity_GamesTaken);   // read back from the file, as the next start does
        }

        [Fact]
        public void Host_TakesItsTurn_OnEachDifficulty()
        {
            var game = DealtRound();
            var host = game.AIPlayers[1];
            for (int preset = 0; preset < 3; preset++)
            {
                Assert.True(RunPressing(() => game.CurrentTurnPlayerNumber == 1 && NewPlayerController.Instance.InputAllowed, 3000), RunningCoroutines());
                host.SetDifficultyPreset(preset);
                foreach (var locker in game.GetPlayerNumberUtilityShelf(2).Lockers) locker.RemoveStoredUtility();   // the card choice, not the Host's utilities
                var before = game.MostRecentCardFlipped;
                game.NextTurn();   // the player passes: the Host's turn
                Assert.True(Engine.RunUntil(() => game.MostRecentCardFlipped != before && game.MostRecentCardFlipped.IsOwnedByPlayerNumber(2), 3000), $"{preset} " + RunningCoroutines());
            }
        }

        [Fact]
        public void HoldingStart_RestartsTheGame()
        {
            var game = DealtRound();
            Assert.True(RunPressing(() => game.CurrentTurnPlayerNumber == 1 && NewPlayerController.Instance.InputAllowed, 3000), RunningCoroutines());
            InputSystem.QueueDeltaStateEvent(Keyboard.current[Key.Escape], 1f);
            Assert.True(Engine.RunUntil(() => GameLogic.Instance != game && GameLogic.Instance != null, 500), RunningCoroutines());   // scene 0 again
        }

        [Fact]
        public void LockedDoor_ThePlayerLooksAtItsHandle_ThenBackAtTheExit()
        {
            var game = DealtRound();
            Assert.True(RunPressing(() => game.CurrentTurnPlayerNumber == 1 && NewPlayerController.Instance.InputAllowed, 3000), RunningCoroutines());
            Turn(Key.RightArrow, "Exit Camera");
            var handle = GameObject.Find("Exit Door").transform.Find("Handle");
            Click(handle.parent);
            Assert.True(Engine.RunUntil(() => Vector3.Distance(NewPlayerController.Instance.transform.position, handle.position + new Vector3(0, 0.5f, 2)) < 0.1f, 200));
            Assert.False(NewPlayerController.Instance.InputAllowed);
            Assert.True(Engine.RunUntil(() => NewPlayerController.Instance.InputAllowed, 500));   // the gag over, back at the exit
        }

        [Fact]
        public void Player_TurnsTheViewByTheOnScreenArrows()
        {
            var game = DealtRound();
            Assert.True(RunPressing(() => game.CurrentTurnPlayerNumber == 1 && NewPlayerController.Instance.InputAllowed, 3000), RunningCoroutines());
            foreach (var (arrow, station) in new[] { ("Nav Left", "Utility Shelf Camera"), ("Nav Right", "Field Camera"), ("Nav Right", "Exit Camera") })
            {
                Assert.True(Engine.RunUntil(() => TitleButton(arrow).gameObject.activeInHierarchy, 100), "no navigation");   // shown again after the turn
                OnlineSceneTests.Press(TitleButton(arrow));
                Assert.Equal(station, NewPlayerController.Instance.CurrentRefCamera.name);
            }
            Engine.Frames(game.CameraLookAwaitTicks);
            Assert.True(Vector3.Distance(NewPlayerController.Instance.transform.position, GameObject.Find("Exit Camera").transform.position) < 0.1f);
        }

        [Fact]
        public void Player_AimsAtACardWithTheGamepadStick_ThenUsesIt()
        {
            var game = DealtRound();
            Assert.True(RunPressing(() => game.CurrentTurnPlayerNumber == 1 && NewPlayerController.Instance.InputAllowed, 3000), RunningCoroutines());
            var card = game.GetAvailableFieldCards()[0];
            card.SetAcreEvent(AcreCard.AcreEvents.Nothing);
            NewPlayerController.Instance.SetCursorToWorldPoint(card.transform.position + new Vector3(-0.3f, 0, 0));   // just left of the card
            var gamepad = InputSystem.AddDevice<Gamepad>();
            InputSystem.QueueDeltaStateEvent(gamepad.leftStick, new Vector2(1, 0));
            Engine.Frame();
            InputSystem.QueueDeltaStateEvent(gamepad.leftStick, Vector2.zero);
            Engine.Frames(2);
            Assert.Same(card.gameObject, GamepadNav.currentFocus?.gameObject);   // the focus, and the cursor with it, on the card
            PressUse();
            Assert.True(Engine.RunUntil(() => game.MostRecentCardFlipped == card, 500), RunningCoroutines());
        }

        [Fact]
        public void HeldUtility_StoredInALockerByClick_ThenTakenBack()
        {
            var game = DealtRound();
            Assert.True(RunPressing(() => game.CurrentTurnPlayerNumber == 1 && NewPlayerController.Instance.InputAllowed, 3000), RunningCoroutines());
            Boot.Type("hold hatchet");
            Assert.True(Engine.RunUntil(() => Utility.HeldUtility?.UtilityType == UtilityType.Hatchet, 200));
            var locker = game.GetPlayerNumberUtilityShelf(1).Lockers[0, 0];
            Turn(Key.LeftArrow, "Utility Shelf Camera");
            Click(locker);
            Assert.True(Engine.RunUntil(() => locker.StoredUtility?.UtilityType == UtilityType.Hatchet && Utility.HeldUtility == null, 500), RunningCoroutines());
            Assert.True(Engine.RunUntil(() => locker.State == UseState.Ready, 100));   // its door shut
            Click(locker);
            Assert.True(Engine.RunUntil(() => Utility.HeldUtility?.UtilityType == UtilityType.Hatchet && locker.StoredUtility == null, 500), RunningCoroutines());
        }

        [Fact]
        public void Host_UsesItsSpyglass_ThenItsTurnGoesOn()
        {
            var game = DealtRound();
            Assert.True(RunPressing(() => game.CurrentTurnPlayerNumber == 1 && NewPlayerController.Instance.InputAllowed, 3000), RunningCoroutines());
            Boot.Type("give 1 crowbar");   // a crowbar the player could steal with: the Host peeks at any hidden card
            Boot.Type("give 2 spyglass");
            var locker = game.GetPlayerNumberUtilityShelf(2).Lockers[0, 0];
            var before = game.MostRecentCardFlipped;
            game.NextTurn();   // the player passes: the Host's turn
            Assert.True(Engine.RunUntil(() => locker.StoredUtility == null, 1000), RunningCoroutines());
            Assert.True(Engine.RunUntil(() => game.MostRecentCardFlipped != before && game.MostRecentCardFlipped.IsOwnedByPlayerNumber(2), 3000), RunningCoroutines());   // the peek over, it flips
        }

        [Fact]
        public void Player_PeeksAtACardWithTheSpyglass()
        {
            var game = DealtRound();
            Assert.True(RunPressing(() => game.CurrentTurnPlayerNumber == 1 && NewPlayerController.Instance.InputAllowed, 3000), RunningCoroutines());
            Boot.Type("hold spyglass");
            Assert.True(Engine.RunUntil(() => Utility.HeldUtility?.UtilityType == UtilityType.Spyglass, 200));
            var card = game.GetAvailableFieldCards()[0];
            Click(card);
            Assert.True(Engine.RunUntil(() => card.IsPeering, 300), RunningCoroutines());
            Assert.True(Engine.RunUntil(() => !card.IsPeering && Utility.HeldUtility == null && NewPlayerController.Instance.InputAllowed, 1000), RunningCoroutines());
            Assert.Equal(1, game.CurrentTurnPlayerNumber);   // a peek, not a flip: still the player's turn
        }

        [Fact]
        public void Player_StrikesACardWithTheHatchet()
        {
            var game = DealtRound();
            Assert.True(RunPressing(() => game.CurrentTurnPlayerNumber == 1 && NewPlayerController.Instance.InputAllowed, 3000), RunningCoroutines());
            Boot.Type("hold hatchet");
            Assert.True(Engine.RunUntil(() => Utility.HeldUtility?.UtilityType == UtilityType.Hatchet, 200));
            var card = game.GetAvailableFieldCards()[0];
            Click(card);
            Assert.True(Engine.RunUntil(() => card.StruckByHatchet && Utility.HeldUtility == null, 1500), RunningCoroutines());
        }

        /// <summary>The player's defeat in a dealt round: the lift brings the fireman mask, the player takes it and hears the Host's offer.</summary>
        static GameLogic DefeatMaskHeld()
        {
            var game = DealtRound();
            Boot.Type("cutscn_play 4");   // Event_PlayerDefeat, as the player's tower card calls it
            var lift = game.GetPlayerNumberUtilityShelf(1).UtilityLiftRef;
            Assert.True(RunPressing(() => lift.IsPresent && lift.ShelfSlot.StoredUtility != null, 8000), RunningCoroutines());
            Click(lift.ShelfSlot.StoredUtility);
            Assert.True(Engine.RunUntil(() => Utility.HeldUtility?.UtilityType == UtilityType.X_FiremanMask, 500), RunningCoroutines());
            Assert.True(RunPressing(() => NewPlayerController.Instance.InputAllowed, 3000), RunningCoroutines());   // the Host's offer told
            return game;
        }

        [Fact]
        public void Defeat_TheLiftBringsTheFiremanMask_RefusedInTheBin_TheGameStartsAgain()
        {
            var game = DefeatMaskHeld();
            Click(Object.FindObjectsOfType<GenericInteractable>().First(g => g.Desc == "DISCARD UTILITY"));   // the player refuses the mask
            Assert.True(RunPressing(() => GameLogic.Instance != game && GameLogic.Instance != null, 20000), $"{GameLogic.Ending} " + RunningCoroutines());   // scene 0 again
            Assert.Equal(GameLogic.Endings.Defeat_Refuse, GameLogic.Ending);
        }

        [Fact]
        public void Player_SetsACardOnFire_ThenPutsItOutWithWater()
        {
            var game = DealtRound();
            Assert.True(RunPressing(() => game.CurrentTurnPlayerNumber == 1 && NewPlayerController.Instance.InputAllowed, 3000), RunningCoroutines());
            Boot.Type("hold arson");
            Assert.True(Engine.RunUntil(() => Utility.HeldUtility?.UtilityType == UtilityType.Arson, 200));
            var card = game.FieldCards.Cast<AcreCard>().First(c => !c.IsOpeningCard && !c.IsTowerCard && !c.IsOnFire && c.IsOwnedByPlayerNumber(1));   // water puts out no opening card
            Click(card);
            Assert.True(Engine.RunUntil(() => card.IsOnFire && Utility.HeldUtility == null, 1500), RunningCoroutines());
            Assert.True(RunPressing(() => game.CurrentTurnPlayerNumber == 1 && NewPlayerController.Instance.InputAllowed, 3000), RunningCoroutines());
            Boot.Type("hold water");
            Assert.True(Engine.RunUntil(() => Utility.HeldUtility?.UtilityType == UtilityType.Water, 200));
            Click(card);
            Assert.True(Engine.RunUntil(() => !card.IsOnFire && Utility.HeldUtility == null, 1500), RunningCoroutines());
        }

        [Fact]
        public void Player_BreaksTheHostsLockedLockerWithTheCrowbar_TakesWhatItHolds()
        {
            var game = DealtRound();
            Assert.True(RunPressing(() => game.CurrentTurnPlayerNumber == 1 && NewPlayerController.Instance.InputAllowed, 3000), RunningCoroutines());
            Boot.Type("give 2 hatchet");
            var locker = game.GetPlayerNumberUtilityShelf(2).Lockers[0, 0];
            Assert.True(locker.IsLocked && locker.StoredUtility?.UtilityType == UtilityType.Hatchet);
            Boot.Type("hold crowbar");
            Assert.True(Engine.RunUntil(() => Utility.HeldUtility?.UtilityType == UtilityType.Crowbar, 200));
            Click(locker);
            Assert.True(RunPressing(() => Utility.HeldUtility?.UtilityType == UtilityType.Hatchet && locker.StoredUtility == null, 2000), RunningCoroutines());
            Assert.True(Engine.RunUntil(() => locker.IsLocked && NewPlayerController.Instance.InputAllowed, 1000), RunningCoroutines());   // locked again behind the theft
        }

        [Fact]
        public void Player_SetsTheBearTrapOnACardNotYetBurnt_PeeksAtIt()
        {
            var game = DealtRound();
            Assert.True(RunPressing(() => game.CurrentTurnPlayerNumber == 1 && NewPlayerController.Instance.InputAllowed, 3000), RunningCoroutines());
            var card = game.GetAvailableFieldCards()[0];
            Assert.True(!card.IsOnFire && !card.IsTowerCard);
            Boot.Type("hold x_beartrap");
            Assert.True(Engine.RunUntil(() => Utility.HeldUtility?.UtilityType == UtilityType.X_BearTrap, 200));
            Turn(Key.RightArrow, "Field Camera");   // from wherever the Host's turn left the camera
            Click(card);
            Assert.True(Engine.RunUntil(() => card.IsPeering, 300), RunningCoroutines());
            Assert.True(Engine.RunUntil(() => !card.IsPeering && Utility.HeldUtility == null && NewPlayerController.Instance.InputAllowed, 1000), RunningCoroutines());
            Assert.Equal(1, game.CurrentTurnPlayerNumber);
        }

        [Fact]
        public void Defeat_ThePlayerPutsOnTheFiremanMask_TheHostStrikes_TheMaskedTitleShows()
        {
            var game = DefeatMaskHeld();
            Click(GameObject.Find("Accept Deal Trigger").transform);   // the player puts the mask on
            Assert.True(Engine.RunUntil(() => GameLogic.Ending == GameLogic.Endings.Defeat_Accept, 1000), RunningCoroutines());
            Assert.True(RunPressing(() => Time.timeScale < 0.01f, 3000), RunningCoroutines());   // the Host's hatchet strikes: time stands still for 5 s of real time
            System.Threading.Thread.Sleep(5000);
            Assert.True(RunPressing(() => GameLogic.Instance != game && GameLogic.Instance != null, 20000), RunningCoroutines());   // scene 0 again
            Assert.True(RunPressing(() => TitleButton("Start Game").gameObject.activeInHierarchy && NewPlayerController.Instance.MaskUI.gameObject.activeInHierarchy, 20000), RunningCoroutines());   // the title seen through the mask
            typeof(SaveData).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            Assert.Equal(game.CurrentDifficulty != GameLogic.Difficulty.Normal, SaveData.Instance.Solo_AcceptedFinalDeal);   // read back from the file
        }

        /// <summary>After a turn of the Host's that used its spyglass (its peek), the player uses the spyglass on the Host (its warning),
        /// then, the spyglass thrown away, the hatchet: the Host's interactable shows while the player holds either, with its text.</summary>
        [Fact]
        public void Player_UsesTheSpyglassThenTheHatchetOnTheHost_AfterTheHostsSpyglass()
        {
            var game = DealtRound();
            Assert.True(RunPressing(() => game.CurrentTurnPlayerNumber == 1 && NewPlayerController.Instance.InputAllowed, 3000), RunningCoroutines());
            Boot.Type("give 1 crowbar");   // the Host peeks at any hidden card
            Boot.Type("give 2 spyglass");
            var locker = game.GetPlayerNumberUtilityShelf(2).Lockers[0, 0];
            NewPlayerController.Instance.SetCursorToWorldPoint(new Vector3(6, 0, 3));   // off the table: the presses only answer the Host
            game.NextTurn();   // the player passes: the Host peeks with its spyglass, then flips
            Assert.True(Engine.RunUntil(() => locker.StoredUtility == null, 1000), RunningCoroutines());
            Assert.True(RunPressing(() => game.CurrentTurnPlayerNumber == 1 && NewPlayerController.Instance.InputAllowed && !game.OngoingDelivery && !game.IsUtilityLiftPresent, 5000), RunningCoroutines());

            var host = GameObject.Find("(GenericInteractable) Attack The Host").GetComponent<GenericInteractable>();
            Boot.Type("hold spyglass");
            Assert.True(Engine.RunUntil(() => host.Desc == "InspectText.Utility.SpyglassOnHost", 50));
            var voice = Dialogue.Instance.SpeechSFX.volume;
            Click(host);
            Assert.True(Engine.RunUntil(() => TutorialSequence.Instance.AnyOngoingSequence && !host.gameObject.activeSelf, 300), RunningCoroutines());   // the Host's warning
            Assert.True(RunPressing(() => !TutorialSequence.Instance.AnyOngoingSequence && NewPlayerController.Instance.InputAllowed, 3000), RunningCoroutines());
            Assert.Contains("EventFlag_SpyglassOnHost: <color=#569CD6>True", Boot.Type("cutscn_flags"));

            Turn(Key.LeftArrow, "Utility Shelf Camera");
            Click(Object.FindObjectsOfType<GenericInteractable>().First(g => g.Desc == "DISCARD UTILITY"));   // the spyglass thrown away
            Assert.True(Engine.RunUntil(() => Utility.HeldUtility == null && host.gameObject.activeSelf, 300), RunningCoroutines());
            Turn(Key.RightArrow, "Field Camera");
            Boot.Type("hold hatchet");
            Assert.True(Engine.RunUntil(() => host.Desc == "InspectText.Utility.HatchetOnHost", 50));   // "Use the hatchet on the Host?"
            var hatchet = Utility.HeldUtility;
            Click(host);
            Assert.True(Engine.RunUntil(() => Utility.HeldUtility == null && !NewPlayerController.Instance.InputAllowed, 300), RunningCoroutines());   // thrown at the Host
            Assert.True(RunPressing(() => hatchet == null && NewPlayerController.Instance.InputAllowed, 5000), RunningCoroutines());   // the Host's lines, the hatchet burnt away
            Assert.Contains("EventFlag_HatchetOnHost: <color=#569CD6>True", Boot.Type("cutscn_flags"));
            Assert.Equal(voice, Dialogue.Instance.SpeechSFX.volume);   // the Host's louder lines leave its voice as it was
        }

        /// <summary>With Use held on _stack, the player drags it along the table to _to and lets go.</summary>
        static void Drag(GameObject _stack, Vector3 _to)
        {
            Assert.True(Engine.RunUntil(() => NewPlayerController.Instance.InputAllowed, 500), "no input");
            NewPlayerController.Instance.SetCursorToWorldPoint(_stack.transform.position);
            InputSystem.QueueDeltaStateEvent(Keyboard.current[Key.E], 0f);
            Engine.Frame();
            InputSystem.QueueDeltaStateEvent(Keyboard.current[Key.E], 1f);
            Engine.Frames(3);
            NewPlayerController.Instance.SetCursorToWorldPoint(_to);
            Engine.Frames(3);
            InputSystem.QueueDeltaStateEvent(Keyboard.current[Key.E], 0f);
            Engine.Frames(2);
        }

        [Theory]
        [InlineData(5)]
        [InlineData(4)]   // fewer than five: the Host explains the rules first
        public void DeckCut_TheDeckPutOnTheTable_ItsStacksReordered_TheHostCollectsThemAndDeals(int _reorders)
        {
            Title();
            OnlineSceneTests.Press(TitleButton("Start Game"));
            var lift = GameLogic.Instance.GetPlayerNumberUtilityShelf(1).UtilityLiftRef;
            Assert.True(RunPressing(() => lift.ShelfSlot.StoredUtility != null && NewPlayerController.Instance.InputAllowed, 5000), RunningCoroutines());
            Click(lift.ShelfSlot.StoredUtility);
            Assert.True(Engine.RunUntil(() => Utility.HeldUtility?.UtilityType == UtilityType.X_Deck, 300), RunningCoroutines());
            Turn(Key.RightArrow, "Field Camera");
            Click(GameObject.Find("Table Trigger").transform);   // the deck put on the table
            var deck = GameObject.Find("Table Deck");
            Assert.True(deck != null && Utility.HeldUtility == null);
            NewPlayerController.Instance.SetCursorToWorldPoint(new Vector3(3, 0, 5));   // away from the deck while the Host speaks
            Assert.True(RunPressing(() => !deck.GetComponent<Collider>().enabled && NewPlayerController.Instance.InputAllowed, 3000), RunningCoroutines());   // the cut begins
            Engine.Frames(30);
            var stacks = Enumerable.Range(0, 3).Select(i => deck.transform.Find($"Card Stack {i}").gameObject).ToArray();
            var order = stacks.OrderBy(s => s.transform.position.x).ToArray();   // the three stacks laid out left to right
            var done = TitleButton("Done");
            for (int cut = 0; cut < _reorders; cut++)   // the leftmost stack put down right of the others
            {
                var left = stacks.OrderBy(s => s.transform.position.x).First();
                Drag(left, stacks.OrderBy(s => s.transform.position.x).Last().transform.position + new Vector3(0.15f, 0, 0));
                Engine.Frames(20);
                Assert.Equal(cut >= 2, done.gameObject.activeInHierarchy);   // Done is offered after the third reorder
            }
            Assert.NotEqual(order, stacks.OrderBy(s => s.transform.position.x));
            OnlineSceneTests.Press(done);
            Assert.True(Engine.RunUntil(() => stacks.All(s => !s.activeInHierarchy), 500), RunningCoroutines());   // the Host collects them
            Assert.True(RunPressing(() => GameLogic.Instance.FieldCards.Length == 49, 5000), RunningCoroutines());
            var opened = Object.FindObjectsOfType<TMPro.TextMeshPro>(true).Where(t => t.text == "-OPEN THE GAME-");
            Assert.True(RunPressing(() => opened.Any() && GameLogic.Instance.CurrentTurnPlayerNumber == 1 && NewPlayerController.Instance.InputAllowed, 8000), RunningCoroutines());   // the game opens
            var example = GameLogic.Instance.MostRecentCardFlipped;   // the rules' example flip, put out by the Host (another card dealt in its place)
            Assert.Equal(_reorders < 5, example != null && !GameLogic.Instance.FieldCards.Cast<AcreCard>().Contains(example));
        }

        [Fact]
        public void PityShop_ThePlayerBuysAUtilityWithCredits_TheHostDeliversIt()
        {
            var game = DealtRound();
            Assert.True(RunPressing(() => game.CurrentTurnPlayerNumber == 1 && NewPlayerController.Instance.InputAllowed, 3000), RunningCoroutines());
            var lockers = game.GetPlayerNumberUtilityShelf(1).Lockers.Cast<ShelfSlot>();
            int held = lockers.Count(l => l.StoredUtility != null);
            SaveData.Instance.UtilityCredits = 20;
            Boot.Type("cutscn_play 0");   // Event_ShopDeck: the Host opens the shop
            var done = Object.FindObjectsOfType<GenericInteractable>(true).First(g => g.name == "Shop Done");
            Assert.True(Engine.RunUntil(() => done.gameObject.activeInHierarchy && NewPlayerController.Instance.InputAllowed, 300), RunningCoroutines());
            var cards = Object.FindObjectsOfType<GenericInteractable>().Where(g => g.name == "Utility Card(Clone)").OrderBy(g => g.transform.position.x).ToArray();
            Assert.Equal(3, cards.Length);   // for sale: the re-roll, then two utilities
            Assert.Contains("Buy - 9x", cards[0].Desc);
            Click(cards[1]);
            Assert.Equal(8, SaveData.Instance.UtilityCredits);   // a utility for 12 credits
            Engine.Frames(400);   // the deal, the Host's hand, a new card drawn in its place
            Assert.Equal(4, Object.FindObjectsOfType<GenericInteractable>().Count(g => g.name == "Utility Card(Clone)"));
            Click(cards[0]);
            Assert.Equal(8, SaveData.Instance.UtilityCredits);   // the re-roll costs 9: denied
            Click(done);
            var shop = Object.FindObjectOfType<ShopDeck>();
            Assert.True(Engine.RunUntil(() => !shop.IsShopOpen && !shop.gameObject.activeSelf, 2000), RunningCoroutines());
            Assert.Equal(held + 1, lockers.Count(l => l.StoredUtility != null));   // the bought utility in a locker
        }



        [Fact]
        public void Host_FlipsAUtilityCardPutOutBefore_ItsResultShows_TheTurnComesBack()
        {
            var game = DealtRound();
            Assert.True(RunPressing(() => game.CurrentTurnPlayerNumber == 1 && NewPlayerController.Instance.InputAllowed, 3000), RunningCoroutines());
            foreach (var locker in game.GetPlayerNumberUtilityShelf(2).Lockers) locker.RemoveStoredUtility();
            game.NextTurn();   // the Host's turn: its cards are utility cards flipped and put out with water before (a shown result text is left hidden)
            Assert.True(Engine.RunUntil(() => !NewPlayerController.Instance.InputAllowed, 100));
            foreach (var card in game.GetAvailableFieldCards())
            {
                card.SetAcreEvent(AcreCard.AcreEvents.FoundUtility);
                card.transform.Find("Double Down Result Text").gameObject.SetActive(false);
            }
            var before = game.MostRecentCardFlipped;
            Assert.True(Engine.RunUntil(() => game.MostRecentCardFlipped != before, 3000), RunningCoroutines());
            Assert.True(Engine.RunUntil(() => game.CurrentTurnPlayerNumber == 1 && NewPlayerController.Instance.InputAllowed, 5000), RunningCoroutines());   // stand or double down, the Host's result shown
        }

        [Fact]
        public void ScriptedEvent_LowBattery_TheHostSpeaks_ThenThePlayerGoesOn()
        {
            var game = DealtRound();
            var sequence = TutorialSequence.Instance;
            Assert.True(RunPressing(() => game.CurrentTurnPlayerNumber == 1 && NewPlayerController.Instance.InputAllowed && !sequence.AnyOngoingSequence, 3000), RunningCoroutines());
            Boot.Type("cutscn_play 1");   // Event_LowBattery (the spyglass-on-Host event is played by the spyglass above)
            Assert.True(sequence.AnyOngoingSequence);
            Assert.True(RunPressing(() => TutorialSequence.s_EventFlag_LowBatteryDialogue && !sequence.AnyOngoingSequence && NewPlayerController.Instance.InputAllowed, 3000), RunningCoroutines());
            Assert.Equal(1, game.CurrentTurnPlayerNumber);
        }

        /// <summary>Late in a round the turn checks start the Host's scripted events: two thirds of the field burned, the siren
        /// (the Host's turn waits for its line); one card left to the player at the player's turn, the final gambit; the window out
        /// of focus for over five seconds of the player's turn, the lost-focus lines. Each ends with the player's turn going on.</summary>
        [Fact]
        public void ScriptedEvents_LateInTheRound_Siren_FinalGambit_LostFocus()
        {
            TutorialSequence.s_EventFlag_SirenDialogue = TutorialSequence.s_EventFlag_FinalGambitDialogue = TutorialSequence.s_EventFlag_LostFocusDialogue = false;   // as a new process has them
            var game = DealtRound();
            var sequence = TutorialSequence.Instance;
            Assert.True(RunPressing(() => game.CurrentTurnPlayerNumber == 1 && NewPlayerController.Instance.InputAllowed && !sequence.AnyOngoingSequence, 3000), RunningCoroutines());
            foreach (var locker in game.GetPlayerNumberUtilityShelf(2).Lockers) locker.RemoveStoredUtility();   // the Host plays a card
            var mine = game.GetFieldCardsWithinDomainOfPlayer(1).Where(c => !c.IsTowerCard && !c.IsOnFire).ToArray();
            foreach (var card in mine.Skip(1).Concat(game.GetFieldCardsWithinDomainOfPlayer(2).Where(c => !c.IsTowerCard && !c.IsOnFire).Except(mine)))
            {
                if (game.GetBurnedCardCount() >= 34) break;   // all but one of the player's cards, then the Host's up to over two thirds
                card.SetAcreEvent(AcreCard.AcreEvents.Null);   // flipped to burn, its effect aside
                card.Flip();
            }
            Engine.Frames(100);
            NewPlayerController.Instance.SetCursorToWorldPoint(new Vector3(6, 0, 3));   // off the table: the presses only answer the Host
            Dialogue.Instance.SpeechSFX.volume = 0.8f;   // each of the Host's lines below is louder, then the voice is as it was
            game.NextTurn();   // the player passes
            Assert.True(RunPressing(() => TutorialSequence.s_EventFlag_SirenDialogue && !sequence.AnyOngoingSequence, 3000), RunningCoroutines());
            Assert.True(RunPressing(() => TutorialSequence.s_EventFlag_FinalGambitDialogue && game.CurrentTurnPlayerNumber == 1 && NewPlayerController.Instance.InputAllowed, 5000), RunningCoroutines());
            Engine.SetFocus(false);   // the player switches to another window
            Assert.True(RunPressing(() => TutorialSequence.s_EventFlag_LostFocusDialogue && !sequence.AnyOngoingSequence && NewPlayerController.Instance.InputAllowed, 1500), RunningCoroutines());
            Assert.Equal(1, game.CurrentTurnPlayerNumber);
            Assert.Equal(0.8f, Dialogue.Instance.SpeechSFX.volume);
        }

        /// <summary>Once a normal game is won the title offers the pity difficulty; chosen, the game starts with the Host's pity intro,
        /// its shop (the player holds credits) left with Done, its deal, and the game opens.</summary>
        [Fact]
        public void ScriptedEvent_PityIntro_ThePityDifficultyChosenAtTheTitle_TheHostSpeaks_ThenTheGameOpens()
        {
            TutorialSequence.s_EventFlag_PityIntroDialogue = false;   // as a new process has it
            PityRound();
            Assert.True(TutorialSequence.s_EventFlag_PityIntroDialogue);
            Assert.Equal((GameLogic.Difficulty.Pity, 49), (GameLogic.Instance.CurrentDifficulty, GameLogic.Instance.FieldCards.Length));
        }

        /// <summary>From a start after a normal game won: the pity difficulty chosen at the title, the game started, its shop left with Done, until the game opens.</summary>
        static GameLogic PityRound()
        {
            SaveData.Instance.Solo_Normal_GamesTaken = 1;
            SaveData.Instance.NotifShown_PityModeUnlocked = true;   // told at an earlier start
            SaveData.Instance.UtilityCredits = 28;
            Title();
            Assert.False(TitleButton("??? (1)").gameObject.activeInHierarchy);
            OnlineSceneTests.Press(TitleButton("Pity"));
            OnlineSceneTests.Press(TitleButton("Start Game"));
            var done = Object.FindObjectsOfType<GenericInteractable>(true).First(g => g.name == "Shop Done");
            Assert.True(RunPressing(() => done.gameObject.activeInHierarchy && NewPlayerController.Instance.InputAllowed, 5000), RunningCoroutines());   // the shop opens
            Click(done);
            var opened = Object.FindObjectsOfType<TMPro.TextMeshPro>(true).Where(t => t.text == "-OPEN THE GAME-");
            Assert.True(RunPressing(() => opened.Any() && GameLogic.Instance.CurrentTurnPlayerNumber == 1 && NewPlayerController.Instance.InputAllowed, 5000), RunningCoroutines());
            return GameLogic.Instance;
        }

        [Fact]
        public void TitleScreen_ResetPity_ThePityLevelStartsAgain()
        {
            SaveData.Instance.Solo_Normal_GamesTaken = 1;
            SaveData.Instance.NotifShown_PityModeUnlocked = SaveData.Instance.NotifShown_PityModeLevelIncrease = true;   // told at an earlier start
            SaveData.Instance.Solo_Pity_GamesTaken = 3;
            var sequence = Title();
            OnlineSceneTests.Press(TitleButton("Reset Pity"));   // shown with Pity
            Assert.True(Engine.RunUntil(() => TutorialSequence.Instance != sequence && TutorialSequence.Instance != null, 100));   // the title again
            Assert.Equal(0, SaveData.Instance.Solo_Pity_GamesTaken);
        }
    }
}
