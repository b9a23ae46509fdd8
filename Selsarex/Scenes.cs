// The game's scenes, as the start builds them (no scene files): one builder per scene, in build order.
// A builder creates the GameObjects and components the scene would hold and wires their serialized
// fields; the project's own Awake/Start do the rest.
using BraleDor;
using LocalizationManagerRuntime;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using XtraOps;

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
                .Set("liaCFG", new DebugConsole.LogInputActionsCFG { inputActionsAsset = SoloScenes.InputActions });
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

        static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }
}
