// The solo scene, as the start builds it (no scene files): the title screen and the table where the player plays
// against the AI Host are one scene (TutorialSequence turns the title screen into the game in place). The builder
// creates the objects the scene holds and wires their serialized fields; art and sounds are blank placeholders
// (Scenes.Placeholders fills every serialized reference a component leaves empty with a named blank object).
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
using static Selsarex.Scenes;

namespace Selsarex
{
    public static class SoloScenes
    {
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
                player.Set("cinematicRig", Rig(player.gameObject, "Player CinematicRig"));

                var playerShelf = Shelf("PlayerShelf", new Vector3(-6, 0, -1));
                var hostShelf = Shelf("HostShelf", new Vector3(1.5f, 0, 9));   // beside the Host (behind it, its seat hid the lockers from the player)
                var lift = Lift(playerShelf);
                Interactable("Trash Bin", "DISCARD UTILITY", new Vector3(-4, 0, -2.5f));
                Lift(hostShelf);

                var game = new GameObject("GameLogic").AddComponent<GameLogic>()
                    .Set("cardDeck", new GameObject("CardDeck").AddComponent<CardDeck>().Set("acreCardPrefab", CardPrefab()))
                    .Set("cardOffset", new Vector2(1, 1)).Set("fieldRotation", new Vector3(90, 0, 0))   // 7 x 7 cards on the table, rows along z
                    .Set("openingCardPositions", new[] { new MatrixCoordinates(0, 2), new MatrixCoordinates(0, 4), new MatrixCoordinates(6, 2), new MatrixCoordinates(6, 4) })
                    .Set("victoryCardIndex", 45).Set("gameOverCardIndex", 3)
                    .Set("playerFieldBounds", new List<Collider> { playerField, hostField })
                    .Set("aIPlayers", new[] { player, host })
                    .Set("utilityShelves", new List<UtilityShelf> { playerShelf, hostShelf });
                Child(game.gameObject, "(Particle Plane)");   // the table top the arson's gasoline splashes on
                game.transform.position = new Vector3(0, 0, 3);   // the field's centre: the player's rows 0-3 (z 0-3), the Host's 3-6
                game.Set("graveyardLocalPosition", new Vector3(4.5f, 0, 0));   // the graveyard stack beside the field (at the centre it lay under the middle column, where a click could hit it instead of the card)

