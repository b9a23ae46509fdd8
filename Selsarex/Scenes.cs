// The game's scenes, as the start builds them (no scene files): one builder per scene, in build order.
// A builder creates the GameObjects and components the scene would hold and wires their serialized
// fields; the project's own Awake/Start do the rest. What the builders share stands here too: the players'
// input actions and the placeholders of the serialized references a builder leaves empty.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using BraleDor;
using LocalizationManagerRuntime;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using XtraOps;
using Object = UnityEngine.Object;

namespace Selsarex
{
    public static class Scenes
    {
        public static void Register()
        {
            // 0: the game's first scene, where every SceneLoadClean(0) returns (003 after an ending or a restart, 002 from
            // its menus): the persistent objects, then the title screen over the solo table (Selsarex/SoloScenes.cs).
            SceneManager.RegisterScene("Selsarex", () => { BuildBoot(); SoloScenes.BuildSolo(); });
            OnlineScenes.Register();                                      // 1 OnlineMenu, 2 OnlineRoom, 3 error (Selsarex/OnlineScenes.cs)
            SceneManager.RegisterScene("Boot", BuildBoot);                // the persistent objects alone, loaded by name
        }

        /// <summary>The first scene: the persistent objects of the game.</summary>
        static void BuildBoot()
        {
            new GameObject("ForceInitializer").AddComponent<ForceInitializer>();
            new GameObject("GameConfig").AddComponent<GameConfig>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            BuildDebugConsole();
            BuildMusicManager(BuildSFXSourcePool());
            var localization = new GameObject("LocalizationManager").AddComponent<LocalizationManager>();
            localization.Set("localeCodeIndexMap", new[] { "en", "ru" });
        }

        /// <summary>The dev console: a canvas (hidden until backquote opens it) holding the console, the log text in a
        /// scroll view and the input field. ForceInitializer initializes the console while it is hidden.</summary>
        static void BuildDebugConsole()
        {
            var canvas = new GameObject("(Canvas) Debug Console").AddComponent<Canvas>();
            canvas.gameObject.SetActive(false);
            Object.DontDestroyOnLoad(canvas.gameObject);                  // the console stays through "map"

            var scrollRect = Child(canvas.gameObject, "Scroll View").AddComponent<ScrollRect>();
            scrollRect.content = Child(scrollRect.gameObject, "Content").AddComponent<RectTransform>();
            scrollRect.verticalScrollbar = Child(scrollRect.gameObject, "Scrollbar Vertical").AddComponent<Scrollbar>();
            var logText = InputField(scrollRect.content.gameObject, "(TMP) Debug Console Log", "(TMP) Debug Console Log Text");
            var input = InputField(canvas.gameObject, "(TMP) Debug Console Input", "Text");
            input.onEndEdit.AddListener(_ => DebugConsole.tmpInputField_OnEndEdit(input));

            canvas.gameObject.AddComponent<DebugConsole>()
                .Set("debugConsoleLogUI", canvas)
                .Set("tmp_InputField", input)
                .Set("tmp_LogTextGUI", logText)
                .Set("uiScrollRect", scrollRect)
                .Set("debugCommandEvents", new DebugCommandEvent[0])
                .Set("InputOut_UnityEvent", new UnityEvent<string>())
                .Set("OnConsoleOpen", new UnityEvent())
                .Set("OnConsoleClose", new UnityEvent())
                .Set("liaCFG", new DebugConsole.LogInputActionsCFG { inputActionsAsset = InputActions });
        }

        static TMP_InputField InputField(GameObject parent, string name, string textName)
        {
            var field = Child(parent, name).AddComponent<TMP_InputField>();
            field.textComponent = Child(field.gameObject, textName).AddComponent<TextMeshProUGUI>();
            return field;
        }

