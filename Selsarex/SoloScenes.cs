// The solo scene, as the start builds it (no scene files): the title screen and the table where the player plays
// against the AI Host are one scene (TutorialSequence turns the title screen into the game in place). The builder
// creates the objects the scene holds and wires their serialized fields; art and sounds are blank placeholders
// (Placeholders fills every serialized engine reference a component leaves empty with a named blank object).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Object = UnityEngine.Object;
using BraleDor;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using XtraOps.Types;
using ZaltaTix;

namespace Selsarex
{
    public static class SoloScenes
    {
        /// <summary>The input actions of the player's PlayerInput, each handed to NewPlayerController's handler of that name.</summary>
        static readonly (string action, InputActionType type, string binding)[] playerActions =
        {
            ("Use", InputActionType.Button, "<Mouse>/leftButton"), ("Cursor", InputActionType.Value, "<Mouse>/position"),
            ("Move", InputActionType.Value, "<Keyboard>/arrows"), ("Start", InputActionType.Button, "<Keyboard>/escape"),
        };

        /// <summary>The solo scene: the title screen over the table, the player, the Host, their shelves, the deck and the sequences.</summary>
        public static void BuildSolo()
        {
            var boot = new HashSet<MonoBehaviour>(Object.FindObjectsOfType<MonoBehaviour>(true));
            using (Engine.DeferAwake())
            {
                var table = new GameObject("Table");
                Collider playerField = Box(table, "PlayerField", new Vector3(0, 0, 1.5f), new Vector3(8, 2, 4));
                Collider hostField = Box(table, "HostField", new Vector3(0, 0, 4.5f), new Vector3(8, 2, 4));

                var host = BuildHost(hostField);
                var player = new GameObject("Player (AI seat)").AddComponent<AIPlayer>()
                    .Set("teamNumber", 1).Set("moveOnTurn", (byte)1).Set("fieldBounds", playerField);

                var playerShelf = Shelf("PlayerShelf", new Vector3(0, 0, -3));
                var hostShelf = Shelf("HostShelf", new Vector3(0, 0, 9));
                var lift = Child(playerShelf.gameObject, "UtilityLift").AddComponent<UtilityLift>();

                var game = new GameObject("GameLogic").AddComponent<GameLogic>()
                    .Set("cardDeck", new GameObject("CardDeck").AddComponent<CardDeck>().Set("acreCardPrefab", CardPrefab()))
                    .Set("cardOffset", new Vector2(1, 1))
                    .Set("openingCardPositions", new[] { new MatrixCoordinates(0, 2), new MatrixCoordinates(0, 4), new MatrixCoordinates(6, 2), new MatrixCoordinates(6, 4) })
                    .Set("victoryCardIndex", 45).Set("gameOverCardIndex", 3)
                    .Set("playerFieldBounds", new List<Collider> { playerField, hostField })
                    .Set("aIPlayers", new[] { player, host })
                    .Set("utilityShelves", new List<UtilityShelf> { playerShelf, hostShelf });

                var controller = BuildPlayer(lift);
                new GameObject("ForestFireManager").AddComponent<ForestFireManager>();
                new GameObject("Dialogue").AddComponent<Dialogue>();
                new GameObject("ShopDeck").AddComponent<ShopDeck>();
                new GameObject("DoorLockedSequence").AddComponent<DoorLockedSequence>();
                var sequence = new GameObject("TutorialSequence").AddComponent<TutorialSequence>();
                sequence.transform.position = controller.transform.position;   // the intro starts when the player is in its trigger radius
                BuildTitleScreen(sequence);
                ScenePlaceholders(boot);
            }
        }

        /// <summary>The title screen's canvas and its buttons: start game, multiplayer (at its end the online scenes load:
        /// the first of them follows this scene in build order) and exit.</summary>
        static void BuildTitleScreen(TutorialSequence _sequence)
        {
            var canvas = new GameObject("(Canvas) Title Screen").AddComponent<Canvas>();
            canvas.gameObject.SetActive(false);   // shown by InitializeTitleScreen
            Button("Start Game", canvas.gameObject).onClick.AddListener(_sequence.Title_StartGame);
            Button("Multiplayer", canvas.gameObject).onClick.AddListener(_sequence.StartMultiplayer);
            Button("Exit Game", canvas.gameObject).onClick.AddListener(_sequence.Title_ExitGame);
            var multiplayerEnd = new UnityEvent();
            multiplayerEnd.AddListener(() => SceneManager.LoadScene(1));
            var redEye = new GameObject("tRedEye");
            redEye.AddComponent<AudioSource>();
            _sequence.Set("titleScreenUI", canvas).Set("tRedEye", redEye).Set("OnStartMultiplayer_RT_End", multiplayerEnd);
        }