                var exitStation = Station("Exit Camera", new Vector3(0, 3, -4), new Vector3(0, 2, -10));
                var controller = BuildPlayer(lift, exitStation).Set("cinematicRig", player.CinematicRig);
                new GameObject("ForestFireManager").AddComponent<ForestFireManager>()   // the field's fires, spawned at Start around the player's tower card
                    .Set("setupOnStart", true).Set("originAcreIndex", 3).Set("fireOffset", new Vector2(1, 1))
                    .Set("acreFirePrefab", Engine.Prefab("Acre Fire", f =>
                    {
                        f.AddComponent<ParticleSystem>();
                        var loop = f.AddComponent<AudioSource>();
                        loop.clip = AudioClip.Create("Fire Loop", 44100 * 10, 1, 44100, false);
                        loop.loop = true;
                    }));
                var dialogueBox = new GameObject("(Canvas) Dialogue");   // the Host's text box: a canvas in front of the camera
                dialogueBox.AddComponent<Canvas>();
                dialogueBox.AddComponent<Dialogue>();
                Shop(new GameObject("ShopDeck").AddComponent<ShopDeck>());
                var door = Interactable("Exit Door", "DOOR\nLocked.", new Vector3(0, 1, -10));   // the exit: locked (the gag), opened by the key
                var handle = Child(door.gameObject, "Handle");
                handle.transform.localPosition = new Vector3(0.4f, 0, 0.1f);
                door.OnUse.AddListener(door.gameObject.AddComponent<DoorLockedSequence>().Set("doorHandleRef", handle).Set("_lookFromLocalPoint", new Vector3(0, 0.5f, 2))
                    .Set("dropHeight", 0.05f).Set("freq", 6f).Set("dampening", 3f).Set("axisInfluence", new Vector3(1, 0, 0)).DoorLocked_Sequence);
                var sequence = new GameObject("TutorialSequence").AddComponent<TutorialSequence>()   // the tower's fall starts 5 s into its sound
                    .Set("pvs_sfxTowerFall", new AudioSFX { audioClip = AudioClip.Create("Tower Fall", 44100 * 8, 1, 44100, false) });
                sequence.transform.position = exitStation.transform.position;   // the intro starts when the player's camera is back at the exit
                BuildTitleScreen(sequence);
                var hostGI = Interactable("(GenericInteractable) Attack The Host", "HOST", host.transform.position + Vector3.up, sequence.OnUse_HostGI);   // named as the sequences find it
                game.OnPlayerVictory = new UnityEvent();
                game.OnPlayerVictory.AddListener(sequence.PlayerVictory_Sequence);
                game.OnPlayerDefeat = new UnityEvent();
                game.OnPlayerDefeat.AddListener(sequence.PlayerDefeat_Sequence);
                game.OnNextTurn = new UnityEvent();   // the scripted events, checked at each turn (NextTurn itself checks the fire music)
                foreach (UnityAction check in new UnityAction[] { sequence.CheckSirenMusicSequence, sequence.CheckLowBatterySequence,
                    sequence.CheckFinalPhaseMusicSequence, sequence.CheckFinalGambitSequence })
                    game.OnNextTurn.AddListener(check);
                UtilityTargets(sequence, hostShelf, hostGI);
                RulesOverview(sequence);
                ScriptedEvents(sequence, game, host, controller);
                ScenePlaceholders(boot);
            }
        }

        /// <summary>What the player's utilities reach besides the cards: the Host's lockers, locked (a crowbar breaks one open);
        /// the Host itself (its interactable takes a held utility: the spyglass's and the hatchet's events); on the defeat, the
        /// fireman mask's target (shown by the defeat sequence, in view of the player's shelf) and the hatchet the Host then uses.</summary>
        static void UtilityTargets(TutorialSequence _sequence, UtilityShelf _hostShelf, GenericInteractable _hostGI)
        {
            _hostShelf.Set("lockSlotsByDefault", true);
            _hostGI.Set("allowUseWhileHoldingUtility", true);
            _sequence.Set("gi_attackTheHostTrigger", _hostGI).Set("hatchetRef", UtilityPrefab(UtilityType.Hatchet))
                .Set("gi_acceptDealTrigger", Interactable("Accept Deal Trigger", "MASK\nPut it on.", new Vector3(-6, 1.5f, -2.5f), null, false));
        }

        /// <summary>The rules the Host explains after a short deck cut: beside the field, where the camera looks, an example redraw
        /// card and an example utility card; the fire extinguisher the Host puts out the player's example flip with.</summary>
        static void RulesOverview(TutorialSequence _sequence)
        {
            var point = new GameObject("Rules Look At Point");
            point.transform.position = new Vector3(4.5f, 0, 0.5f);
            _sequence.Set("fireCardTutorial_LookAtPoint", point.transform).Set("fireExtinguisherRef", UtilityPrefab(UtilityType.Water))
                .Set("exampleCard_Redraw", Interactable("Example Card Redraw", "REDRAW", new Vector3(4.2f, 0.05f, 0.5f)))
                .Set("exampleCard_Utility", Interactable("Example Card Utility", "UTILITY", new Vector3(4.8f, 0.05f, 0.5f)));
        }

        /// <summary>What starts the scripted events the turn checks do not: the lost-focus check loop, started again at each turn
        /// (it counts the seconds the window is out of focus during the player's turn); the pity difficulty of the title's menu
        /// under the player's camera ("???" until InitializeTitleScreen shows "Pity" in its place, once a normal game is won): it sets
        /// the difficulty and the Host's preset, and the game then started opens with the pity intro; with it, the pity level's reset.</summary>
        static void ScriptedEvents(TutorialSequence _sequence, GameLogic _game, AIPlayer _host, NewPlayerController _controller)
        {
            _game.OnNextTurn.AddListener(_sequence.LostFocusUpdateTimeLoop_Start);
            var menu = Child(_controller.gameObject, "(Canvas) Difficulty");
            menu.AddComponent<Canvas>();
            Button("??? (1)", menu);
            _sequence.Set("cullObjectsOnStart", new[] { Serialized.Get<Canvas>(_sequence, "titleScreenUI").gameObject, menu });   // what the title shows, hidden when the game starts
            var pity = Button("Pity", menu);
            pity.gameObject.SetActive(false);
            pity.onClick.AddListener(() => { _game.SetCurrentDifficulty((int)GameLogic.Difficulty.Pity); _host.SetDifficultyPreset((int)GameLogic.Difficulty.Pity); });
            Button("Reset Pity", pity.gameObject).onClick.AddListener(_sequence.ResetPityMode);   // beside it: the pity level back to 0, the title again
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
            _sequence.Set("uiNotification", BuildNotification(Glyphs()))
                .Set("tableTrigger", Interactable("Table Trigger", "TABLE\nPut the deck down.", new Vector3(0, 0.2f, -1.2f), null, false).gameObject)
                .Set("prop_tableDeck", CutStacks(_sequence, Interactable("Table Deck", "DECK\nCut the deck.", new Vector3(0, 0.2f, -1.2f), _sequence.CutShuffle_Sequence, false).gameObject));
            var victorySetPiece = Engine.Prefab("Title Screen Victory Set Piece", p =>
                Child(p, "roadSign.003").AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material("Road Sign") });
            var tableTop = new GameObject("Table Top").AddComponent<BoxCollider>();   // under the cards: where the cut stacks are put down
            tableTop.transform.position = new Vector3(0, -0.1f, 2.5f);   // from the deck's place (z -1.2) to the Host's edge
            tableTop.size = new Vector3(8, 0.1f, 9);
            _sequence.Set("tableCollider", tableTop).Set("dealStackOnFrames", new[] { 6, 12, 18, 24, 30, 36, 42 })   // the Host's deal animation puts down a column on each
                .Set("titleScreenUI", canvas).Set("titleScreenVictory_setPiece", victorySetPiece).Set("tRedEye", redEye).Set("OnStartMultiplayer_RT_End", multiplayerEnd);
        }

        /// <summary>The deck cut: the deck on the table is three stacks the player drags (held Use) along the table to reorder
        /// them (GrabStack), the Done button shown after the third reorder, and the frames of the Host's collect animation
        /// on which it picks up each stack.</summary>
        static GameObject CutStacks(TutorialSequence _sequence, GameObject _deck)
        {
            var stacks = new GameObject[3];
            for (int i = 0; i < stacks.Length; i++)
            {
                var stack = stacks[i] = Child(_deck, $"Card Stack {i}");
                stack.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.05f, 0.15f);   // narrower than the stacks' spread (0.125)
                var grab = stack.AddComponent<GenericInteractable>().Set("_desc", "CARDS").Set("_state", UseState.Ready);
                grab.OnUse = new UnityEvent();
                grab.OnUse.AddListener(() => _sequence.GrabStack(stack));
            }
            var canvas = new GameObject("(Canvas) Cut Shuffle").AddComponent<Canvas>();
            var done = Button("Done", canvas.gameObject);
            done.onClick.AddListener(_sequence.CutShuffle_Done);
            done.gameObject.SetActive(false);   // shown after the third reorder
            _sequence.Set("cardStacks", stacks).Set("collectStackOnFrames", new[] { 10, 20, 30 }).Set("btn_cutShuffleDone", done.gameObject);
            return _deck;
        }

        /// <summary>The pity shop (ShopDeck) on the table: its deck (burns in), three cards for sale drawn from it (the re-roll, then
        /// random utilities; each with its result text, embers and burn material), the credit balance, the Done button, the
        /// camera looking down on it (a card the cursor is on rises towards it) and each card's cost; bought cards line up nearer the player.</summary>
        static void Shop(ShopDeck _shop)
        {
            _shop.transform.position = new Vector3(0.6f, 0.2f, -0.9f);
            var deck = Interactable("Shop Table Deck", "DECK", new Vector3(0, 0.2f, -1.2f), null, false).gameObject;
            var model = Child(deck, "Deck Model");
            model.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material("Shop Deck") };
            Child(model, "(VFX) Embers").AddComponent<ParticleSystem>();
            var card = Engine.Prefab("Utility Card", c =>
            {
                c.transform.position = deck.transform.position;   // drawn from the deck
                c.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.01f, 0.14f);   // narrower than the cards' spread (0.125)
                c.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material("Card Back"), new Material("Card Face") };
                c.AddComponent<GamepadNav>();
                var result = Child(c, "(TMP) Result Text");
                result.AddComponent<UIShake>().Set("ui_target", result.AddComponent<RectTransform>());
                Child(result, "Text").AddComponent<TextMeshPro>().gameObject.SetActive(false);
                Child(c, "(VFX) Embers").AddComponent<ParticleSystem>();
                Child(c, "BurnMatRef").AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material("Card Burn") };
                Placeholders(c.AddComponent<GenericInteractable>().Set("_state", UseState.Ready));
            });
            var infoType = typeof(ShopDeck).GetNestedType("UtilityCardInfo", BindingFlags.NonPublic);
            var infos = Activator.CreateInstance(typeof(XtraOps.UDictionary<,>).MakeGenericType(typeof(UtilityType), infoType));
            var texts = new XtraOps.UDictionary<UtilityType, LocalizationManagerRuntime.Lowk>();
            foreach (var type in new[] { UtilityType.X_Re_Roll, UtilityType.Hatchet, UtilityType.Spyglass, UtilityType.Water, UtilityType.Crowbar, UtilityType.Arson })
            {
                var info = Activator.CreateInstance(infoType);
                infoType.GetField("UtilityType").SetValue(info, type);
                infoType.GetField("material").SetValue(info, new Material($"Card {type}"));
                infoType.GetField("Cost").SetValue(info, type == UtilityType.X_Re_Roll ? 9 : 12);
                infos.GetType().GetProperty("Item").SetValue(infos, info, new object[] { type });
                texts[type] = new LocalizationManagerRuntime.Lowk { TableName = "UI Text", EntryKeyName = $"ShopDeck.{type}" };
            }
            var balance = Child(_shop.gameObject, "Balance Text").AddComponent<TextMeshPro>();
            balance.gameObject.SetActive(false);
            var done = Interactable("Shop Done", "DONE", new Vector3(0.5f, 0.2f, -1.2f), _shop.Done, false);
            done.transform.SetParent(_shop.transform);
            _shop.Set("prop_tableDeck", deck).Set("deckModel", model).Set("burnMatRef", new Material("Burn"))
                .Set("camRef", Station("Shop Camera", new Vector3(0.15f, 0.9f, -1.25f), new Vector3(0.15f, 0.2f, -1.2f)))
                .Set("utilityCardPrefab", card.GetComponent<GenericInteractable>()).Set("utilityCardInfos", infos).Set("utilityCard_LKs", texts)
                .Set("balanceText", balance).Set("giDone", done);
            var purchased = _shop.GetType().GetField("purchasedCardsArrangement", BindingFlags.NonPublic | BindingFlags.Instance);
            var arrangement = purchased.GetValue(_shop);
            arrangement.Set("LocalRotation", new Vector3(0, 90, 0)).Set("CardOffset", 0.1f);   // a row along x
            purchased.SetValue(_shop, arrangement);
        }

        /// <summary>The input glyphs the prompts inject: the Use action's key on each device.</summary>
        static InputActionGlyphsTable Glyphs()
        {
            var table = ScriptableObject.CreateInstance<InputActionGlyphsTable>().Set("inputGlyphInjectionCommands", new[] { "InputGlyph.Use" });
            table.InputDeviceGlyphs["Use.Keyboard"] = "[E]";
            table.InputDeviceGlyphs["Use.Mouse"] = "[LMB]";
            table.InputDeviceGlyphs["Use.XInput"] = "(A)";
            return table;
        }

        /// <summary>The title's notification screen (unlocks, pity level, the utility-credit score counter with its pool of deposit texts).</summary>
        static UINotification BuildNotification(InputActionGlyphsTable _glyphs)
        {
            var screen = new GameObject("(Canvas) Notification");
            screen.AddComponent<Canvas>();
            screen.SetActive(false);
            var popup = Engine.Prefab("Deposit Text", p => { p.AddComponent<RectTransform>(); Ui<TextMeshProUGUI>(p, "Text"); });
            var pool = Child(screen, "Deposit Text Pool").AddComponent<GameObjectPool>().Set("prefab", popup).Set("size", 8);
            var counter = Ui<UIScoreCounter>(screen, "Score Counter").Set("tmpUGUI", Ui<TextMeshProUGUI>(screen, "Score")).Set("tmpPool", pool);
            var sound = Child(screen, "Notification SFX").AddComponent<AudioSFXSource>();
            return screen.AddComponent<UINotification>()
                .Set("sfxSrcNotification", sound).Set("tmpNotification", Ui<TextMeshProUGUI>(Ui<RectTransform>(screen, "Message Panel").gameObject, "Message"))
                .Set("tmpInputPrompt", Ui<TextMeshProUGUI>(screen, "Prompt")).Set("imgBlackout", Ui<Image>(screen, "Blackout"))
                .Set("inputActionGlyphsTable", _glyphs).Set("uiScoreCounter", counter)
                .Set("backgrounds", Enumerable.Range(0, 3).Select(i => Ui<Image>(screen, $"Background {i}").gameObject).ToArray());
        }

        static T Ui<T>(GameObject _parent, string _name) where T : Component
        {
            var go = Child(_parent, _name);
            go.AddComponent<RectTransform>();
            return go.TryGetComponent(out T existing) ? existing : go.AddComponent<T>();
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
            Child(host, "Body").AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material("Host Body") };   // burns away when the Host loses
            var rig = Rig(host, "CinematicRig");
            return host.AddComponent<AIPlayer>()
                .Set("teamNumber", 2).Set("fieldBounds", _field).Set("cinematicRig", rig);
        }

        /// <summary>A cinematic rig (root, head, hands) whose Animator plays its numbered animations (blank one-second states, no SFX queued).</summary>
        static CinematicRig Rig(GameObject _owner, string _name)
        {
            var rig = Child(_owner, _name);
            var redEyes = Child(rig, "(Prop) Red Eyes");   // the spyglass peek's prop, shown by the Host's peek
            redEyes.AddComponent<SpriteRenderer>();
            redEyes.AddComponent<AudioSource>();
            redEyes.SetActive(false);
            var metaData = new XtraOps.UDictionary<string, string>();   // where its cinematics stand and look
            foreach (var (key, value) in Scenes.RigCinematicData.Concat(new[] {
                ("useHatchet_rootPosition", "(0, 0, -1.5)"), ("useHatchet_rootRotation", "(0, 0, 0)"),
                ("useArson_rootPosition", "(0, 0, -1.5)"), ("useArson_rootRotation", "(0, 0, 0)"),
                ("useWater_pinPullFrame", "10"), ("useWater_pinPullDistance", "0.1"), ("useWater_releaseFrame", "20"), ("useWater_spoonDropDistance", "0.2"),
                ("hatchetOnHost_lookFromLocalPoint", "(0, 0.5, -1.5)"), ("hatchetOnHost_buriedLocalPosition", "(0, 0, 0)"), ("hatchetOnHost_buriedRotation", "(0, 0, 0)"),
                ("hatchetOnHost_rootObjectName", "Head"), ("hatchetOnHost_eLerpSteepness", "2"),   // the hatchet thrown into the Host's head
                ("useMask_holdPosition", "(0, 0, 0.3)"), ("useMask_holdRotation", "(0, 0, 0)"), ("useMask_darkenQFrame", "30"), ("useMask_darkenDuration", "20") }))   // the fireman mask put on
                metaData[key] = value;
            var animations = Enumerable.Range(0, 16).Select(i => new AnimationClipSfxQueue_KVP { key = $"anim_{i:00}", value = new AnimationClipSfxQueue[0] }).ToArray();
            return rig.AddComponent<CinematicRig>()
                .Set("root", Child(rig, "Root").transform).Set("head", Child(rig, "Head").transform)
                .Set("handR", Child(rig, "HandR").transform).Set("handL", Child(rig, "HandL").transform)
                .Set("animator", rig.AddComponent<Animator>()).Set("props", new[] { redEyes }).Set("metaData", metaData)
                .Set("animationClipSfxQueue_KVPs", animations);
        }

        /// <summary>The player: the camera with NewPlayerController, its PlayerInput and the restart UI.</summary>
        static NewPlayerController BuildPlayer(UtilityLift _lift, Camera _exitStation)
        {
            var go = new GameObject("Player Camera");
            go.transform.position = new Vector3(0, 6, -4);
            go.transform.LookAt(new Vector3(0, 0, 3));
            var camera = go.AddComponent<Camera>();
            camera.nearClipPlane = 0.01f;   // the deck cut looks at the stacks from 0.2 away
            var input = go.AddComponent<PlayerInput>();
            var controller = go.AddComponent<NewPlayerController>();
            HandInput(input, InputActions, controller);
            var navigation = Child(go, "(Canvas) Navigation").AddComponent<Canvas>();   // the on-screen arrows that turn the view, shown with the player's navigation
            controller.Set("NavigationUI", navigation).Set("UI_left", NavButton("Nav Left", navigation, controller.UI_NavLeft))
                .Set("UI_right", NavButton("Nav Right", navigation, controller.UI_NavRight));
            var exit = Child(go, "(Canvas) Restart Game").AddComponent<ExitGameController>();
            var volume = go.AddComponent<UnityEngine.Rendering.Volume>();   // the post-processing the endings darken
            volume.profile.Add<UnityEngine.Rendering.Universal.Vignette>();
            controller.Set("cursorCamera", camera).Set("exitGameController", exit).Set("volume", volume)
                .Set("titleCamera", Station("Title Camera", new Vector3(0, 8, -12), new Vector3(0, 2, 0)))
                .Set("titleCameraAlt", Station("Title Camera Alt", new Vector3(4, 8, -12), new Vector3(0, 2, 0)))
                .Set("fieldCamera", Station("Field Camera", new Vector3(0, 6, -4), new Vector3(0, 0, 3)))
                .Set("utilityShelfCamera", Station("Utility Shelf Camera", new Vector3(-5, 1.5f, -5), new Vector3(-5, 0.5f, -1)))
                .Set("utilityLiftCamera", Station("Utility Lift Camera", new Vector3(-5, 4, -4), new Vector3(-6, 0, -2.5f)))
                .Set("exitCamera", _exitStation);
            return controller;
        }

        /// <summary>An on-screen arrow of the navigation: its text (set by the view it leads to) and the deselection it is reset with.</summary>
        static Button NavButton(string _name, Canvas _navigation, UnityAction _onClick)
        {
            var button = Button(_name, _navigation.gameObject);
            button.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
            Child(button.gameObject, "Text").AddComponent<Text>();
            button.onClick.AddListener(_onClick);
            return button;
        }

        /// <summary>A station the player's camera moves to: a disabled camera placed and aimed.</summary>
        static Camera Station(string _name, Vector3 _position, Vector3 _lookAt)
        {
            var station = new GameObject(_name).AddComponent<Camera>();
            station.enabled = false;
            station.transform.position = _position;
            station.transform.LookAt(_lookAt);
            return station;
        }

        /// <summary>The deck's card: a card mesh with its two material slots, the highlight, its gamepad focus and outline.</summary>
        public static GameObject CardPrefab() => Engine.Prefab("AcreCard", card =>
        {
            card.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material("Card Back"), new Material("Card Face") };
            var highlight = Child(card, "Highlight");
            highlight.AddComponent<SpriteRenderer>();
            card.AddComponent<BoxCollider>().size = new Vector3(0.7f, 0.05f, 0.9f);
            card.AddComponent<GamepadNav>();
            var outline = card.AddComponent<Outline>();
            var acreCard = card.AddComponent<AcreCard>();
            var burner = Child(card, "Burner Card");   // the burning copy of the card, shown when it burns
            burner.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material("Card Burner") };
            burner.SetActive(false);
            Placeholders(acreCard.Set("burnerCard", burner)
                .Set("giDoubleDown", CardButton(card, "Double Down", new Vector3(-0.25f, 0.05f, -0.6f), acreCard.CinematicDoubleDown))
                .Set("giStand", CardButton(card, "Stand", new Vector3(0.25f, 0.05f, -0.6f), acreCard.CinematicStand))
                .Set("_lookFromLocalPoint", new Vector3(0.5f, 2.5f, -2f)).Set("peer_lookFromLocalPoint", new Vector3(0, 1.5f, -1f))   // the camera's view of a flip
                .Set("doubleDownResultText", ResultText(card))
                .Set("highlight", highlight)
                .Set("outlineFlashing", card.AddComponent<OutlineFlashing>().Set("outlineRef", outline)));
        });

        /// <summary>The text of the GenericInteractables a utility reacts to (its validDesc), by type.</summary>
        static readonly Dictionary<UtilityType, string> validDescs = new Dictionary<UtilityType, string>
        {
            [UtilityType.X_Deck] = "TABLE", [UtilityType.X_Key] = "DOOR", [UtilityType.X_FiremanMask] = "MASK",
        };

        /// <summary>The shaking text over a card that shows a double down's payout (STAND, SINGLE, JACKPOT, BUST ...).</summary>
        static TextMeshPro ResultText(GameObject _card)
        {
            var go = Child(_card, "Double Down Result Text");
            var rect = go.AddComponent<RectTransform>();
            var text = go.AddComponent<TextMeshPro>();
            go.AddComponent<UIShake>().Set("ui_target", rect);
            return text;
        }

        /// <summary>One of a card's two double-down buttons (inactive until the card prompts), low, before the card's near edge
        /// (its collider stays after the Host's double down: over the card it stopped the player's utilities reaching the card).</summary>
        static GenericInteractable CardButton(GameObject _card, string _name, Vector3 _localPosition, UnityAction _onUse)
        {
            var button = Child(_card, $"(GenericInteractable) {_name} (1)");   // named as the rules tutorial finds it
            button.transform.localPosition = _localPosition;
            button.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.1f, 0.2f);
            button.AddComponent<GamepadNav>();
            var interactable = button.AddComponent<GenericInteractable>().Set("_desc", _name.ToUpper());
            interactable.OnUse = new UnityEvent();
            interactable.OnUse.AddListener(_onUse);
            interactable.State = UseState.Inactive;   // shown, enabled and made ready by the card's prompt
            interactable.enabled = false;
            return interactable;
        }

        static GameObject UtilityPrefab(UtilityType _type) => Engine.Prefab(_type.ToString(), u =>
        {
            u.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
            var metaData = new XtraOps.UDictionary<string, string>();   // where its cinematic looks and moves it, how long
            foreach (var (_, key, value) in utilityMetaData.Where(m => m.type == _type)) metaData[key] = value;
            Placeholders(u.AddComponent<Utility>().Set("utilityType", _type).Set("_desc", _type.ToString().Replace("X_", "").ToUpper())
                .Set("validDesc", validDescs.TryGetValue(_type, out var valid) ? valid : "").Set("metaData", metaData)
                .Set("audioSFXes", Enumerable.Range(0, 6).Select(i => new AudioSFX { audioClip = Clip($"{_type} {i}") }).ToArray())
                .Set("_particleSystems", new[] { Child(u, "(VFX) Spill").AddComponent<ParticleSystem>(), Child(u, "(VFX) Flame").AddComponent<ParticleSystem>() })
                .Set("additionalObjects", new[] { Matchstick(u), Child(u, "(Prop) Spoon") }));   // the arson's gasoline and match (the water's pin), the water's spoon
        });

        static GameObject Matchstick(GameObject _utility)
        {
            var match = Child(_utility, "(Prop) Matchstick");
            match.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material("Matchstick") };
            return match;
        }

        /// <summary>The utilities' cinematic data by type: the key turned in the exit door's handle (door at (0, 1, -10), handle 0.4 right).</summary>
        static readonly (UtilityType type, string key, string value)[] utilityMetaData =
        {
            (UtilityType.X_Key, "keyUnlock_lookAtPoint", "(0.4, 1, -10)"), (UtilityType.X_Key, "keyUnlock_lookFromLocalPoint", "(0, 0.5, 2)"),
            (UtilityType.X_Key, "keyUnlock_initialPosition", "(0.4, 1, -9.5)"), (UtilityType.X_Key, "keyUnlock_finalPosition", "(0.4, 1, -9.85)"),
            (UtilityType.X_Key, "keyUnlock_initialRotation", "(0, 0, 0)"), (UtilityType.X_Key, "keyUnlock_finalRotation", "(0, 0, 90)"),
            (UtilityType.X_Key, "keyUnlock_insertLoopIterations", "25"), (UtilityType.X_Key, "keyUnlock_insertDeltatimeFactor", "5"),
            (UtilityType.X_Key, "keyUnlock_turnLoopIterations", "25"), (UtilityType.X_Key, "keyUnlock_turnDeltatimeFactor", "5"),
            (UtilityType.Water, "buriedLocalPosition", "(0, 0, 0)"), (UtilityType.Water, "buriedRotation", "(0, 0, 0)"),
            (UtilityType.Hatchet, "validDesc_2", "HatchetOnHost"), (UtilityType.Hatchet, "altDesc_2", "HOST\nStrike."),   // the hatchet used on the Host (whose text the sequence sets while it is held)
        };

        /// <summary>A clickable thing of the scene: a GenericInteractable with its text and a collider, its OnUse handing on to _onUse.</summary>
        static GenericInteractable Interactable(string _name, string _desc, Vector3 _position, UnityAction _onUse = null, bool _active = true)
        {
            var go = new GameObject(_name);
            go.transform.position = _position;
            go.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
            var interactable = go.AddComponent<GenericInteractable>().Set("_desc", _desc).Set("_state", UseState.Ready);
            interactable.OnUse = new UnityEvent();
            if (_onUse != null) interactable.OnUse.AddListener(_onUse);
            go.SetActive(_active);
            return interactable;
        }

        /// <summary>A player's shelf of 2 x 3 lockers (spawned at Start) and the prefabs of each UtilityType it delivers.</summary>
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
                Key = UtilityPrefab(UtilityType.X_Key), Deck = UtilityPrefab(UtilityType.X_Deck), FiremanMask = UtilityPrefab(UtilityType.X_FiremanMask),
            };
            var shelf = new GameObject(_name).AddComponent<UtilityShelf>()
                .Set("ShelfSlotPrefab", locker).Set("utilityPrefabs", prefabs)
                .Set("shelfDimensions", new Vector2(3, 2)).Set("shelfSpacing", new Vector2(1, 1));
            shelf.transform.position = _position;
            return Placeholders(shelf);
        }

        /// <summary>A shelf's delivery lift: its own locker (the utility rides in it), the dismiss button, the false wall and the
        /// interior's two materials; closed below the shelf, open beside its lockers (lockers lie in a 3 x 2 grid from the shelf's position along x and z).</summary>
        static UtilityLift Lift(UtilityShelf _shelf)
        {
            var go = Child(_shelf.gameObject, "UtilityLift");
            var lift = go.AddComponent<UtilityLift>();
            go.AddComponent<BoxCollider>().isTrigger = true;   // the lift's own (first in its hierarchy: a pity delivery turns it off, not its locker's)
            var locker = Child(go, "Lift Locker");
            locker.AddComponent<BoxCollider>();
            locker.AddComponent<GamepadNav>();
            locker.AddComponent<ShelfSlot>().Set("doorModel", Child(locker, "Door"));
            var dismiss = Child(go, "Dismiss Button");
            dismiss.transform.localPosition = new Vector3(0, 0.6f, 0);
            dismiss.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.2f, 0.3f);
            var button = dismiss.AddComponent<GenericInteractable>();
            button.OnUse = new UnityEvent();
            button.OnUse.AddListener(lift.Dismiss);
            var renderer = Child(go, "Interior").AddComponent<MeshRenderer>();
            var baseMat = new Material("Lift Interior");
            renderer.sharedMaterials = new[] { baseMat };
            return lift.Set("shelfSlot", locker.GetComponent<ShelfSlot>()).Set("dismissButton", button)
                .Set("positionClosed", new Vector3(0, -3, -1.5f)).Set("positionOpen", new Vector3(0, 0, -1.5f))
                .Set("mainRenderer", renderer).Set("baseMat", baseMat).Set("darkMat", new Material("Lift Interior Dark"));
        }

        static Collider Box(GameObject _parent, string _name, Vector3 _position, Vector3 _size)
        {
            var box = Child(_parent, _name).AddComponent<BoxCollider>();
            box.transform.position = _position;
            box.size = _size;
            box.isTrigger = true;   // a player's half of the field: clicks go through it to the cards
            return box;
        }

        /// <summary>Fills the empty serialized references of every project component in the loaded scene (Scenes.Placeholders).</summary>
        static void ScenePlaceholders(HashSet<MonoBehaviour> _boot)
        {
            foreach (var component in Object.FindObjectsOfType<MonoBehaviour>(true).Where(c => IsProject(c.GetType()) && !_boot.Contains(c)).ToArray())
                Placeholders(component, true);
        }
    }
}