        /// <summary>The SFX pool: a pooled AudioSource prefab and the game's audio mixer with its groups and exposed parameters.</summary>
        /// <summary>The rig data both games' CinematicRigs read: where the tap on the table and the arson look, and the
        /// animation frames the arson's props show and move on.</summary>
        internal static readonly (string, string)[] RigCinematicData = {
            ("taptap_lookAtPoint", "(0, 0.8, 0)"), ("taptap_lookFromLocalPoint", "(0, 1.2, 1.5)"),
            ("useArson_handRPositionOffset", "(0, 0, 0)"), ("useArson_handRRotationOffset", "(0, 0, 0)"),
            ("useArson_handLPositionOffset", "(0, 0, 0)"), ("useArson_handLRotationOffset", "(0, 0, 0)"),
            ("useArson_matchstick_handRPositionOffset", "(0, 0, 0)"), ("useArson_matchstick_handRRotationOffset", "(0, 0, 0)"),
            ("useArson_visibleFrame", "5"), ("useArson_changeHandsFrame", "10"), ("useArson_gasolineVFX_frame", "15"),
            ("useArson_changeHandsLRFrame", "20"), ("useArson_invisibleFrame", "25"), ("useArson_matchstickToss_frame", "30"),
            ("useArson_matchstickTossHeight", "0.5"), ("useArson_matchstickToss_duration", "20"),
            ("useArson_cam1_lookAtPoint", "(0, 0.8, 0)"), ("useArson_cam1_lookFromPoint", "(0, 1.2, 1.5)"),
            ("useArson_cam2_lookAtPoint", "(0, 0, 0)"), ("useArson_cam2_lookFromPoint", "(0, 1.5, 1)") };

        internal static AudioMixerGroup BuildSFXSourcePool()
        {
            var exposed = new[] { "master.Volume", "music.Volume", "music.Lowpass", "sfx.Volume", "sfxDiegetic.Volume",
                "sfxDiegeticBoosted.Volume", "sfxNondiegetic.Volume", "sfxIsolated.Volume" };
            var mixer = new AudioMixer("MasterMixer", exposed);
            var music = new AudioMixerGroup(mixer, "Music");

            new GameObject("SFXSourcePool").AddComponent<SFXSourcePool>()
                .Set("entSfxSource", Engine.Prefab("SFX Source", p => p.AddComponent<AudioSource>()))
                .Set("masterAudioMixerGroup", new AudioMixerGroup(mixer, "Master"))
                .Set("amg_Music", music)
                .Set("amg_sfxDiegetic", new AudioMixerGroup(mixer, "SFX Diegetic"))
                .Set("amg_sfxDiegeticBoosted", new AudioMixerGroup(mixer, "SFX Diegetic Boosted"))
                .Set("amg_sfxNondiegetic", new AudioMixerGroup(mixer, "SFX Nondiegetic"))
                .Set("amg_sfxIsolated", new AudioMixerGroup(mixer, "SFX Isolated"))
                .Set("excludeKeywords", new string[0])
                .Set("mixerExposedParams", exposed);
            return music;
        }

        /// <summary>The music player: two AudioSources (the second for overlapping loops) and the game's tracks as blank two-minute clips.</summary>
        internal static void BuildMusicManager(AudioMixerGroup music)
        {
            var go = new GameObject("MusicManager");
            var source = go.AddComponent<AudioSource>();
            go.AddComponent<AudioSource>();
            var tracks = new UDictionary<string, AudioSFX>();
            foreach (var name in new[] { "lobby", "intro", "intro2", "main", "yourTurn", "yourTurnToMain", "pity", "finalPhase", "openTheGame" })
                tracks[name] = new AudioSFX { audioClip = AudioClip.Create(name, 44100 * 120, 2, 44100, false), audioMixerGroup = music };

            go.AddComponent<MusicManager>()
                .Set("musicAudioSource", source)
                .Set("tracks", tracks)
                .Set("matchPitchToTimescale", true);
        }

        internal static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        #region Input
        /// <summary>The players' input actions, each handed to the player camera's handler of that name (NewPlayerController's in the
        /// solo game, CameraController's in the room): Cursor the mouse, Use its left button or E, Move the arrows (bound in
        /// BuildInputActions), Start Escape, CursorJoystick the gamepad's stick (it moves the focus between targets).</summary>
        static readonly (string action, InputActionType type, string binding)[] playerActions =
        {
            ("Cursor", InputActionType.Value, "<Mouse>/position"), ("Use", InputActionType.Button, "<Mouse>/leftButton"),
            ("Move", InputActionType.Value, null), ("Start", InputActionType.Button, "<Keyboard>/escape"),
            ("CursorJoystick", InputActionType.Value, "<Gamepad>/leftStick"),
        };

