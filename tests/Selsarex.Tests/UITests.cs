/*
 * Exercises the game's UI components inside the test engine: each test builds its objects in code,
 * injects private fields with Set, drives time with Engine.Frame, Frames or RunUntil, and then
 * asserts on what is visible. The helpers Sfx, Ui, ScoreCounter and Glyphs build the shared
 * fixtures, and later tests reuse them, so the notification test gets the score counter and glyph
 * table set up the same way as the tests that check those parts alone. Several tests change the
 * process-wide current input device and switch back to the keyboard in a finally block, because
 * later tests, and Glyphs itself, read that shared state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleDor;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.StandIn;
using UnityEngine.UI;
using XtraOps;
using Xunit;

namespace Selsarex.Tests
{
    /// <summary>001_Selsarex: score counter, notification screen, input glyphs, gamepad world navigation, UI selection helpers and UI effects.</summary>
    public class UITests : EngineTest
    {
        /// <summary>
        /// Wraps a tiny mono clip of 4410 samples at 44100 Hz, a tenth of a second, so that
        /// components that play a sound have a real clip to use.
        /// </summary>
        static AudioSFX Sfx(string name) => new AudioSFX { audioClip = AudioClip.Create(name, 4410, 1, 44100, false) };

        /// <summary>
        /// Creates a named UI object with a RectTransform under parent, or at the root when parent
        /// is null, and returns its T component.
        /// </summary>
        static T Ui<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            // Passing false keeps the new object's local values as they are instead of recomputing
            // them to hold its world position under the parent.
            go.transform.SetParent(parent, false);
            // Returns the component already on the object when there is one, so Ui<RectTransform>
            // hands back the transform added above rather than adding a second one.
            return go.TryGetComponent(out T existing) ? existing : go.AddComponent<T>();
        }

        /// <summary>
        /// Wires a counter whose deposit popups come from a two-slot pool of "Deposit Text"
        /// prefabs; the score label is a sibling under the same parent, and the "$" prefix makes a
        /// total of 3 read "$3".
        /// </summary>
        static UIScoreCounter ScoreCounter(Transform parent = null)
        {
            // The popup's text child is named "text" because the score test finds live popups by
            // that exact name.
            var popup = Engine.Prefab("Deposit Text", p => { p.AddComponent<RectTransform>(); Ui<TextMeshProUGUI>("text", p.transform); });
            var pool = new GameObject("pool").AddComponent<GameObjectPool>().Set("prefab", popup).Set("size", 2);
            return Ui<UIScoreCounter>("counter", parent).Set("tmpUGUI", Ui<TextMeshProUGUI>("score", parent)).Set("tmpPool", pool)
                .Set("depositSFX", Sfx("deposit")).Set("tickSFX", Sfx("tick")).Set("prefix", "$");
        }

        /// <summary>A glyph table, with the keyboard as the device in use (an earlier test may have left the mouse).</summary>
        static InputActionGlyphsTable Glyphs()
        {
            InputOps.TryUpdateCurrentInputDeviceType(Keyboard.current);
            // Only the command strings listed here are replaced in text; the lookup keys join the
            // action with a device name, "Keyboard" for keys and "XInput" for the gamepad in these
            // tests.
            var table = ScriptableObject.CreateInstance<InputActionGlyphsTable>().Set("inputGlyphInjectionCommands", new[] { "InputGlyph.Use" });
            table.InputDeviceGlyphs["Use.Keyboard"] = "[E]";
            table.InputDeviceGlyphs["Use.XInput"] = "(A)";
            return table;
        }

        [Fact]
        public void ScoreCounter_CountsUpTickByTickWithARisingDepositText()
        {
            Boot.Load();
            var counter = ScoreCounter();
            // SingleOrDefault returns null once the popup is despawned, which the later assertion
            // relies on, and it throws if two popups are ever live at once.
            TextMeshProUGUI Popup() => Object.FindObjectsOfType<TextMeshProUGUI>().SingleOrDefault(t => t.name == "text");
            counter.Deposit(3);
            // One frame runs before the popup is read, so the pool has placed and filled it.
            Engine.Frame();
            Assert.Equal("+3", Popup().text);
            // The total climbs tick by tick, so right after the deposit it has not yet reached 3.
            Assert.False(counter.IsFinishedCounting);
            // RunUntil gives up after at most 100 frames, and the assertion fails if counting
            // never finishes.
            Assert.True(Engine.RunUntil(() => counter.IsFinishedCounting, 100));
            Assert.Equal("$3", counter.TmpUGUI.text);
            Assert.Null(Popup());                                               // back in the pool after rising for a second

            // A buffered deposit is only stored until DepositFromBufferAtIndex pays it out; the
            // empty prefix and the " pts" suffix frame the popup, giving "-2 pts".
            counter.BufferDeposit(-2, "", " pts");
            counter.DepositFromBufferAtIndex(0);
            Engine.Frame();
            Assert.Equal("-2 pts", Popup().text);
            Assert.True(Engine.RunUntil(() => counter.IsFinishedCounting, 100));
            // 3 minus 2 leaves "$1", and the buffered entry is gone once it has been paid out.
            Assert.Equal("$1", counter.TmpUGUI.text);
            Assert.Empty(counter.DepositInfoBuffer);
        }

        [Fact]
        public void Notification_FadesInShowsTheContinuePromptAndWaitsForAnyInput()
        {
            Boot.Load();
            var screen = new GameObject("notification");
            var message = Ui<TextMeshProUGUI>("message", Ui<RectTransform>("message panel", screen.transform));
            var prompt = Ui<TextMeshProUGUI>("prompt", screen.transform);
            var blackout = Ui<Image>("blackout", screen.transform);
            var sound = new GameObject("sfx").AddComponent<AudioSFXSource>().Set("audioSFX", Sfx("chime"));
            // A zero buffer and a 0.2 s fade keep the sequence short; the backgrounds array is
            // empty, so no background is shown.
            var notification = screen.AddComponent<UINotification>().Set("sfxSrcNotification", sound).Set("tmpNotification", message)
                .Set("tmpInputPrompt", prompt).Set("imgBlackout", blackout).Set("inputActionGlyphsTable", Glyphs())
                .Set("uiScoreCounter", ScoreCounter(screen.transform)).Set("backgrounds", new GameObject[0])
                .Set("bufferSec", 0f).Set("fadeSec", 0.2f);
            bool done = false;
            // Show wraps the notification coroutine so that done flips only after
            // ShowNotification_RT has fully returned, including its wait for input.
            IEnumerator Show() { yield return notification.StartCoroutine(notification.ShowNotification_RT("You won", null)); done = true; }
            notification.StartCoroutine(Show());

            // The prompt is the last part to appear, so its activation marks the point where the
            // message is fully shown.
            Assert.True(Engine.RunUntil(() => prompt.gameObject.activeSelf, 200));
            Assert.Equal("You won", message.text);
            Assert.False(blackout.gameObject.activeSelf);                       // faded in
            Assert.EndsWith("[E] Continue", prompt.text);                       // the glyph of the keyboard, the device in use
            // Ten idle frames with no input show that the screen waits for a key rather than
            // timing out.
            Engine.Frames(10);
            Assert.False(done);

            // Queues an Enter press on the keyboard; the test expects any input to end the wait.
            InputSystem.QueueDeltaStateEvent(Keyboard.current.enterKey, 1f);
            Assert.True(Engine.RunUntil(() => done, 200));
            // Earlier the blackout was hidden; by the end it is back and fully black, so the
            // screen fades out before the coroutine returns.
            Assert.Equal(Color.black, blackout.color);
        }

        [Fact]
        public void InputGlyphs_ShowTheCurrentDevicesGlyph()
        {
            var table = Glyphs();
            // The command name sits inside a colour tag; injection replaces the whole tag, not
            // just the word, with the glyph of the current device.
            string text = "<color=#00000000>InputGlyph.Use</color> Buy";
            Assert.Equal("[E] Buy", InputActionDeviceGlyphs.InjectInputDeviceGlyph(text, table));
            // Making a new gamepad current switches the lookup to the "Use.XInput" entry; the
            // finally restores the keyboard so later tests see "[E]".
            InputOps.TryUpdateCurrentInputDeviceType(InputSystem.AddDevice<Gamepad>());
            try { Assert.Equal("(A) Buy", InputActionDeviceGlyphs.InjectInputDeviceGlyph(text, table)); }
            finally { InputOps.TryUpdateCurrentInputDeviceType(Keyboard.current); }
            // Text that holds no listed command passes through unchanged.
            Assert.Equal("no glyph", InputActionDeviceGlyphs.InjectInputDeviceGlyph("no glyph", table));
        }

        [Fact]
        public void GamepadNav_MovesFocusAndCursorWithTheStick()
        {
            // INIT receives this camera along with delegates for the stick, two flags and the
            // cursor setter, so the test steers navigation by changing the captured stick and
            // cursor variables.
            var cam = new GameObject("camera").AddComponent<Camera>();
            GamepadNav Nav(string name, float x, float y)
            {
                // A 50-unit search range reaches every other nav object here, since they all sit
                // within 7 units of each other.
                var nav = new GameObject(name).AddComponent<GamepadNav>().Set("autoLocateNeighborsRange", 50f);
                nav.transform.position = new Vector3(x, y, 10);
                // Each nav object gets a new event so that a listener can be attached to center's
                // right move.
                nav.OnNavRight = new UnityEvent();
                return nav;
            }
            GamepadNav center = Nav("center", 0, 0), right = Nav("right", 3, 0), farRight = Nav("far right", 6, 0), up = Nav("up", 0, 3);
            Vector2 stick = Vector2.zero;
            Vector3 cursor = Vector3.zero;
            GamepadNav.INIT(cam, () => stick, () => true, () => false, p => cursor = p);
            InputOps.TryUpdateCurrentInputDeviceType(InputSystem.AddDevice<Gamepad>());
            try
            {
                int rights = 0;
                center.OnNavRight.AddListener(() => rights++);
                // Focusing center by hand gives the stick a starting point; after one frame the
                // cursor callback has received center's world position.
                center.SetControllerFocusToSelf();
                Engine.Frame();
                Assert.Equal(center.transform.position, cursor);

                stick = Vector2.right;                                          // held: one move, to the nearest on the right
                Engine.Frames(5);
                Assert.Same(right, GamepadNav.currentFocus);
                Assert.Equal(1, rights);
                Assert.Equal(right.transform.position, cursor);

                // Releasing the stick for a frame lets the next push count as a new move instead
                // of the same held one.
                stick = Vector2.zero;
                Engine.Frame();
                right.UpNeighbor = farRight;                                    // an explicit neighbour wins over the nearest
                stick = Vector2.up;
                Engine.Frames(3);
                Assert.Same(farRight, GamepadNav.currentFocus);
                // TryGetMostRecent picks which of the given objects had focus most recently:
                // center was focused earlier and up never was, so center is expected.
                Assert.True(GamepadNav.TryGetMostRecent(new[] { center, up }, false, out var recent));
                Assert.Same(center, recent);
            }
            finally { InputOps.TryUpdateCurrentInputDeviceType(Keyboard.current); }
        }

        [Fact]
        public void UISelection_ForcerAutoNavAndScrollViewList()
        {
            Boot.Load();
            var events = EventSystem.current;
            var panel = Ui<RectTransform>("panel");
            var fallback = Ui<Button>("fallback", panel);
            // The forcer puts defaultSelection back whenever the EventSystem has nothing selected,
            // including right after the selected object is deactivated.
            var forcer = Ui<UISelectionForcer>("forcer", panel).Set("defaultSelection", fallback.gameObject);
            Engine.Frame();
            Assert.Same(fallback.gameObject, events.currentSelectedGameObject);  // never left without a selection
            var other = Ui<Button>("other", panel);
            other.Select();
            Engine.Frame();
            other.gameObject.SetActive(false);
            Engine.Frame();
            Assert.Same(fallback.gameObject, events.currentSelectedGameObject);
            // The forcer is switched off so that its fallback doesn't replace the selections the
            // auto-nav checks below expect.
            forcer.gameObject.SetActive(false);

            var start = Ui<Button>("start", panel);
            var auto = start.gameObject.AddComponent<UISelectableAutoNav>().Set("thisSelectable", start).Set("ignoreSelectables", new Selectable[0])
                .Set("worldSpaceSearchRange", 20f);
            // At places a new button on the panel at x on the z=10 plane, the same plane as start.
            Button At(string name, float x) { var b = Ui<Button>(name, panel); b.transform.position = new Vector3(x, 0, 10); return b; }
            start.transform.position = new Vector3(0, 0, 10);
            // fallback is moved 9 units up, out of the line to the right, so it doesn't compete
            // with near and far.
            fallback.transform.position = new Vector3(0, 9, 10);
            Button near = At("near", 2), far = At("far", 5);
            // A button to the left of start, which a rightward search has to skip.
            At("left", -2);
            // The nearest on the right is near, 2 units away, not far at 5 units.
            auto.AutoFocusNearestSelectable_Right();
            Engine.Frames(2);
            Assert.Same(near.gameObject, events.currentSelectedGameObject);
            // Within the 20-unit search range, the farthest button to the right is far.
            auto.AutoFocusFarthestSelectable(OpsVector2.Direction8.Right);
            Engine.Frames(2);
            Assert.Same(far.gameObject, events.currentSelectedGameObject);

            var list = Ui<ScrollRect>("list");
            list.content = Ui<RectTransform>("content", list.transform);
            // The template is a disabled button with a text label; the view makes one copy of it
            // for each entry.
            var template = Ui<Button>("item", list.content);
            Ui<TextMeshProUGUI>("label", template.transform);
            template.gameObject.SetActive(false);
            var view = list.gameObject.AddComponent<UIScrollViewList>().Set("keyButtonPrefab", template).Set("scrollbar", Ui<Scrollbar>("bar", list.transform));
            var clicked = new List<int>();
            view.PopulateScrollViewList(new[] { "alpha", "beta", "gamma" }, clicked.Add);
            // Labels come out in the same order as the input array.
            Assert.Equal(new[] { "alpha", "beta", "gamma" }, view.ListButtons.Select(b => b.GetComponentInChildren<TextMeshProUGUI>().text));
            // Vertical navigation links neighbours: each button's down leads to the next one and
            // up leads to the previous one.
            Assert.Same(view.ListButtons[1], view.ListButtons[0].navigation.selectOnDown);
            Assert.Same(view.ListButtons[1], view.ListButtons[2].navigation.selectOnUp);
            // Pressing the second button reports its index, 1, to the callback.
            OnlineSceneTests.Press(view.ListButtons[1]);
            var bar = list.GetComponentInChildren<Scrollbar>();
            // From 0.5, a wheel delta of 10 over a height of 100 moves the bar to 0.6.
            bar.value = 0.5f;
            ExecuteEvents.Execute(list.gameObject, new PointerEventData(events) { scrollDelta = new Vector2(0, 10) }, ExecuteEvents.scrollHandler);
            Assert.Equal(0.6f, bar.value, 3);                                  // the wheel scrolls by delta / height (100)
            // An empty list gets a single placeholder button instead of no buttons at all.
            view.PopulateScrollViewList(new string[0], clicked.Add);             // empty: one localized "nothing here" item
            Assert.Equal("NOTHING HERE.", view.ListButtons.Single().GetComponentInChildren<TextMeshProUGUI>().text);
            OnlineSceneTests.Press(view.ListButtons[0]);
            // The placeholder reports -1, so clicked holds 1 from the earlier press and then -1.
            Assert.Equal(new[] { 1, -1 }, clicked);
        }

        [Fact]
        public void Effects_ShakeFlashFaceTheCameraDanceAndFitTheCanvas()
        {
            UIShake shake, linked;
            Outline outline;
            Billboard board;
            IdleDance dance;
            CanvasScaler scaler;
            using (Engine.DeferAwake())                                          // wired before they wake, as in a scene
            {
                linked = Ui<UIShake>("linked");
                // Each shake moves its own RectTransform; linked shakes are expected to start and
                // stop along with the shake they hang from.
                linked.Set("ui_target", linked.GetComponent<RectTransform>());
                shake = Ui<UIShake>("shaken").Set("linkedTargets", new[] { linked });
                shake.Set("ui_target", shake.GetComponent<RectTransform>());

                outline = new GameObject("outlined").AddComponent<Outline>();
                outline.gameObject.AddComponent<OutlineFlashing>().Set("outlineRef", outline).Set("color1", Color.red).Set("color2", Color.blue);

                // The camera is tagged MainCamera and sits 10 units back on -z, so a billboard at
                // the origin should turn its forward toward -z.
                new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
                board = new GameObject("billboard").AddComponent<SpriteRenderer>().gameObject.AddComponent<Billboard>();
                // A single sine curve along the up axis gives the dancer its vertical bob.
                dance = new GameObject("dancer").AddComponent<IdleDance>().Set("positionCurves", new[] { new SineCurve(Vector3.up, 1f, 0.25f) });

                var canvas = Ui<Canvas>("canvas");
                scaler = canvas.gameObject.AddComponent<CanvasScaler>();
                // A square 1000x1000 reference is narrower than the screen, so the constrainer is
                // expected to match height.
                scaler.referenceResolution = new Vector2(1000, 1000);
                canvas.gameObject.AddComponent<CanvasScaleConstrainer>().Set("canvas", canvas).Set("canvasScaler", scaler)
                    .Set("rectTransform", canvas.GetComponent<RectTransform>());
            }
            // The anchored position of the shaken object is checked; it starts at zero.
            var target = shake.GetComponent<RectTransform>();
            shake.StartShake();
            Engine.Frames(3);
            Assert.True(linked.IsShaking);
            Assert.NotEqual(Vector3.zero, target.anchoredPosition3D);
            shake.StopShake();
            // StopShake puts the anchored position back to zero at once, without waiting for a
            // frame.
            Assert.Equal(Vector3.zero, target.anchoredPosition3D);
            Assert.False(linked.IsShaking);
            // A tremor is a shake with a time limit: it is still running after two frames and has
            // ended by the eighth.
            shake.Tremor(new Vector3(5, 5, 5), 4);
            Engine.Frames(2);
            Assert.True(shake.IsShaking);
            Engine.Frames(6);
            Assert.False(shake.IsShaking);

            Assert.NotEqual(Color.white, outline.OutlineColor);                 // flashing between red and blue
            // A dot product above 0.99 means the forward direction points almost straight back
            // toward the camera.
            Assert.True(Vector3.Dot(board.transform.forward, Vector3.back) > 0.99f);   // faces the camera
            float y = dance.transform.position.y;
            Engine.Frame();
            Assert.NotEqual(y, dance.transform.position.y);                     // bobbing up and down
            Assert.InRange(dance.transform.position.y, -1f, 1f);

            Assert.Equal(1f, scaler.matchWidthOrHeight);                         // the screen is wider than the reference: match height
            // A 1000x400 reference is wider than the screen, so after a couple of frames the
            // constrainer switches to matching width (0).
            scaler.referenceResolution = new Vector2(1000, 400);
            Engine.Frames(2);
            Assert.Equal(0f, scaler.matchWidthOrHeight);
        }
    }
}
