// The stand-in engine loop (Unity is not available here): what the Unity player does between the
// project's scripts. It sends the messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate,
// OnDisable, OnDestroy) in Unity's order, resumes coroutines, runs Invoke calls and destroys objects at
// the end of the frame. Each frame advances game time by a fixed step, so a run is repeatable.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.LowLevel;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        /// <summary>Game time that one frame advances (unscaled seconds).</summary>
        public static float FrameStep = 0.02f;
        public static bool QuitRequested { get; internal set; }
        static bool started;

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour mb, string method, double time, float rate)> invokes = new List<(MonoBehaviour, string, double, float)>();
        static readonly List<Object> destroyAtEndOfFrame = new List<Object>();
        static readonly List<(Object obj, double time)> destroyLater = new List<(Object, double)>();
        static readonly List<Component> deferred = new List<Component>();
        static int deferDepth;
        internal static bool BuildingPrefab;
        internal static readonly Scene DontDestroyScene = new Scene(-1, "DontDestroyOnLoad", -1);
        static readonly MainThreadContext syncContext = new MainThreadContext();

        #region Start and frames
        /// <summary>Starts the engine once: data folder, player loop, [RuntimeInitializeOnLoadMethod]s, first scene.</summary>
        public static void Start()
        {
            if (started) return;
            started = true;
            SynchronizationContext.SetSynchronizationContext(syncContext);
            Application.Init();
            var assemblies = LoadGameAssemblies();
            RunInitializers(assemblies, RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded,
                RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad);
            if (SceneManager.sceneCountInBuildSettings > 0) SceneManager.LoadScene(0);
            RunInitializers(assemblies, RuntimeInitializeLoadType.AfterSceneLoad);
        }

        static List<Assembly> LoadGameAssemblies()
        {
            foreach (var dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try
                {
                    var name = AssemblyName.GetAssemblyName(dll);
                    if (AppDomain.CurrentDomain.GetAssemblies().All(a => a.GetName().Name != name.Name)) Assembly.Load(name);
                }
                catch (Exception e) when (e is BadImageFormatException || e is FileNotFoundException || e is FileLoadException) { }
            }
            var engine = typeof(Object).Assembly;
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == engine || a.GetReferencedAssemblies().Any(r => r.Name == engine.GetName().Name)).ToList();
        }

        static void RunInitializers(List<Assembly> assemblies, params RuntimeInitializeLoadType[] phases)
        {
            foreach (var phase in phases)
                foreach (var a in assemblies)
                    foreach (var t in SafeTypes(a))
                        foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            var attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                            if (attr != null && attr.loadType == phase && !m.ContainsGenericParameters) Call(null, m, Array.Empty<object>());
                        }
        }
        static IEnumerable<Type> SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        /// <summary>Runs one frame through the player loop.</summary>
        public static void Frame()
        {
            Start();
            SynchronizationContext.SetSynchronizationContext(syncContext);
            foreach (var phase in LowLevel.PlayerLoop.GetCurrentPlayerLoop().subSystemList ?? Array.Empty<PlayerLoopSystem>())
            {
                if (phase.type == typeof(UnityEngine.PlayerLoop.FixedUpdate))
                {
                    while (Time.fixedTimeD + Time.fixedDeltaTime <= Time.timeD + 1e-9)
                    {
                        Time.fixedTimeD += Time.fixedDeltaTime;
                        Time.inFixedTimeStep = true;
                        RunSystem(phase);
                        Time.inFixedTimeStep = false;
                    }
                }
                else RunSystem(phase);
            }
        }
        static void RunSystem(PlayerLoopSystem system)
        {
            if (system.updateDelegate != null) Guard(() => system.updateDelegate());
            if (system.subSystemList != null) foreach (var s in system.subSystemList) RunSystem(s);
        }

        /// <summary>Runs n frames.</summary>
        public static void Frames(int n) { for (int i = 0; i < n && !QuitRequested; i++) Frame(); }
        /// <summary>Runs frames until the condition holds (true) or maxFrames pass (false).</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 100000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                if (QuitRequested) return condition();
                Frame();
            }
            return condition();
        }
        /// <summary>Runs frames for the given seconds of game time.</summary>
        public static void RunFor(float seconds) { var end = Time.unscaledTimeD + seconds - 1e-6; RunUntil(() => Time.unscaledTimeD >= end); }

        /// <summary>The user switches away from the player's window (false) or back to it (true), as the OS tells Unity.</summary>
        public static void SetFocus(bool focused) => Application.SetFocus(focused);

        /// <summary>Destroys every object, scenes and pending work; time starts again. For a fresh start in one process.</summary>
        public static void Reset()
        {
            foreach (var go in gameObjects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            gameObjects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear();
            destroyAtEndOfFrame.Clear(); destroyLater.Clear(); deferred.Clear(); deferDepth = 0;
            SceneManager.ResetScenes();
            Time.ResetTime();
            InputSystem.InputSystem.ResetStandIn();
            QuitRequested = false;
            Application.SetFocus(true);
        }

        // The engine's own steps, placed in the default player loop (see PlayerLoop.cs).
        internal static void TimeStep() => Time.Advance(FrameStep);
        internal static void FixedUpdateStep()
        {
            RunPendingStarts();
            foreach (var mb in Running()) Message(mb, "FixedUpdate", null);
            ResumeCoroutines(c => c.waitingOn is WaitForFixedUpdate);
        }
        internal static void UpdateStep()
        {
            RunPendingStarts();
            foreach (var mb in Running()) Message(mb, "Update", null);
            syncContext.Drain();
            ResumeCoroutines(c => c.waitingOn switch
            {
                null => Time.frameCount > c.waitFrame,
                WaitForSeconds _ => Time.timeD >= c.resumeTime,
                AsyncOperation op => op.isDone,
                Coroutine other => other.done,
                WaitForFixedUpdate _ => false,
                WaitForEndOfFrame _ => false,
                _ => Time.frameCount > c.waitFrame,
            });
            RunInvokes();
        }
        internal static void LateUpdateStep()
        {
            RunPendingStarts();
            foreach (var mb in Running()) Message(mb, "LateUpdate", null);
        }
        internal static void EndOfFrameStep()
        {
            // OnGUI is sent once a frame here. Unity calls it at least twice a frame (a Layout and
            // a Repaint event) and once more for each input event.
            foreach (var mb in Running()) Message(mb, "OnGUI", null);        // the GUI pass of rendering (GUI draws nothing here)
            ResumeCoroutines(c => c.waitingOn is WaitForEndOfFrame);
            var due = destroyLater.Where(d => d.time <= Time.timeD).ToList();
            foreach (var d in due) { destroyLater.Remove(d); destroyAtEndOfFrame.Add(d.obj); }
            while (destroyAtEndOfFrame.Count > 0)
            {
                var list = destroyAtEndOfFrame.ToList();
                destroyAtEndOfFrame.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            SceneManager.ProcessPendingLoads();
        }
        #endregion

        #region Objects
        internal static void Register(GameObject go) => gameObjects.Add(go);
        internal static IEnumerable<GameObject> LiveGameObjects() => gameObjects.Where(g => !g.destroyed && !g.isPrefabAsset).ToList();
        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive) =>
            LiveGameObjects().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => type == typeof(GameObject) ? new Object[] { g } : g.Live(type).Cast<Object>());
        internal static GameObject FindGameObject(string path)
        {
            var parts = path.TrimStart('/').Split('/');
            foreach (var g in LiveGameObjects().Where(g => g.activeInHierarchy && g.name == parts[parts.Length - 1]))
            {
                var t = g.transform; bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--) { t = t.parent; match = t != null && t.name == parts[i]; }
                if (match && (!path.StartsWith("/") || t.parent == null)) return g;
            }
            return null;
        }
        internal static IEnumerable<MonoBehaviour> Running() =>
            behaviours.Where(b => b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy).ToList();

        /// <summary>Within this scope, new components wait for Awake/OnEnable until the scope ends, as a scene or prefab loads whole.</summary>
        public static IDisposable DeferAwake() { deferDepth++; return new Scope(EndDefer); }
        static void EndDefer()
        {
            if (--deferDepth > 0) return;
            var list = deferred.ToList();
            deferred.Clear();
            foreach (var c in list)
                if (!c.destroyed && !c.awoken && c.gameObject.activeInHierarchy) Awaken(c);
        }
        /// <summary>Builds a prefab asset: its objects are outside every scene, never awake, and are copied by Instantiate.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build = null)
        {
            bool was = BuildingPrefab;
            BuildingPrefab = true;
            try
            {
                var go = new GameObject(name);
                build?.Invoke(go);
                return go;
            }
            finally { BuildingPrefab = was; }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (c.gameObject.isPrefabAsset) return;
            if (deferDepth > 0) { deferred.Add(c); return; }
            if (c.gameObject.activeInHierarchy) Awaken(c);
        }
        static void Awaken(Component c)
        {
            c.awoken = true;
            Message(c, "Awake", null);
            if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy) Message(c, "OnEnable", null);
        }
        internal static void HierarchyActivationChanged(GameObject root, bool nowActive)
        {
            foreach (var go in ActiveBranch(root))
                foreach (var c in go.components.ToList())
                {
                    if (c.destroyed || (c.gameObject.isPrefabAsset)) continue;
                    if (nowActive)
                    {
                        if (!c.awoken) { if (deferDepth == 0) Awaken(c); }
                        else if (c is Behaviour b && b.enabled) Message(c, "OnEnable", null);
                    }
                    else
                    {
                        if (c.awoken && c is Behaviour b && b.enabled) Message(c, "OnDisable", null);
                        if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                    }
                }
        }
        static IEnumerable<GameObject> ActiveBranch(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf)
                    foreach (var g in ActiveBranch(child.gameObject)) yield return g;
        }
        internal static void EnabledChanged(Behaviour b, bool value) => Message(b, value ? "OnEnable" : "OnDisable", null);

        static void RunPendingStarts()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var pending = behaviours.Where(b => !b.started && b.awoken && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy).ToList();
                if (pending.Count == 0) return;
                foreach (var mb in pending)
                {
                    if (mb.started) continue;
                    mb.started = true;
                    if (Message(mb, "Start", null) is IEnumerator routine) StartCoroutine(mb, routine);
                }
            }
        }

        internal static void DestroyAtEndOfFrame(Object obj) { if (!destroyAtEndOfFrame.Contains(obj)) destroyAtEndOfFrame.Add(obj); }
        internal static void DestroyAt(Object obj, double time) => destroyLater.Add((obj, time));
        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) HierarchyActivationChanged(go, false);
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyComponent(c, false);
                go.transform.parent?.RemoveChild(go.transform);
                go.OnDestroyInternal();
                gameObjects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c) DestroyComponent(c, true);
            else obj.OnDestroyInternal();
        }
        static void DestroyComponent(Component c, bool alone)
        {
            if (c.destroyed) return;
            if (alone && c.awoken && c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy) Message(c, "OnDisable", null);
            if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); behaviours.Remove(mb); }
            if (c.awoken) Message(c, "OnDestroy", null);
            c.OnDestroyInternal();
            if (alone) c.gameObject.components.Remove(c);
        }
        #endregion

        #region Messages
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var m)) return m;
            // A stand-in's own components (in this assembly) receive messages through their non-public methods, as Unity's do.
            for (var t = type; t != null && m == null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly | (t.Assembly == typeof(Object).Assembly ? 0 : BindingFlags.Public))
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.ContainsGenericParameters)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methodCache[(type, name)] = m;
        }
        /// <summary>Calls the named method of the object if it has one (Unity's SendMessage/message call); returns its result.</summary>
        public static object Message(Object target, string name, object arg)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            return Call(target, m, m.GetParameters().Length == 0 ? Array.Empty<object>() : new[] { arg });
        }
        static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }
        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }
        #endregion

        #region Coroutines and Invoke
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            var c = new Coroutine(mb, routine);
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{mb.name}' is inactive!");
                c.done = true;
                return c;
            }
            mb.coroutines.Add(c);
            coroutines.Add(c);
            Step(c);
            return c;
        }
        static void Step(Coroutine c)
        {
            c.waitingOn = null;
            while (!c.done && c.stack.Count > 0)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.Stop(); break; }
                if (!more) { c.stack.Pop(); continue; }
                var current = top.Current;
                if (current is IEnumerator nested) { c.stack.Push(nested); continue; }
                if (current is Coroutine other && other.done) continue;
                if (current is AsyncOperation op && op.isDone) continue;
                c.waitingOn = current;
                c.waitFrame = Time.frameCount;
                if (current is WaitForSeconds w) c.resumeTime = Time.timeD + w.seconds;
                return;
            }
            if (!c.done) c.Stop();
        }
        static void ResumeCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.done || c.owner.destroyed) { coroutines.Remove(c); continue; }
                if (ready(c)) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate) => invokes.Add((mb, method, Time.timeD + time, rate));
        /// <summary>Work for the main thread's loop (as posted to Unity's synchronization context): it runs in a later Update phase.</summary>
        internal static void Post(Action work) => syncContext.Post(_ => work(), null);
        static void RunInvokes()
        {
            foreach (var inv in invokes.Where(i => i.time <= Time.timeD).ToList())
            {
                invokes.Remove(inv);
                if (inv.mb.destroyed) continue;
                if (inv.rate >= 0f) invokes.Add((inv.mb, inv.method, inv.time + Math.Max(inv.rate, 1e-5f), inv.rate));
                if (inv.mb.gameObject.activeInHierarchy) Message(inv.mb, inv.method, null);
            }
        }
        #endregion

        sealed class Scope : IDisposable
        {
            Action end;
            public Scope(Action end) => this.end = end;
            public void Dispose() { end?.Invoke(); end = null; }
        }

        /// <summary>Unity's main-thread synchronization context: posted work runs in the Update phase.</summary>
        sealed class MainThreadContext : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) { lock (queue) queue.Enqueue((d, state)); }
            /// <summary>
            /// The callback runs at once on the calling thread, even off the main thread. Unity's
            /// context runs it inline only on the main thread; from other threads it queues the
            /// callback and blocks until the main thread has run it.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;
            public void Drain()
            {
                // The loop runs until the queue is empty, so work posted by a drained callback
                // runs in this same pass. Unity's context runs only what was queued when the pass
                // began and leaves later posts for the next frame.
                while (true)
                {
                    (SendOrPostCallback d, object s) item;
                    lock (queue) { if (queue.Count == 0) return; item = queue.Dequeue(); }
                    Guard(() => item.d(item.s));
                }
            }
        }
    }
}
