/*
 * Checks world systems under the test engine: the forest fire grid and its audio culling, the burn
 * material effect, an interactable and the object pool, debug line drawing, and the strings that
 * build card glyphs. The constructor subscribes to Unity's log callback and Dispose unsubscribes
 * before the base cleanup, so each test collects log text in logs and can assert on warnings such
 * as an exhausted pool or a foreign despawn.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BraleDor;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using XtraOps.Types;
using Xunit;

namespace Selsarex.Tests
{
    /// <summary>001_Selsarex: forest fires, the burn effect, interactables and the object pool, debug drawing and the card glyph helpers.</summary>
    public class WorldTests : EngineTest
    {
        /// <summary>
        /// Holds the log texts seen during one test; xUnit creates a new instance for each test, so
        /// the list starts empty every time.
        /// </summary>
        readonly List<string> logs = new List<string>();

        public WorldTests() => Application.logMessageReceived += OnLog;
        /// <summary>
        /// Unsubscribing first stops a finished test's list from collecting logs written by later
        /// tests.
        /// </summary>
        public override void Dispose() { Application.logMessageReceived -= OnLog; base.Dispose(); }
        void OnLog(string text, string stack, LogType type) => logs.Add(text);

        [Fact]
        public void ForestFires_GridStartsStopsAndKeepsOnlyTheClosestAudible()
        {
            Boot.Load();
            var prefab = Engine.Prefab("Acre Fire", p =>
            {
                // Each fire carries one particle system, which the test counts to learn how many
                // fires exist.
                new GameObject("flames").AddComponent<ParticleSystem>().transform.SetParent(p.transform);
                var loop = p.AddComponent<AudioSource>();   // a fire's loop: audible from wherever its random start falls
                loop.clip = AudioClip.Create("fire", 44100 * 5, 1, 44100, false);
                loop.loop = true;
            });
            ForestFireManager fires;
            // DeferAwake holds back Awake until the prefab field is set, as a scene would have it
            // wired.
            using (Engine.DeferAwake()) fires = new GameObject("fires").AddComponent<ForestFireManager>().Set("acreFirePrefab", prefab);

            // A 3 by 3 grid is flattened into indices 0 to 8.
            fires.InitializeFires(new MatrixSize(3, 3), 4);
            Assert.Equal(9, fires.FieldLength);
            Assert.Empty(fires.GetActiveFires());                              // laid out, all out
            // Every fire in the grid is instantiated up front, whether it is burning or not.
            Assert.Equal(9, Object.FindObjectsOfType<ParticleSystem>().Length);
            for (int i = 0; i < 9; i++) fires.StartFireAtFlatIndex(i);
            Engine.Frame();
            List<GameObject> burning = fires.GetActiveFires();
            Assert.Equal(9, fires.ActiveFireCount);
            Assert.Equal(42.66667f, Vector3.Distance(burning[0].transform.position, burning[1].transform.position), 3);
            Assert.Equal(9, fires.GetUnmutedFireCount());

            // With a limit of 4, only the four fires nearest the origin keep playing their loop.
            fires.AllowOnlyClosestUnmutedFires(4);
            Assert.Equal(4, fires.GetUnmutedFireCount());
            var audible = burning.Where(f => f.GetComponent<AudioSource>().isPlaying).Select(f => f.transform.position.magnitude);
            var silent = burning.Where(f => !f.GetComponent<AudioSource>().isPlaying).Select(f => f.transform.position.magnitude);
            // The 1-unit slack allows for fires that are equally far from the origin.
            Assert.True(audible.Max() <= silent.Min() + 1f);                   // the ones nearest the player

            // Index 4 is the centre of the 3 by 3 grid; stopping it leaves 8 burning.
            fires.StopFireAtFlatIndex(4);
            Assert.Equal(8, fires.GetActiveFires().Count);
            fires.DestroyAllFires();
            // One frame passes before counting so that the destroyed objects are really gone.
            Engine.Frame();
            Assert.Empty(Object.FindObjectsOfType<ParticleSystem>());
        }

        [Fact]
        public void BurnEffect_RevealsThenBurnsAwayWithEmbers()
        {
            var bark = new Material("bark");
            // The burn material copy is expected to carry the original base map across.
            bark.SetTexture("_BaseMap", new Texture { name = "bark texture" });
            var tree = new GameObject("tree");
            var mesh = tree.AddComponent<MeshRenderer>();
            mesh.sharedMaterials = new[] { bark };
            var embers = new GameObject("embers").AddComponent<ParticleSystem>();
            embers.transform.SetParent(tree.transform);
            // The embers start inactive; the effect switches them on during the reveal, and they
            // go inactive again once they die out.
            embers.gameObject.SetActive(false);
            var burnRef = new Material("burn");

            UniTask reveal = BurnMatOps.BurnRevealObj_Async(tree, burnRef, 25, CancellationToken.None);   // 25 ticks: half a second
            Engine.Frames(10);
            // Ten frames into the 25-tick reveal, the renderer holds a new burn material that
            // keeps the bark texture and has a _Progress between 0.2 and 0.6.
            Material burning = mesh.sharedMaterials[0];
            Assert.NotSame(bark, burning);
            Assert.Same(bark.GetTexture("_BaseMap"), burning.GetTexture("_BaseMap"));
            Assert.InRange(burning.GetFloat("_Progress"), 0.2f, 0.6f);
            Assert.True(embers.isPlaying);
            Assert.True(Engine.RunUntil(() => reveal.Status.IsCompleted(), 50));
            Assert.Same(bark, mesh.sharedMaterials[0]);                        // the original material is back
            Assert.True(Engine.RunUntil(() => !embers.gameObject.activeSelf, 300)); // the embers die out

            // Burning away ends with the renderer disabled, while the original material is still
            // put back.
            UniTask burnAway = BurnMatOps.BurnAwayObj_Async(tree, burnRef, 10, 0.5f, CancellationToken.None);
            Assert.True(Engine.RunUntil(() => burnAway.Status.IsCompleted(), 50));
            Assert.False(mesh.enabled);
            Assert.Same(bark, mesh.sharedMaterials[0]);
        }

        [Fact]
        public void Interactables_UseAndFocus_PoolSpawnsAndDespawns()
        {
            Boot.Load();
            var prompt = new GameObject("prompt");
            prompt.SetActive(false);
            var lamp = new GameObject("lamp").AddComponent<GenericInteractable>();
            var outline = lamp.gameObject.AddComponent<Outline>();
            outline.enabled = false;
            // disableOnUse makes a single use leave the lamp in the Inactive state.
            lamp.Set("use_sfxpath", new AudioSFX { audioClip = AudioClip.Create("click", 4410, 1, 44100, false) }).Set("promptObjects", new[] { prompt })
                .Set("outlines", new[] { outline }).Set("disableOnUse", true).Set("_desc", "A lamp.");
            var seen = new List<string>();
            lamp.OnUse = new UnityEvent(); lamp.OnUse.AddListener(() => seen.Add("use"));
            lamp.OnFocus = new UnityEvent(); lamp.OnFocus.AddListener(() => seen.Add("focus"));
            lamp.OnUnfocus = new UnityEvent(); lamp.OnUnfocus.AddListener(() => seen.Add("unfocus"));

            lamp.Use();
            Assert.Equal(UseState.Inactive, lamp.State);
            Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip.name == "click");
            // Inspect returns the description and also counts as focus for the next frame.
            Assert.Equal("A lamp.", lamp.Inspect());
            // With inspection in the last frame, the prompt and the outline are shown.
            Engine.Frame();
            Assert.True(prompt.activeSelf && outline.enabled);
            Engine.Frame();                                                     // not inspected again: loses focus
            Assert.False(prompt.activeSelf || outline.enabled);
            // The listeners fire in the order use, focus, unfocus.
            Assert.Equal(new[] { "use", "focus", "unfocus" }, seen);

            var coin = Engine.Prefab("coin", p => p.transform.localScale = Vector3.one * 2);
            // The pool holds two coins made from the prefab.
            var pool = new GameObject("pool").AddComponent<GameObjectPool>().Set("prefab", coin).Set("size", 2);
            Engine.Frame();
            Assert.Equal(2, pool.transform.childCount);                        // filled on Start
            GameObject a = pool.Spawn(new Vector3(1, 0, 0)), b = pool.Spawn();
            Assert.True(a.activeSelf && b.activeSelf && a != b);
            // A spawned object leaves the pool's hierarchy and is placed at the given position.
            Assert.Null(a.transform.parent);
            Assert.Equal(new Vector3(1, 0, 0), a.transform.position);
            pool.Spawn();                                                       // a third: made on the spot
            // When the pool is empty it makes a new object and reports the shortage in the log.
            Assert.Contains(logs, w => w.Contains("pool ran out"));
            Assert.Equal(3, pool.SpawnedObjectsCount);
            pool.Despawn(a);
            Assert.False(a.activeSelf);
            Assert.Same(pool.transform, a.transform.parent);
            // Despawn parents the object back under the pool, deactivates it and resets its
            // position to zero.
            Assert.Equal(Vector3.zero, a.transform.position);
            // An object the pool never spawned is refused with a log message, and the count stays
            // at 2.
            pool.Despawn(new GameObject("stranger"));
            Assert.Contains(logs, w => w.Contains("The kid is not my son"));
            Assert.Equal(2, pool.SpawnedObjectsCount);
        }

        [Fact]
        public void DebugDrawing_AndCardGlyphs()
        {
            var line = new Material("line") { color = Color.gray };
            LineDrawer drawer;
            // Waking registers the drawer as the static Instance.
            using (Engine.DeferAwake()) drawer = new GameObject("lines").AddComponent<LineDrawer>().Set("lineMaterial", line);
            Assert.Same(drawer, LineDrawer.Instance);
            drawer.DrawRectGL(new Rect(0, 0, 10, 10), Color.red);
            drawer.DrawLineGL_ScreenPoint(Vector2.zero, Vector2.one, Color.green);
            Assert.Equal(Color.gray, line.color);                               // each line drawn in its colour, then restored

            // The legal types leave out others such as X_Key, which gets the blank card front.
            Assert.Equal(new[] { UtilityType.Hatchet, UtilityType.Spyglass, UtilityType.Water, UtilityType.Crowbar, UtilityType.Arson }, SharedUtility.LegalUtilityTypes);
            // The sprite name is "CardUtilityFront" plus the type name, inside a size tag with the
            // given percentage, here 32.
            Assert.Equal("<size=32%><sprite name=\"CardUtilityFrontHatchet\"></size>", SharedUtility.UtilityCardSprite(UtilityType.Hatchet, 32));
            Assert.Contains("CardUtilityFrontBlank", SharedUtility.UtilityCardSprite(UtilityType.X_Key, 32));
            Assert.Contains("\"CardSkull\"", SH_AcreCard.GetTextGlyphFromCardType(AcreEvent.Victory, 50));
            // A value with no glyph gives an empty string rather than throwing.
            Assert.Equal("", SH_AcreCard.GetTextGlyphFromCardType((AcreEvent)42, 50));
        }
    }
}
