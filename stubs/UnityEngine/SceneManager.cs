// Stand-in for UnityEngine.SceneManagement (Unity is not available here). No scene files: the start
// registers one builder per scene (StandIn.Engine's caller), in build order. Loading a scene destroys what
// is not DontDestroyOnLoad and runs the builder; the new objects wake together, as a loaded scene does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        readonly int handleValue;
        internal Scene(int buildIndex, string name, int handle) { this.buildIndex = buildIndex; this.name = name; handleValue = handle; }
        public int buildIndex { get; }
        public string name { get; }
        public bool IsValid() => handleValue != 0;
        public GameObject[] GetRootGameObjects() { var self = this; return Engine.LiveGameObjects().Where(g => g.transform.parent == null && g.scene == self).ToArray(); }
        public bool Equals(Scene other) => handleValue == other.handleValue;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => handleValue;
        public static bool operator ==(Scene a, Scene b) => a.handleValue == b.handleValue;
        public static bool operator !=(Scene a, Scene b) => a.handleValue != b.handleValue;
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> builders = new List<(string, Action)>();
        static readonly List<(int index, AsyncOperation op)> pending = new List<(int, AsyncOperation)>();
        static Scene active;
        static int nextHandle = 1;

        /// <summary>Stand-in only: registers the builder of the next scene in build order.</summary>
        public static void RegisterScene(string name, Action build) => builders.Add((name, build));
        internal static void ResetScenes() { pending.Clear(); active = default; }

        public static int sceneCountInBuildSettings => builders.Count;
        internal static string ScenePath(int index) => index >= 0 && index < builders.Count ? builders[index].name + ".unity" : "";
        public static Scene GetActiveScene() => active;
        public static void MoveGameObjectToScene(GameObject go, Scene scene) => go.scene = scene;

        static int IndexOf(string name)
        {
            int i = builders.FindIndex(b => b.name == name || b.name.EndsWith("/" + name));
            if (i < 0) throw new ArgumentException($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
            return i;
        }
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(string sceneName) => LoadScene(IndexOf(sceneName), LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (Time.frameCount == 0 || !active.IsValid()) Load(sceneBuildIndex, mode);
            else pending.Add((sceneBuildIndex, null));
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(IndexOf(sceneName), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            // Progress is 0.9 from the start here. In Unity it rises while the scene loads.
            var op = new AsyncOperation { progress = 0.9f };
            pending.Add((sceneBuildIndex, op));
            return op;
        }

        internal static void ProcessPendingLoads()
        {
            foreach (var p in pending.ToList())
            {
                if (p.op != null && !p.op.allowSceneActivation) continue;
                pending.Remove(p);
                // Queued loads always run as Single here, whatever mode was passed to LoadScene or
                // LoadSceneAsync. An Additive load that waits in the queue therefore still
                // destroys every root object outside DontDestroyOnLoad, where Unity would keep
                // them.
                Load(p.index, LoadSceneMode.Single);
                p.op?.Complete();
            }
        }

        static void Load(int index, LoadSceneMode mode)
        {
            if (index < 0 || index >= builders.Count) throw new ArgumentException($"Scene with build index {index} couldn't be loaded because it has not been added to the build settings.");
            if (mode == LoadSceneMode.Single)
                foreach (var go in Engine.LiveGameObjects().Where(g => g.transform.parent == null && g.scene != Engine.DontDestroyScene).ToList())
                    Engine.DestroyNow(go);
            active = new Scene(index, builders[index].name, nextHandle++);
            Time.LevelLoaded();
            using (Engine.DeferAwake()) builders[index].build?.Invoke();
        }
    }

    public static class SceneUtility
    {
        /// <summary>The registered scene's name as a path ("Name.unity"), "" outside the build settings.</summary>
        public static string GetScenePathByBuildIndex(int buildIndex) => SceneManager.ScenePath(buildIndex);
    }
}