        /// <summary>The game's input actions asset: the solo player's PlayerInput uses it, and the dev console logs its actions
        /// (BuildDebugConsole). The room's camera gets its own copy of the same actions.</summary>
        internal static readonly InputActionAsset InputActions = BuildInputActions();

        internal static InputActionAsset BuildInputActions()
        {
            var asset = ScriptableObject.CreateInstance<InputActionAsset>();
            var map = asset.AddActionMap("Player");
            foreach (var (action, type, binding) in playerActions) map.AddAction(action, type, binding);
            map.FindAction("Use").AddBinding("<Keyboard>/e");
            map.FindAction("Move").AddCompositeBinding("2DVector").With("Up", "<Keyboard>/upArrow").With("Down", "<Keyboard>/downArrow")
                .With("Left", "<Keyboard>/leftArrow").With("Right", "<Keyboard>/rightArrow");
            return asset;
        }

        /// <summary>Gives the PlayerInput its actions and hands each one to the handler's Input_ method of the action's name.</summary>
        internal static void HandInput(PlayerInput input, InputActionAsset actions, MonoBehaviour handler)
        {
            input.actions = actions;
            foreach (var e in input.actionEvents)
                e.AddListener((UnityAction<InputAction.CallbackContext>)Delegate.CreateDelegate(typeof(UnityAction<InputAction.CallbackContext>), handler,
                    "Input_" + e.actionName.Substring(e.actionName.IndexOf('/') + 1)));
        }
        #endregion

        #region Placeholders
        /// <summary>Engine types that are abstract or a base in a field's declaration, and the concrete placeholder added for them.</summary>
        static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>
        {
            [typeof(Renderer)] = typeof(MeshRenderer), [typeof(Collider)] = typeof(BoxCollider), [typeof(TMP_Text)] = typeof(TextMeshProUGUI),
            [typeof(Graphic)] = typeof(Image), [typeof(Selectable)] = typeof(Button), [typeof(Behaviour)] = typeof(Light),
        };

        /// <summary>Game objects a field holds only while the game runs (a locker's utility, a seat's player, the card last flipped ...),
        /// and the solo shelf's lift, which its builder adds after the shelf: left empty, unless the scene holds one.</summary>
        static readonly Type[] playState = { typeof(Utility), typeof(AcreCard), typeof(ZaltaTix.AIPlayer), typeof(UtilityShelf), typeof(GameLogic),
            typeof(ZaltaTix.UtilityLift), typeof(DalmeTia.Utility), typeof(DalmeTia.AcreCard), typeof(DalmeTia.AIPlayer), typeof(DalmeTia.UtilityShelf), typeof(DalmeTia.GameLogic) };

        internal static bool IsProject(Type type) =>
            type.Assembly == typeof(DebugConsole).Assembly || type.Assembly == typeof(GameLogic).Assembly || type.Assembly == typeof(DalmeTia.GameLogic).Assembly;

        internal static AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

        /// <summary>Fills each serialized reference the component leaves empty (fields of the project's classes) with a blank placeholder,
        /// as an artist's scene would hold one: a scene object of a project type the scene holds (when inScene), else a child object named
        /// after the field, holding a component of its type (an engine component under a parent of its own: code may switch a UI element's
        /// parent; a project component's fields filled in turn, one level deeper), a blank one-second clip, a named material, a blank
        /// texture, a ScriptableObject, "" for a string, an empty array or list, a new UnityEvent, or a new instance of a serializable class
        /// of the game, whose references are filled alike. Fields already set are kept.</summary>
        internal static T Placeholders<T>(T component, bool inScene = false) where T : Component
        {
            Fill(component, component.gameObject, 2, inScene);
            return component;
        }

        static void Fill(object target, GameObject owner, int depth, bool inScene)
        {
            for (var type = target.GetType(); IsProject(type); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsNotSerialized || (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)) continue;
                    object value = field.GetValue(target);
                    object filled = Placeholder(field.FieldType, value, owner, field.Name, depth, inScene);
                    if (!ReferenceEquals(filled, value) || field.FieldType.IsValueType) field.SetValue(target, filled);
                }
        }

