/*
 * Exercises the solo-table components through the shared test engine. Most tests build a fresh
 * table with SoloTable, run frames with Engine and assert on the public results. The deck test
 * covers card counts, shuffling and drawing. The setup and Host tests check which field cards are
 * dealt and which ones the Host may pick, calling its non-public card choice through reflection.
 * The shelf and delivery tests check locker order and the reroll rule. The console test types
 * command lines through Boot, and the dialogue test steps frames until the typed line finishes and
 * its box hides.
 */
using System.Linq;
using System.Reflection;
using BraleDor;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using ZaltaTix;
using Xunit;
using Events = AcreCard.AcreEvents;

namespace Selsarex.Tests
{
    /// <summary>003_Scripts without a scene: the deck, the dealt field, the Host's card choice, the shelves, the solo console commands, the dialogue box.</summary>
    public class SoloTests : EngineTest
    {
        /// <summary>
        /// Invokes the Host's non-public ChooseCardToFlip with no arguments, so a test sees the
        /// card it would pick without a whole turn running.
        /// </summary>
        static AcreCard Choose(AIPlayer _ai) =>
            (AcreCard)typeof(AIPlayer).GetMethod("ChooseCardToFlip", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_ai, null);

        [Fact]
        public void Deck_BuildsShufflesAndDrawsItsCards()
        {
            // Seeding Unity's random state makes the shuffle the same on every run, so the
            // NotEqual check below is repeatable.
            Random.InitState(5);
            var deck = SoloTable.Deck();
            // One frame lets the new deck's engine callbacks run before Populate is called.
            Engine.Frame();
            deck.Populate();
            var built = deck.AcreCards;
            // The counts are 13 Nothing, 13 Redraw, 26 FoundUtility, 1 GameOver and 1 Victory,
            // which makes the 54 cards checked at the end.
            Assert.Equal(new[] { 13, 13, 26, 1, 1 }, new[] { Events.Nothing, Events.Redraw, Events.FoundUtility, Events.GameOver, Events.Victory }
                .Select(e => built.Count(c => c.AcreEvent == e)));
            Assert.Equal(1, deck.MaxCountCardOfType(AcreEvent.Victory));   // counted: not one of the configured kinds

            deck.Shuffle();
            // The array order differs after the shuffle, but sorting both by instance id gives the
            // same sequence, so no card was added or lost.
            Assert.NotEqual(built, deck.AcreCards);
            Assert.Equal(built.OrderBy(c => c.GetInstanceID()), deck.AcreCards.OrderBy(c => c.GetInstanceID()));

            var drawn = new System.Collections.Generic.List<AcreCard>();
            while (deck.TryDrawNextUnusedCard(out var card, false)) drawn.Add(card);
            Assert.Equal(52, drawn.Distinct().Count());                      // each card once, never a tower
            Assert.DoesNotContain(drawn, c => c.IsTowerCard);
            // The victory card can still be drawn after the ordinary draws run out, and it comes
            // back active in the scene.
            Assert.True(deck.TryDrawVictoryCard(out var victory, true));
            Assert.True(victory.IsVictoryCard() && victory.gameObject.activeSelf);

            deck.Populate();                                                 // already populated: refused
            // The length is still 54, not 108, so a second Populate added no second set.
            Assert.Equal(54, deck.AcreCards.Length);
        }

        [Fact]
        public void Setup_DealsTheFieldTheTowersAndTheGraveyard()
        {
            var game = SoloTable.Table();
            game.Setup();
            var field = game.FieldCards;
            // The 7 x 7 field gives 49 cards.
            Assert.Equal(49, field.Length);
            // Victory sits at the middle of the Host's back row (row 6, column 3), and GameOver at
            // the middle of the player's back row 0.
            Assert.True(field[6, 3].IsVictoryCard() && field[0, 3].IsGameOverCard());
            // 54 cards minus the 49 on the field leaves 5.
            Assert.Equal(5, game.GetGraveyardCards().Length);
            // These are openingCardPositions (0,2) and (0,4) from SoloTable; at this point it is
            // player 1's turn.
            Assert.Equal(new[] { field[0, 2], field[0, 4] }, game.GetAvailableFieldCards());   // the player's opening cards
            // Row 3 is shared by both halves, so its cards are mutual; row 2 lies only in the
            // player's half.
            Assert.True(field[3, 0].IsMutualCard && !field[2, 0].IsMutualCard);
            game.SetCurrentTurn(2);
            Assert.Equal(new[] { field[6, 2], field[6, 4] }, game.GetAvailableFieldCards());   // the Host's
        }

