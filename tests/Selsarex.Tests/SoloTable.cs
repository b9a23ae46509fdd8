using System.Collections.Generic;
using BraleDor;
using UnityEngine;
using UnityEngine.StandIn;
using XtraOps.Types;
using ZaltaTix;

namespace Selsarex.Tests
{
    /// <summary>003 tests: the solo table's objects a job needs, wired as the solo scene holds them (the scene itself is a later issue).</summary>
    static class SoloTable
    {
        /// <summary>The deck's card: a card mesh with its two material slots, the highlight, its gamepad focus and outline.</summary>
        public static GameObject CardPrefab() => Engine.Prefab("AcreCard", card =>
        {
            card.AddComponent<MeshRenderer>().sharedMaterials = new Material[2];
            var highlight = new GameObject("Highlight");
            highlight.transform.SetParent(card.transform);
            highlight.AddComponent<SpriteRenderer>();
            card.AddComponent<BoxCollider>();
            card.AddComponent<GamepadNav>();
            var outline = card.AddComponent<Outline>();
            card.AddComponent<AcreCard>()
                .Set("highlight", highlight)
                .Set("outlineFlashing", card.AddComponent<OutlineFlashing>().Set("outlineRef", outline));
        });

        public static CardDeck Deck() => new GameObject("CardDeck").AddComponent<CardDeck>().Set("acreCardPrefab", CardPrefab());

        static GameObject UtilityPrefab(UtilityType _type) => Engine.Prefab(_type.ToString(), u =>
        {
            u.AddComponent<BoxCollider>();
            u.AddComponent<Utility>().Set("utilityType", _type);
        });

        /// <summary>A player's shelf of 2 x 3 lockers (spawned at Start) and the prefabs of the six utilities.</summary>
        public static UtilityShelf Shelf(string _name, float _z)
        {
            var locker = Engine.Prefab("Locker", l =>
            {
                l.AddComponent<GamepadNav>();
                l.AddComponent<ShelfSlot>().Set("doorModel", new GameObject("Door"));
            });
            var prefabs = new UtilityShelf.UtilityPrefabs
            {
                Barrel = UtilityPrefab(UtilityType.X_BearTrap), Chainsaw = UtilityPrefab(UtilityType.Hatchet), Spyglass = UtilityPrefab(UtilityType.Spyglass),
                Water = UtilityPrefab(UtilityType.Water), Cuffs = UtilityPrefab(UtilityType.Crowbar), Arson = UtilityPrefab(UtilityType.Arson),
            };
            var shelf = new GameObject(_name).AddComponent<UtilityShelf>()
                .Set("ShelfSlotPrefab", locker).Set("utilityPrefabs", prefabs)
                .Set("shelfDimensions", new Vector2(3, 2)).Set("shelfSpacing", new Vector2(1, 1));
            shelf.transform.position = new Vector3(5, 0, _z);
            return shelf;
        }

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
            using (Engine.DeferAwake())
            {
                Collider playerField = Bounds("PlayerField", 1.5f), hostField = Bounds("HostField", 4.5f);
                var player = new GameObject("Player").AddComponent<AIPlayer>().Set("teamNumber", 1).Set("moveOnTurn", (byte)1).Set("fieldBounds", playerField);
                var host = new GameObject("Host").AddComponent<AIPlayer>().Set("teamNumber", 2).Set("fieldBounds", hostField);
                game = new GameObject("GameLogic").AddComponent<GameLogic>()
                    .Set("cardDeck", Deck())
                    .Set("cardOffset", new Vector2(1, 1)).Set("fieldRotation", new Vector3(90, 0, 0))
                    .Set("openingCardPositions", new[] { new MatrixCoordinates(0, 2), new MatrixCoordinates(0, 4), new MatrixCoordinates(6, 2), new MatrixCoordinates(6, 4) })
                    .Set("victoryCardIndex", 45).Set("gameOverCardIndex", 3)
                    .Set("playerFieldBounds", new List<Collider> { playerField, hostField })
                    .Set("aIPlayers", new[] { player, host })
                    .Set("utilityShelves", new List<UtilityShelf> { Shelf("PlayerShelf", -2), Shelf("HostShelf", 8) });
                game.transform.position = new Vector3(0, 0, 3);
            }
            Engine.Frame();
            return game;
        }
    }
}
