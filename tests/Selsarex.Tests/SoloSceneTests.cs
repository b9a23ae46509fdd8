using System.Linq;
using BraleDor;
using UnityEngine;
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
        /// <summary>Loads scene 0 as the start does and runs its first frames (the objects' Start).</summary>
        static TutorialSequence Title()
        {
            Boot.Load();
            SceneManager.LoadScene(0);
            Engine.Frames(3);
            return TutorialSequence.Instance;
        }

        static Button TitleButton(string _name) => Object.FindObjectsOfType<Button>(true).First(b => b.name == "(Button) " + _name);

        [Fact]
        public void TitleScreen_ExitButtonQuits()
        {
            Title();
            Assert.NotNull(GameLogic.Instance.GetPlayerNumberUtilityShelf(2).Lockers[0, 0]);   // the table behind the title is set
            TitleButton("Exit Game").onClick.Invoke();
            Engine.Frame();
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void ConsoleCommands_GiveAndHold_OnTheTable()
        {
            Title();
            Assert.Contains("Gave P2 utility: Hatchet", Boot.Type("give 2 hatchet"));
            Assert.Equal(UtilityType.Hatchet, GameLogic.Instance.GetPlayerNumberUtilityShelf(2).Lockers[0, 0].StoredUtility.UtilityType);
        }

        [Fact(Skip = "The intro does not reach the deal yet: the score-counter notification's and the tutorial's scene objects are still to be wired")]
        public void StartGame_DealsTheBoard()
        {
            Title();
            TitleButton("Start Game").onClick.Invoke();
            Assert.True(Engine.RunUntil(() => GameLogic.Instance.FieldCards.Length == 49, 5000), $"frame {Time.frameCount}");
            Assert.True(GameLogic.Instance.FieldCards[6, 3].IsVictoryCard() && GameLogic.Instance.FieldCards[0, 3].IsGameOverCard());
            System.Console.WriteLine($"dealt at frame {Time.frameCount}");
        }
    }
}