        [Fact]
        public void Host_FlipsOneOfItsFlippableCards_OnEachDifficulty()
        {
            var game = SoloTable.Table();
            game.Setup();
            game.SetCurrentTurn(2);
            var host = game.AIPlayers[1];
            var legal = game.GetAvailableFieldCards();
            // Each preset is tried ten times because a pick may vary from call to call; every pick
            // must be one of the legal cards read during the Host's turn.
            for (int preset = 0; preset < 3; preset++)
            {
                host.SetDifficultyPreset(preset);
                for (int i = 0; i < 10; i++) Assert.Contains(Choose(host), legal);
            }
        }

        [Fact]
        public void Host_FlipsSpiedUtilityCards_ButKeepsALoneOneForLater()
        {
            var game = SoloTable.Table();
            game.Setup();
            game.SetCurrentTurn(2);
            var host = game.AIPlayers[1];
            host.SetDifficultyPreset(0);                                     // FAIR: no clairvoyance
            // Only one known card holds a utility and the other holds nothing, so ten tries in a
            // row must pick the empty one.
            AcreCard spied = game.FieldCards[6, 2], other = game.FieldCards[6, 4];
            spied.SetAcreEvent(Events.FoundUtility);
            other.SetAcreEvent(Events.Nothing);
            host.SpyglassMemoryAdmit(spied);
            for (int i = 0; i < 10; i++) Assert.Same(other, Choose(host));

            // Once both known cards hold utilities, the test only asks that the pick stays one of
            // the two.
            other.SetAcreEvent(Events.FoundUtility);
            host.SpyglassMemoryAdmit(other);
            Assert.Contains(Choose(host), new[] { spied, other });
        }

        [Fact]
        public void Shelf_StoresUtilitiesInItsLockers_AndFindsThemAgain()
        {
            var game = SoloTable.Table();
            var shelf = game.GetPlayerNumberUtilityShelf(1);
            Assert.True(game.TryGiveUtilityToPlayer(UtilityType.Hatchet, 1, out var hatchet));
            Assert.True(game.TryGiveUtilityToPlayer(UtilityType.Water, 1, out var water));
            // The first utility goes to locker [0,0] and the second to [0,1]; the water is checked
            // by position, which shows it was moved onto its locker.
            Assert.Same(hatchet, shelf.Lockers[0, 0].StoredUtility);
            Assert.Equal(shelf.Lockers[0, 1].transform.position, water.transform.position);

            ShelfSlot found = null;
            // found is passed by ref and comes back as the first locker holding Water.
            Assert.True(shelf.TryGetFirstLockerContainingUtility(ref found, UtilityType.Water));
            Assert.Same(water, found.StoredUtility);
            // Emptying that locker leaves the hatchet as the only stored utility.
            found.RemoveStoredUtility();
            Assert.Equal(new[] { hatchet }, shelf.GetUtilities());

            // The hatchet still holds one locker, so five Arsons fill the other five.
            for (int i = 0; i < 5; i++) Assert.True(game.TryGiveUtilityToPlayer(UtilityType.Arson, 1, out _));
            Assert.False(game.TryGiveUtilityToPlayer(UtilityType.Arson, 1, out _));   // six lockers, all full
        }

