using System.Collections.Generic;
using BraleDor;
using UnityEngine;
using UnityEngine.StandIn;
using XtraOps.Types;
using ZaltaTix;

namespace Selsarex.Tests
{
    /// <summary>003 tests: the solo table without the rest of the solo scene (its title screen, player camera and sequences would play on
    /// their own): GameLogic with the scene builder's deck and shelves (SoloScenes), wired as the scene holds them, for the table's rules.</summary>
    static class SoloTable
    {
        /// <summary>
        /// The card prefab is the one the scene builder uses. The deck stays un-awoken until a
        /// frame runs or the DeferAwake block it is made in ends.
        /// </summary>
        public static CardDeck Deck() => new GameObject("CardDeck").AddComponent<CardDeck>().Set("acreCardPrefab", SoloScenes.CardPrefab());

        /// <summary>
        /// Each box is 8 wide on x and 4 deep on z, centred at _z. At 1.5 it spans z -0.5 to 3.5
        /// (rows 0-3); at 4.5 it spans z 2.5 to 6.5 (rows 3-6). Row 3 lies in both boxes.
        /// </summary>
        static Collider Bounds(string _name, float _z)
        {
            var box = new GameObject(_name).AddComponent<BoxCollider>();
            box.transform.position = new Vector3(0, 0, _z);
            box.size = new Vector3(8, 2, 4);
            return box;
        }

        /// <summary>
        /// The solo table: GameLogic with the deck, the 7 x 7 field (rows along z, one unit apart), the player's half
        /// (rows 0-3) and the Host's (rows 3-6) sharing the middle row, the two opening cards of each side, the towers
        /// in the middle of the back rows, and each side's AIPlayer and shelf. Its first frame has run.
        /// </summary>
        public static GameLogic Table()
        {
            Boot.Load();
            GamepadNav.INIT(null, () => Vector2.zero, () => true, () => true, _ => { });
            GameLogic game;
            // Awake waits until this block ends, so every Set below lands first, as serialized
            // fields would in the scene.
            using (Engine.DeferAwake())
            {
                Collider playerField = Bounds("PlayerField", 1.5f), hostField = Bounds("HostField", 4.5f);
                // Only the player gets moveOnTurn; the Host keeps its default.
                var player = new GameObject("Player").AddComponent<AIPlayer>().Set("teamNumber", 1).Set("moveOnTurn", (byte)1).Set("fieldBounds", playerField);
                var host = new GameObject("Host").AddComponent<AIPlayer>().Set("teamNumber", 2).Set("fieldBounds", hostField);
                game = new GameObject("GameLogic").AddComponent<GameLogic>()
                    .Set("cardDeck", Deck())
                    .Set("cardOffset", new Vector2(1, 1)).Set("fieldRotation", new Vector3(90, 0, 0))
                    .Set("openingCardPositions", new[] { new MatrixCoordinates(0, 2), new MatrixCoordinates(0, 4), new MatrixCoordinates(6, 2), new MatrixCoordinates(6, 4) })
                    .Set("victoryCardIndex", 45).Set("gameOverCardIndex", 3)
                    .Set("playerFieldBounds", new List<Collider> { playerField, hostField })
                    .Set("aIPlayers", new[] { player, host })
                    .Set("utilityShelves", new List<UtilityShelf> { SoloScenes.Shelf("PlayerShelf", new Vector3(5, 0, -2)), SoloScenes.Shelf("HostShelf", new Vector3(5, 0, 8)) });
                // z 3 is the middle of the two boxes (z -0.5 to 6.5), on the shared row.
                game.transform.position = new Vector3(0, 0, 3);
            }
            // Start runs here, before any test calls Setup or hands out utilities.
            Engine.Frame();
            return game;
        }
    }
}
