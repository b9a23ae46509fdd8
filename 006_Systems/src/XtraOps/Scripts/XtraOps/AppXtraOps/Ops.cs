using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace XtraOps
{
    public static class Ops
    {
        #region APP

        public static string[] GetCommandLineArgs() => Environment.GetCommandLineArgs();

        /// <summary>The value after _argName on the command line ("-locale fr"), or "" after a last flag with no value.</summary>
        public static bool TryGetLaunchArg(string _argName, out string _value)
        {
            string[] args = GetCommandLineArgs();
            int i = Array.FindIndex(args, a => string.Equals(a, _argName, StringComparison.OrdinalIgnoreCase));
            _value = i >= 0 && i + 1 < args.Length ? args[i + 1] : (i >= 0 ? "" : null);
            return i >= 0;
        }

        public static void ExitGame()
        {
            Debug.Log("ExitGame(): Quitting application.");
            Application.Quit();
        }

        public static void SetClipboardText(string _text) => GUIUtility.systemCopyBuffer = _text;

        #endregion

        #region ASSEMBLIES

        /// <summary>Name parts of the game's own assemblies (the ones that hold [Command]s and game types).</summary>
        private static readonly string[] GameAssemblyNames = { "BraleDor", "ZaltaTix", "DalmeTia" };

        private static bool IsGameAssemblyName(string _name) => _name != null && GameAssemblyNames.Any(_name.Contains);

        /// <summary>The game's assemblies, by name: the loaded ones plus the ones beside the application that are not loaded yet.</summary>
        public static Assembly[] GetAssemblies()
        {
            foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                if (!IsGameAssemblyName(name)) continue;
                try { Assembly.Load(new AssemblyName(name)); }
                catch (Exception _ex) { Debug.LogWarning($"GetAssemblies(): {name} could not be loaded: {_ex.Message}"); }
            }

            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => IsGameAssemblyName(a.GetName().Name))
                .OrderBy(a => a.GetName().Name)
                .ToArray();
        }

        /// <summary>The type named _typeName (full or short name, any case) in the game's assemblies, or null.</summary>
        public static Type TryResolveType(string _typeName)
        {
            if (string.IsNullOrWhiteSpace(_typeName)) return null;

            Type[] types = GetAssemblies().SelectMany(a => a.GetTypes()).ToArray();
            return types.FirstOrDefault(t => t.FullName == _typeName || t.Name == _typeName)
                ?? types.FirstOrDefault(t => string.Equals(t.FullName, _typeName, StringComparison.OrdinalIgnoreCase)
                                          || string.Equals(t.Name, _typeName, StringComparison.OrdinalIgnoreCase));
        }

        #endregion

        #region SCENES

        /// <summary>Every component of type T (a class or an interface) in the loaded scenes, DontDestroyOnLoad included, active or not.</summary>
        public static T[] FindAllComponentsOfTypeInLoadedScenes<T>() =>
            Object.FindObjectsOfType<Component>(true).OfType<T>().ToArray();

        /// <summary>The names of the scenes in the build settings, by build index.</summary>
        public static string[] GetAllSceneNames() =>
            Enumerable.Range(0, SceneManager.sceneCountInBuildSettings)
                .Select(i => Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i)))
                .ToArray();

        /// <summary>Destroys every DontDestroyOnLoad object, then loads the scene at _buildIndex.</summary>
        public static void SceneLoadClean(int _buildIndex = 0)
        {
            var probe = new GameObject(nameof(SceneLoadClean));
            Object.DontDestroyOnLoad(probe);
            foreach (GameObject root in probe.scene.GetRootGameObjects())
                Object.Destroy(root);

            SceneManager.LoadScene(_buildIndex);
        }

        /// <summary>_root's descendant named _name (depth first, inactive ones too).</summary>
        public static bool TryFindObjectByNameRecursive(this GameObject _root, string _name, out GameObject _result)
        {
            _result = null;
            for (int i = 0; i < _root.transform.childCount; i++)
            {
                GameObject child = _root.transform.GetChild(i).gameObject;
                if (child.name == _name) _result = child;
                else child.TryFindObjectByNameRecursive(_name, out _result);

                if (_result != null) return true;
            }
            return false;
        }

        #endregion

        #region CURVES

        /// <summary>Smooth noise in [0, _amplitude] along _time (Perlin noise; _offset and _phase pick the noise row and start).</summary>
        public static float GetNoiseWaveY(float _time, float _scale, float _amplitude, float _offset, float _phase) =>
            Mathf.PerlinNoise(_time * _scale + _phase, _offset) * _amplitude;

        #endregion
    }
}