        static object Placeholder(Type type, object value, GameObject owner, string name, int depth, bool inScene)
        {
            if (typeof(Object).IsAssignableFrom(type)) return value is Object o && o != null ? value : Make(type, owner, name, depth, inScene);
            if (type == typeof(string)) return value ?? "";
            if (type.IsArray) return value ?? (type.GetArrayRank() == 1 ? Array.CreateInstance(type.GetElementType(), 0) : null);
            if (type.IsGenericType && typeof(IList).IsAssignableFrom(type)) return value ?? Activator.CreateInstance(type);
            if (typeof(UnityEventBase).IsAssignableFrom(type) && !type.IsAbstract) return value ?? Activator.CreateInstance(type);
            if (!type.IsSerializable || type.IsPrimitive || type.IsEnum || !IsProject(type) || type == typeof(Lowk) || depth <= 0) return value;   // a Lowk keeps its keys as set
            value ??= type.IsAbstract ? null : type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);   // Unity never leaves one null
            if (value is AudioSFX sfx && sfx.audioClip == null) sfx.audioClip = Clip(name);   // a sound's clip is named after its field
            if (value != null) Fill(value, owner, depth - 1, inScene);
            return value;
        }

        static Object Make(Type type, GameObject owner, string name, int depth, bool inScene)
        {
            if (type == typeof(GameObject)) return Child(owner, name);
            if (type == typeof(Transform)) return Child(owner, name).transform;
            if (type == typeof(RectTransform)) return Child(owner, name).AddComponent<RectTransform>();
            if (typeof(Component).IsAssignableFrom(type) && IsProject(type))
            {
                var found = inScene ? Object.FindObjectOfType(type, true) : null;
                if (found != null || type.IsAbstract || Array.IndexOf(playState, type) >= 0) return found;
                var holder = Child(owner, name);
                if (type == typeof(UIScrollViewList)) ScrollList(holder);
                var made = holder.GetComponent(type) ?? holder.AddComponent(type);
                if (depth > 1) Fill(made, holder, depth - 1, inScene);
                return made;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                var made = concrete.TryGetValue(type, out var c) ? c : type;
                if (made.IsAbstract || made.IsInterface) return null;
                var element = Child(Child(owner, name + " (parent)"), name);
                if (typeof(Graphic).IsAssignableFrom(made) || typeof(Selectable).IsAssignableFrom(made)) element.AddComponent<RectTransform>();
                var component = element.AddComponent(made);
                if (component is Renderer renderer) renderer.sharedMaterials = new[] { new Material(name) };
                if (component is Collider collider) collider.isTrigger = true;   // a blank stand-in: clicks go through it
                if (component is Button button)
                {
                    button.gameObject.AddComponent<EventTrigger>();
                    Child(button.gameObject, "Text").AddComponent<Text>();
                    Child(button.gameObject, "Value").AddComponent<TextMeshProUGUI>();   // the label (the room menu's code finds it by name)
                }
                return component;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return type.IsAbstract ? null : ScriptableObject.CreateInstance(type);
            if (type == typeof(AudioClip)) return Clip(name);
            if (type == typeof(Material)) return new Material(name);
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(2, 2);
            return null;
        }

        /// <summary>A scroll view list: its content holds the hidden item template (a button with a label) it copies.</summary>
        static void ScrollList(GameObject list)
        {
            list.AddComponent<RectTransform>();
            var scroll = list.AddComponent<ScrollRect>();
            scroll.content = Child(list, "Content").AddComponent<RectTransform>();
            var template = Child(scroll.content.gameObject, "Item");
            template.AddComponent<RectTransform>();
            var button = template.AddComponent<Button>();
            new GameObject("Label", typeof(RectTransform), typeof(TextMeshProUGUI)).transform.SetParent(template.transform, false);
            template.SetActive(false);
            var scrollbar = Child(list, "Scrollbar").AddComponent<Scrollbar>();
            list.AddComponent<UIScrollViewList>().Set("keyButtonPrefab", button).Set("scrollbar", scrollbar);
        }
        #endregion
    }
}