        [Fact]
        public void Delivery_RollsAnotherUtility_WhenTwoOfItAreStored()
        {
            var game = SoloTable.Table();
            // With the pool narrowed to Hatchet alone, a roll with no stock in the way must return
            // Hatchet.
            var shelf = game.GetPlayerNumberUtilityShelf(1).Set("utilityPool", new[] { UtilityType.Hatchet });
            Assert.Equal(UtilityType.Hatchet, shelf.GetRandomUtilityType());
            game.TryGiveUtilityToPlayer(UtilityType.Hatchet, 1, out _);
            game.TryGiveUtilityToPlayer(UtilityType.Hatchet, 1, out _);
            // With two Hatchets stored, the roll gives Spyglass even though it is not in the pool.
            Assert.Equal(UtilityType.Spyglass, shelf.GetRandomUtilityType());
            game.TryGiveUtilityToPlayer(UtilityType.Spyglass, 1, out _);
            game.TryGiveUtilityToPlayer(UtilityType.Spyglass, 1, out _);
            // With two of both Hatchet and Spyglass stored, Arson comes next.
            Assert.Equal(UtilityType.Arson, shelf.GetRandomUtilityType());
            Assert.Equal(UtilityType.Hatchet, shelf.GetRandomUtilityType(false));   // no limit asked
        }

        [Fact]
        public void ConsoleCommands_GiveEndDeliver_AndReportBadArguments()
        {
            var game = SoloTable.Table();
            // Boot.Type returns the console's output. Without a player number, give goes to player
            // 1.
            Assert.Contains("Gave P1 utility: Spyglass", Boot.Type("give spyglass"));
            Assert.Contains("Gave P2 utility: Arson", Boot.Type("give 2 arson"));
            // Player 2's shelf was empty, so the Arson lands in its first locker.
            Assert.Equal(UtilityType.Arson, game.GetPlayerNumberUtilityShelf(2).Lockers[0, 0].StoredUtility.UtilityType);
            Assert.Contains("gl_ending set to: <color=#FFFFFF>Victory</color>", Boot.Type("gl_ending victory"));
            // gl_ending writes the static GameLogic.Ending.
            Assert.Equal(GameLogic.Endings.Victory, GameLogic.Ending);
            Assert.Contains("Not holding any Utility!", Boot.Type("discard"));

            // Each bad argument must name its own error and also repeat the usage text; the assert
            // message shows the line and the output.
            foreach (var (line, error) in new[] { ("give nothing", "Invalid UtilityType"), ("give x hatchet", "Invalid Player Number"),
                ("gl_ending never", "Invalid ending value"), ("delivery many", "Invalid amount") })
            {
                string shown = Boot.Type(line);
                Assert.True(shown.Contains(error) && shown.Contains("Usage"), $"{line}: {shown}");
            }
            // give with no arguments at all prints only the usage.
            Assert.Contains("Usage", Boot.Type("give"));
        }

        [Fact]
        public void Dialogue_TypesTheHostsLine_ThenCloses()
        {
            Boot.Load();
            var box = new GameObject("Dialogue");
            var text = new GameObject("Text").AddComponent<TextMeshProUGUI>();
            var dialogue = box.AddComponent<Dialogue>()
                .Set("textMeshUI", text)
                .Set("textBoxUI", new GameObject("Box").AddComponent<Image>())
                .Set("scrollSFX", box.AddComponent<AudioSource>())
                .Set("uiAnchor", new GameObject("Anchor").AddComponent<RectTransform>());
            Engine.Frame();
            Assert.False(box.activeSelf);                                    // hidden until it speaks

            dialogue.SayHashed(Dialogue.DialogueHash._A1D67791, false);
            // After ten frames only the start of the line is typed.
            Engine.Frames(10);
            Assert.True(dialogue.IsSpeaking && box.activeSelf);
            Assert.StartsWith("W", text.GetParsedText());
            dialogue.SayHashed(Dialogue.DialogueHash._D34FD3A3, false);     // already speaking: refused
            // The finished text is the first line, which shows that the refused second call did
            // not replace it. Each wait runs up to 200 frames.
            Assert.True(Engine.RunUntil(() => text.GetParsedText() == "WELCOME, GUEST. TAKE A SEAT.", 200));
            Assert.True(Engine.RunUntil(() => !dialogue.IsSpeaking, 200));
            // Two frames after speaking ends, the text is cleared and the box is hidden.
            Engine.Frames(2);
            Assert.Equal("", text.text);
            Assert.False(box.activeSelf);
        }
    }
}