        static Button Button(string _name, GameObject _parent)
        {
            var button = Child(_parent, "(Button) " + _name).AddComponent<Button>();
            Child(button.gameObject, "Text (TMP)").AddComponent<TextMeshProUGUI>().text = _name;
            return button;
        }

        /// <summary>The Host: its AIPlayer seat and the CinematicRig that plays its animations.</summary>
        static AIPlayer BuildHost(Collider _field)
        {
            var host = new GameObject("Host");
            host.transform.position = new Vector3(0, 0, 8);
            var rig = Child(host, "CinematicRig").AddComponent<CinematicRig>();
            return host.AddComponent<AIPlayer>()
                .Set("teamNumber", 2).Set("fieldBounds", _field).Set("cinematicRig", rig);
        }

        /// <summary>The player: the camera with NewPlayerController, its PlayerInput and the restart UI.</summary>
        static NewPlayerController BuildPlayer(UtilityLift _lift)
        {
            var go = new GameObject("Player Camera");
            go.transform.position = new Vector3(0, 6, -4);
            go.transform.LookAt(new Vector3(0, 0, 3));
            var camera = go.AddComponent<Camera>();
            var input = go.AddComponent<PlayerInput>();
            var controller = go.AddComponent<NewPlayerController>();
            var asset = ScriptableObject.CreateInstance<InputActionAsset>();
            var map = asset.AddActionMap("Player");
            foreach (var (action, type, binding) in playerActions) map.AddAction(action, type, binding);
            input.actions = asset;
            foreach (var e in input.actionEvents)
            {
                var handler = (Action<InputAction.CallbackContext>)Delegate.CreateDelegate(typeof(Action<InputAction.CallbackContext>), controller,
                    "Input_" + e.actionName.Substring(e.actionName.IndexOf('/') + 1));
                e.AddListener(new UnityAction<InputAction.CallbackContext>(handler));
            }
            var exit = Child(go, "(Canvas) Restart Game").AddComponent<ExitGameController>();
            controller.Set("cursorCamera", camera).Set("exitGameController", exit);
            return controller;
        }

        /// <summary>The deck's card: a card mesh with its two material slots, the highlight, its gamepad focus and outline.</summary>
        public static GameObject CardPrefab() => Engine.Prefab("AcreCard", card =>
        {
            card.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material("Card Back"), new Material("Card Face") };
            var highlight = Child(card, "Highlight");
            highlight.AddComponent<SpriteRenderer>();
            card.AddComponent<BoxCollider>();
            card.AddComponent<GamepadNav>();
            var outline = card.AddComponent<Outline>();
            Placeholders(card.AddComponent<AcreCard>()
                .Set("highlight", highlight)
                .Set("outlineFlashing", card.AddComponent<OutlineFlashing>().Set("outlineRef", outline)));
        });

        static GameObject UtilityPrefab(UtilityType _type) => Engine.Prefab(_type.ToString(), u =>
        {
            u.AddComponent<BoxCollider>();
            Placeholders(u.AddComponent<Utility>().Set("utilityType", _type));
        });

        /// <summary>A player's shelf of 2 x 3 lockers (spawned at Start) and the prefabs of its utilities.</summary>
        public static UtilityShelf Shelf(string _name, Vector3 _position)
        {
            var locker = Engine.Prefab("Locker", l =>
            {
                l.AddComponent<BoxCollider>();
                l.AddComponent<GamepadNav>();
                Placeholders(l.AddComponent<ShelfSlot>().Set("doorModel", Child(l, "Door")));
            });
            var prefabs = new UtilityShelf.UtilityPrefabs
            {
                Barrel = UtilityPrefab(UtilityType.X_BearTrap), Chainsaw = UtilityPrefab(UtilityType.Hatchet), Spyglass = UtilityPrefab(UtilityType.Spyglass),
                Water = UtilityPrefab(UtilityType.Water), Cuffs = UtilityPrefab(UtilityType.Crowbar), Arson = UtilityPrefab(UtilityType.Arson),
            };
            var shelf = new GameObject(_name).AddComponent<UtilityShelf>()
                .Set("ShelfSlotPrefab", locker).Set("utilityPrefabs", prefabs)
                .Set("shelfDimensions", new Vector2(3, 2)).Set("shelfSpacing", new Vector2(1, 1));
            shelf.transform.position = _position;
            return Placeholders(shelf);
        }

