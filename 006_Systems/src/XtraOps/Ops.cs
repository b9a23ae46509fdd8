using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace XtraOps
{
    /// <summary>
    /// App, reflection, scene and easing helpers.
    /// </summary>
    public static class Ops
    {
        #region APP

        public static string[] GetCommandLineArgs() => Environment.GetCommandLineArgs();

        /// <summary>The value after _argName on the command line ("-locale fr"), or "" after a last flag with no value.</summary>
        public static bool TryGetLaunchArg(string _argName, out string _value)
        {
            string[] args = GetCommandLineArgs();
            // The flag is matched whole and case-insensitively, and the first occurrence wins.
            int i = Array.FindIndex(args, a => string.Equals(a, _argName, StringComparison.OrdinalIgnoreCase));
            // Absent gives null and false, and a last flag gives "" and true. Otherwise the next
            // argument is taken, even if it is another flag.
            _value = i >= 0 && i + 1 < args.Length ? args[i + 1] : (i >= 0 ? "" : null);
            return i >= 0;
        }

        public static void ExitGame()
        {
            Debug.Log("ExitGame(): Quitting application.");
            Application.Quit();
        }

        public static void SetClipboardText(string _text) => GUIUtility.systemCopyBuffer = _text;

        /// <summary>
        /// Never null, so callers need no null check.
        /// </summary>
        public static string GetClipboardText() => GUIUtility.systemCopyBuffer ?? "";

        #endregion

        #region ASSEMBLIES

        /// <summary>Name parts of the game's own assemblies (the ones that hold [Command]s and game types).</summary>
        private static readonly string[] GameAssemblyNames = { "BraleDor", "ZaltaTix", "DalmeTia" };

        /// <summary>
        /// A case-sensitive substring match: any name containing one of the parts counts.
        /// Assemblies without a name are skipped.
        /// </summary>
        private static bool IsGameAssemblyName(string _name) => _name != null && GameAssemblyNames.Any(_name.Contains);

        /// <summary>The game's assemblies, by name: the loaded ones plus the ones beside the application that are not loaded yet.</summary>
        public static Assembly[] GetAssemblies()
        {
            // Game DLLs beside the application are loaded first, so their types show up below.
            // Each one is loaded by name, and a failure is logged and skipped.
            foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                if (!IsGameAssemblyName(name)) continue;
                try { Assembly.Load(new AssemblyName(name)); }
                catch (Exception _ex) { Debug.LogWarning($"GetAssemblies(): {name} could not be loaded: {_ex.Message}"); }
            }

            // Sorting by name keeps the order stable between calls, so first-match lookups like
            // TryResolveType give the same answer each time.
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => IsGameAssemblyName(a.GetName().Name))
                .OrderBy(a => a.GetName().Name)
                .ToArray();
        }

        /// <summary>The type named _typeName (full or short name, any case) in the game's assemblies, or null.</summary>
        public static Type TryResolveType(string _typeName)
        {
            // Null or blank names return null without scanning.
            if (string.IsNullOrWhiteSpace(_typeName)) return null;

            // An exact-case match anywhere beats a case-insensitive one. Within each pass,
            // assembly name order decides.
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
            // A fresh DontDestroyOnLoad object exposes that scene, so its roots can be listed. The
            // probe is one of those roots and is destroyed with them.
            var probe = new GameObject(nameof(SceneLoadClean));
            Object.DontDestroyOnLoad(probe);
            foreach (GameObject root in probe.scene.GetRootGameObjects())
                Object.Destroy(root);

            // Single-mode load: every loaded scene is replaced.
            SceneManager.LoadScene(_buildIndex);
        }

        /// <summary>Destroys every DontDestroyOnLoad object, then loads the scene at _scenePath (its name or path).</summary>
        public static void SceneLoadClean(string _scenePath)
        {
            // Only the file name is used, so "Assets/Scenes/Menu.unity" loads "Menu".
            if (string.IsNullOrEmpty(_scenePath)) throw new ArgumentException("No scene to load!", nameof(_scenePath));
            SceneLoadClean_ByName(Path.GetFileNameWithoutExtension(_scenePath));
        }

        /// <summary>Destroys every DontDestroyOnLoad object, then loads the scene named _sceneName.</summary>
        public static void SceneLoadClean_ByName(string _sceneName)
        {
            // Same probe as the build-index overload.
            var probe = new GameObject(nameof(SceneLoadClean));
            Object.DontDestroyOnLoad(probe);
            foreach (GameObject root in probe.scene.GetRootGameObjects())
                Object.Destroy(root);

            SceneManager.LoadScene(_sceneName);
        }

        /// <summary>The first component of type T in the loaded scenes (inactive objects too).</summary>
        public static bool TryFindComponentInLoadedScenes<T>(out T _result)
        {
            _result = FindAllComponentsOfTypeInLoadedScenes<T>().FirstOrDefault();
            return _result != null;
        }

        /// <summary>The object named _name in _scene (roots and their descendants), active ones only unless _includeInactive.</summary>
        public static bool TryFindObjectInSceneByName(Scene _scene, string _name, out GameObject _result, bool _includeInactive)
        {
            // The whole hierarchy, inactive objects included, is walked before filtering. The
            // first match in root order, depth first, wins.
            _result = _scene.GetRootGameObjects().SelectMany(root => root.FindRecursive_V2())
                .FirstOrDefault(go => go.name == _name && (_includeInactive || go.activeInHierarchy));
            return _result != null;
        }

        /// <summary>_root and all its descendants (inactive ones too), depth first.</summary>
        public static GameObject[] FindRecursive_V2(this GameObject _root) =>
            new[] { _root }.Concat(Enumerable.Range(0, _root.transform.childCount)
                .SelectMany(i => _root.transform.GetChild(i).gameObject.FindRecursive_V2())).ToArray();

        /// <summary>The component of a descendant named _name, searched down to _maxDepth levels (any depth when below 0).</summary>
        public static bool TryFindObjectComponentByNameRecursive<T>(GameObject _root, string _name, ref T _result, bool _includeInactive, int _maxDepth)
        {
            // _maxDepth 0 searches direct children only, and each level down subtracts one. A
            // negative value never reaches 0, so the depth is unlimited. A skipped inactive child
            // takes its whole subtree with it.
            for (int i = 0; i < _root.transform.childCount; i++)
            {
                GameObject child = _root.transform.GetChild(i).gameObject;
                if (!_includeInactive && !child.activeInHierarchy) continue;
                // A child with the right name but without a T is not a match; its subtree is
                // searched next.
                if (child.name == _name && child.TryGetComponent(out T component)) { _result = component; return true; }
                if (_maxDepth != 0 && TryFindObjectComponentByNameRecursive(child, _name, ref _result, _includeInactive, _maxDepth - 1)) return true;
            }
            return false;
        }

        /// <summary>The component of a descendant named _name (any depth, inactive ones too).</summary>
        public static bool TryFindObjectComponentByNameRecursive<T>(this GameObject _root, string _name, out T _result)
        {
            // Assigned first so the out value is defined when nothing is found.
            _result = default;
            return TryFindObjectComponentByNameRecursive(_root, _name, ref _result, true, -1);
        }

        /// <summary>Simple-name form of the extension (`using static XtraOps.Ops`).</summary>
        public static bool TryFindObjectByNameRecursive(GameObject _root, string _name, out GameObject _result, bool _simpleName = true) =>
            _root.TryFindObjectByNameRecursive(_name, out _result);

        /// <summary>_root's descendant named _name (depth first, inactive ones too).</summary>
        public static bool TryFindObjectByNameRecursive(this GameObject _root, string _name, out GameObject _result)
        {
            _result = null;
            for (int i = 0; i < _root.transform.childCount; i++)
            {
                GameObject child = _root.transform.GetChild(i).gameObject;
                // A child is checked before its subtree. The recursive call resets _result, so the
                // check below reflects only this branch.
                if (child.name == _name) _result = child;
                else child.TryFindObjectByNameRecursive(_name, out _result);

                if (_result != null) return true;
            }
            return false;
        }

        /// <summary>_root's descendant named _name (depth first, inactive ones too), down to _maxDepth levels (any depth when below 0).</summary>
        public static bool TryFindObjectByNameRecursive(this GameObject _root, string _name, out GameObject _result, bool isCaseSensitive, int maxDepth = -1)
        {
            _result = null;
            StringComparison comparison = isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            // Depth counts differently from the component search: maxDepth 0 or 1 searches direct
            // children only, 2 adds grandchildren, and negative is unlimited. The loop stops at
            // the first hit.
            for (int i = 0; i < _root.transform.childCount && _result == null; i++)
            {
                GameObject child = _root.transform.GetChild(i).gameObject;
                if (string.Equals(child.name, _name, comparison)) _result = child;
                else if (maxDepth < 0 || maxDepth > 1) child.TryFindObjectByNameRecursive(_name, out _result, isCaseSensitive, maxDepth - 1);
            }
            return _result != null;
        }

        /// <summary>As above; _result is left as it was when there is no such descendant.</summary>
        public static bool TryFindObjectByNameRecursive(this GameObject _root, string _name, ref GameObject _result, int maxDepth = -1)
        {
            if (!_root.TryFindObjectByNameRecursive(_name, out GameObject found, true, maxDepth)) return false;
            _result = found;
            return true;
        }

        #endregion

        #region CURVES

        /// <summary>Smooth noise in [0, _amplitude] along _time (Perlin noise; _offset and _phase pick the noise row and start).</summary>
        public static float GetNoiseWaveY(float _time, float _scale, float _amplitude, float _offset, float _phase) =>
            Mathf.PerlinNoise(_time * _scale + _phase, _offset) * _amplitude;

        /// <summary>
        /// Eased interpolation from _a to _b: fast at first, slowing towards _b. _steepness in (0, 1): the smaller,
        /// the sharper the ease (1 is linear).
        /// </summary>
        public static float ELerp(float _a, float _b, float _t, float _steepness = 0.5f)
        {
            _t = Mathf.Clamp01(_t);
            // At a steepness of 1 the formula would be 0/0, so it falls back to linear. With
            // steepness 0.5 at t = 0.5: (1 - 0.707) / 0.5 ≈ 0.586 of the way.
            if (_steepness <= 0f || Mathf.Approximately(_steepness, 1f)) return Mathf.Lerp(_a, _b, _t);
            return Mathf.Lerp(_a, _b, (1f - Mathf.Pow(_steepness, _t)) / (1f - _steepness));
        }

        /// <summary>The reverse ease of ELerp: slow at first, fast towards _b.</summary>
        public static float ELerpN(float _a, float _b, float _t, float _steepness) => Mathf.Lerp(_a, _b, 1f - ELerp(0f, 1f, 1f - Mathf.Clamp01(_t), _steepness));

        /// <summary>
        /// ELerp already keeps the fraction in [0, 1], so the unclamped Lerp still stays between _a
        /// and _b.
        /// </summary>
        public static Vector3 ELerpVector3(Vector3 _a, Vector3 _b, float _t, float _steepness = 0.5f) => Vector3.LerpUnclamped(_a, _b, ELerp(0f, 1f, _t, _steepness));

        /// <summary>Extension form (one more optional parameter, so Ops.ELerpVector3(..) and simple-name calls keep binding to the static form).</summary>
        public static Vector3 ELerpVector3(this Vector3 _a, Vector3 _b, float _t, float _steepness, bool _extension = true) => ELerpVector3(_a, _b, _t, _steepness);

        /// <summary>A bounce that fades out: _power high, _frequency half-swings over _t in [0, 1], damped by _dampening; 0 at both ends.</summary>
        public static float BounceCurve(float _power, float _frequency, float _dampening, float _t)
        {
            _t = Mathf.Clamp01(_t);
            // Power 1, frequency 2, dampening 3 at t = 0.25 gives sin(π/2) × e^-0.75 ≈ 0.472. At t
            // = 1 the sine is 0 only for whole-number frequencies.
            return _power * Mathf.Abs(Mathf.Sin(_frequency * Mathf.PI * _t)) * Mathf.Exp(-_dampening * _t);
        }

        /// <summary>A snap back and forth that fades out: like BounceCurve, but swinging to both sides of 0.</summary>
        public static float RubberBandCurve(float _power, float _frequency, float _dampening, float _t)
        {
            _t = Mathf.Clamp01(_t);
            // Without Abs the swing goes negative on alternate half-cycles.
            return _power * Mathf.Sin(_frequency * Mathf.PI * _t) * Mathf.Exp(-_dampening * _t);
        }

        /// <summary>Eased-out interpolation from _a to _b: 1 - (1 - _t)^_power of the way.</summary>
        public static float LerpPowEO(float _a, float _b, float _t, float _power) => Mathf.Lerp(_a, _b, 1f - Mathf.Pow(1f - Mathf.Clamp01(_t), _power));

        /// <summary>The point at _t on the arc from _start over _control to _end (a quadratic Bezier curve).</summary>
        public static Vector3 GetPointInBallisticPath(Vector3 _start, Vector3 _control, Vector3 _end, float _t)
        {
            // _t is not clamped, so values outside [0, 1] extend the arc. At t = 0.5 the point is
            // 0.25 start + 0.5 control + 0.25 end, so the arc does not pass through _control.
            float u = 1f - _t;
            return u * u * _start + 2f * u * _t * _control + _t * _t * _end;
        }

        /// <summary>Turns _transform about _pivot from _from towards _to by _t (its position swings round the pivot).</summary>
        public static void InterpolateAroundPoint(Transform _transform, Vector3 _pivot, Quaternion _from, Quaternion _to, float _t)
        {
            Quaternion target = Quaternion.Slerp(_from, _to, _t);
            Quaternion step = target * Quaternion.Inverse(_transform.rotation);
            // The position must be turned before the rotation is overwritten, because step is
            // measured from the current rotation.
            _transform.position = _pivot + step * (_transform.position - _pivot);
            _transform.rotation = target;
        }

        /// <summary>Damps _current towards _target over about _smoothTime, angle by angle; _velocity holds the angular speeds.</summary>
        public static Quaternion SmoothDampQuaternion(Quaternion _current, Quaternion _target, ref Vector3 _velocity, float _smoothTime)
        {
            // Each Euler axis is damped on its own, taking the short way round. _velocity must be
            // kept by the caller between calls.
            Vector3 from = _current.eulerAngles, to = _target.eulerAngles;
            return Quaternion.Euler(
                Mathf.SmoothDampAngle(from.x, to.x, ref _velocity.x, _smoothTime),
                Mathf.SmoothDampAngle(from.y, to.y, ref _velocity.y, _smoothTime),
                Mathf.SmoothDampAngle(from.z, to.z, ref _velocity.z, _smoothTime));
        }

        #endregion
    }
}