        static Collider Box(GameObject _parent, string _name, Vector3 _position, Vector3 _size)
        {
            var box = Child(_parent, _name).AddComponent<BoxCollider>();
            box.transform.position = _position;
            box.size = _size;
            return box;
        }

        static GameObject Child(GameObject _parent, string _name)
        {
            var child = new GameObject(_name);
            child.transform.SetParent(_parent.transform, false);
            return child;
        }

        #region Placeholders
        /// <summary>Engine types that are abstract in a field's declaration, and the concrete placeholder added for them.</summary>
        static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>
        {
            [typeof(Renderer)] = typeof(MeshRenderer), [typeof(Collider)] = typeof(BoxCollider), [typeof(TMP_Text)] = typeof(TextMeshProUGUI),
            [typeof(Graphic)] = typeof(Image), [typeof(Behaviour)] = typeof(Light),
        };

        static bool IsProject(Type _type) => _type.Assembly == typeof(DebugConsole).Assembly || _type.Assembly == typeof(GameLogic).Assembly;

        /// <summary>Fills the empty serialized references of every project component in the loaded scene (see Placeholders).</summary>
        static void ScenePlaceholders(HashSet<MonoBehaviour> _boot)
        {
            foreach (var component in Object.FindObjectsOfType<MonoBehaviour>(true).Where(c => IsProject(c.GetType()) && !_boot.Contains(c)).ToArray())
                Placeholders(component, true);
        }

        /// <summary>Fills each serialized reference _component leaves empty (fields of the project's classes) with a blank
        /// placeholder: a scene object of a project type the scene holds (when _inScene), else a child object named after the
        /// field holding the component (001's components too), a blank one-second clip, a named material, a ScriptableObject,
        /// an empty array or list, a new UnityEvent or AudioSFX.</summary>
        public static T Placeholders<T>(T _component, bool _inScene = false) where T : Component
        {
            for (var type = _component.GetType(); type != null && IsProject(type); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsNotSerialized || (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)) continue;
                    object current = field.GetValue(_component);
                    if (current is AudioSFX sfx && sfx.audioClip == null) sfx.audioClip = Clip(field.Name);
                    if (current is Object o ? o != null : current != null) continue;
                    var value = Placeholder(_component.gameObject, field.Name, field.FieldType, _inScene);
                    if (value != null) field.SetValue(_component, value);
                }
            return _component;
        }

        static AudioClip Clip(string _name) => AudioClip.Create(_name, 44100, 1, 44100, false);

        static object Placeholder(GameObject _owner, string _name, Type _type, bool _inScene)
        {
            if (_type == typeof(GameObject)) return Child(_owner, _name);
            if (_type == typeof(Transform)) return Child(_owner, _name).transform;
            if (_type == typeof(RectTransform)) return Child(_owner, _name).AddComponent<RectTransform>();
            if (typeof(Component).IsAssignableFrom(_type))
            {
                if (IsProject(_type))
                {
                    var found = _inScene ? Object.FindObjectOfType(_type, true) : null;
                    if (found != null || _type.Assembly != typeof(DebugConsole).Assembly || _type.IsAbstract) return found;
                    var holder = Child(_owner, _name);
                    holder.AddComponent<RectTransform>();   // most of 001's components placed by a scene are UI
                    return Placeholders((Component)holder.AddComponent(_type), _inScene);
                }
                var made = concrete.TryGetValue(_type, out var c) ? c : _type;
                if (made.IsAbstract || made.IsInterface) return null;
                var element = Child(Child(_owner, _name + " (parent)"), _name);   // code may switch a UI element's parent
                if (typeof(Graphic).IsAssignableFrom(made)) element.AddComponent<RectTransform>();
                var component = element.AddComponent(made);
                if (component is Button button)
                {
                    button.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
                    Child(button.gameObject, "Text").AddComponent<Text>();
                    Child(button.gameObject, "Text (TMP)").AddComponent<TextMeshProUGUI>();
                }
                return component;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(_type) && !_type.IsAbstract) return ScriptableObject.CreateInstance(_type);
            if (_type == typeof(AudioClip)) return Clip(_name);
            if (_type == typeof(Material)) return new Material(_name);
            if (_type == typeof(AudioSFX)) return new AudioSFX { audioClip = Clip(_name) };
            if (_type == typeof(string)) return "";
            if (_type.IsArray) return _type.GetArrayRank() == 1 ? Array.CreateInstance(_type.GetElementType(), 0) : null;
            if (_type.IsGenericType && _type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(_type);
            if (typeof(UnityEventBase).IsAssignableFrom(_type) && !_type.IsAbstract) return Activator.CreateInstance(_type);
            return null;
        }
        #endregion
    }
}
