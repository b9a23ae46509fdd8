/*
 * Gathers logging shortcuts, debug-string formatting, a timing helper and line drawing for
 * circles, spheres, boxes and screen labels, all as static members of one class. Most plain and
 * colored log helpers end in Debug.Log through the SlicedColorLog overloads. The error helpers
 * instead run their text through StrOps.ColorizeLines with red and then call Debug.LogError. The
 * shape helpers turn explicit parameters, or a serializable description type, into world-space
 * segments handed to Debug.DrawLine for the given duration. The only shared state is a table of
 * unit-sphere points, built once when the class is initialised and read by every DrawSphere call.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

namespace XtraOps
{
    public static class DebugOps
    {
        #region LOG

        /// <summary>
        /// A null message is replaced by an empty string before it reaches Debug.Log.
        /// </summary>
        public static void WriteLog(string _log) => Debug.Log(_log ?? "");


        /// <summary>
        /// The optional context is the object the Unity console highlights when the entry is
        /// selected.
        /// </summary>
        public static void SlicedLog(string _log, UnityEngine.Object _context = null) => Debug.Log(_log, _context);
        /// <summary>
        /// Each colored log in this class funnels into one of these two overloads, and each
        /// forwards the message and context to Debug.Log.
        /// </summary>
        public static void SlicedColorLog(string _log, string _htmlColor, UnityEngine.Object _context = null) => Debug.Log(_log, _context);
        public static void SlicedColorLog(string _log, Color _color, UnityEngine.Object _context = null) => Debug.Log(_log, _context);

        public static void Log(string _log, UnityEngine.Object _context = null) => Debug.Log(_log, _context);
        /// <summary>
        /// Extension form, callable as typeof(X).Log("msg"); the message and context are forwarded
        /// exactly as in the plain overload.
        /// </summary>
        public static void Log(this Type _type, string _log, UnityEngine.Object _context = null) => Debug.Log(_log, _context);
        public static void Log<T>(string _log, UnityEngine.Object _context = null) => Debug.Log(_log, _context);

        /// <summary>
        /// _gameObject accepts any UnityEngine.Object and is passed on as the console context.
        /// </summary>
        public static void ColorLog(string _log, Color _color, UnityEngine.Object _gameObject = null) => SlicedColorLog(_log, _color, _gameObject);
        public static void ColorLog(this UnityEngine.Object _context, string _log, Color _color) => SlicedColorLog(_log, _color, _context);

        /// <summary>
        /// With these Conditional attributes, calls to Snitch are removed at compile time, along
        /// with the evaluation of their arguments, unless UNITY_EDITOR or DEVELOPMENT_BUILD is
        /// defined where the call is compiled.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
        public static void Snitch(string _log, UnityEngine.Object _context = null) => SlicedColorLog(_log, Color.magenta, _context);
        
        /// <summary>
        /// Prefixes the message with a bracketed tag that StrOps.Colored builds from the type.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
        public static void Snitch(Type _type, string _log, UnityEngine.Object _context = null) => SlicedColorLog($"[{StrOps.Colored(_type)}] {_log}", Color.magenta, _context);
        
        /// <summary>
        /// Generic twin of the Type overload, so Snitch&lt;Player&gt;("x") tags the message the
        /// same way Snitch(typeof(Player), "x") does.
        /// </summary>
        [System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void Snitch<T>(string _log, UnityEngine.Object _context = null) => SlicedColorLog($"[{StrOps.Colored(typeof(T))}] {_log}", Color.magenta, _context);
        
        /// <summary>
        /// Green counterpart of the Snitch overloads, but with no Conditional attributes, so these
        /// calls stay in release builds.
        /// </summary>
        public static void Yippee(string _log, UnityEngine.Object _context = null) => SlicedColorLog(_log, Color.green, _context);
        public static void Yippee<T>(string _log, UnityEngine.Object _context = null) => SlicedColorLog($"[{StrOps.Colored(typeof(T))}] {_log}", Color.green, _context);


        public static void Warning(string _log, UnityEngine.Object _context = null) => SlicedColorLog(_log, Color.yellow, _context);
        /// <summary>
        /// _type defaults to null and is still passed to StrOps.Colored, so whatever that returns
        /// for null forms the bracket tag.
        /// </summary>
        public static void Warning(this UnityEngine.Object _context, string _log, Type _type = null) => SlicedColorLog($"[{StrOps.Colored(_type)}] {_log}", Color.yellow, _context);
        public static void Warning(this Type _type, string _log, UnityEngine.Object _context = null) => SlicedColorLog($"[{StrOps.Colored(_type)}] {_log}", Color.yellow, _context);
        public static void Warning<T>(string _log, UnityEngine.Object _context = null) => SlicedColorLog($"[{StrOps.Colored(typeof(T))}] {_log}", Color.yellow, _context);
        
        /// <summary>
        /// The error overloads bypass SlicedColorLog and call Debug.LogError directly, after
        /// StrOps.ColorizeLines has processed the text with red.
        /// </summary>
        public static void LogError(string _log, GameObject _context = null) => Debug.LogError(StrOps.ColorizeLines(_log, Color.red), _context);
        public static void LogError(this GameObject _context, string _log, Type _type = null) => Debug.LogError(StrOps.ColorizeLines($"[{StrOps.Colored(_type)}] {_log}", Color.red), _context);
        public static void LogError(this Type _type, string _log, GameObject _context = null) => Debug.LogError(StrOps.ColorizeLines($"[{StrOps.Colored(_type)}] {_log}", Color.red), _context);
        /// <summary>
        /// Unlike the other three error overloads, which take a GameObject, the generic form
        /// accepts any UnityEngine.Object as context.
        /// </summary>
        public static void LogError<T>(string _log, UnityEngine.Object _context = null) => Debug.LogError(StrOps.ColorizeLines($"[{StrOps.Colored(typeof(T))}] {_log}", Color.red), _context);

        #endregion

        #region STRING OPERATIONS FOR DEBUGGING

        /// <summary>
        /// Walks the string one character at a time. A one-character string parses as an int only
        /// for a digit 0-9, so every digit is wrapped on its own. _log must not be null, because
        /// foreach over a null string throws.
        /// </summary>
        public static string ColoredNumbers(this string _log)
        {
            StringBuilder _strBuilder = new();

            foreach (char _c in _log)
            {
                if (!int.TryParse($"{_c}", out int _num))
                {
                    _strBuilder.Append(_c);
                }
                else
                {
                    // For example, "hp 12" keeps "hp " as it is and wraps 1 and 2 separately
                    // through StrOps.Colored and then StrOps._Bold, instead of treating 12 as one
                    // number.
                    _strBuilder.Append(StrOps._Bold(StrOps.Colored(_num)));
                }
            }

            return _strBuilder.ToString();
        }

        /// <summary>
        /// Shorthand with no info lines and an empty trace; the output still has the "  -INFO:"
        /// header and ends with "  -DETAILS: ".
        /// </summary>
        public static string FormattedError(string _logType, string _message) => FormattedError(_logType, _message, Array.Empty<string>(), "");

        /// <summary>
        /// Builds a multi-line block. For example, ("IO", "failed", ["path: a"], "trace") gives
        /// "[IO] failed", "  -INFO:", "    path: a" and "  -DETAILS: trace", each ending with
        /// AppendLine's newline. _info must be non-null; an empty array leaves only the header.
        /// </summary>
        public static string FormattedError(string _logType, string _message, string[] _info, string _stacktrace)
        {
            StringBuilder _strBuilder = new();
            _strBuilder.AppendLine($"[{_logType}] {_message}");
            _strBuilder.AppendLine("  -INFO:");
            for (int _i = 0; _i < _info.Length; _i++)
            {
                _strBuilder.AppendLine($"    {_info[_i]}");
            }

            _strBuilder.AppendLine($"  -DETAILS: {_stacktrace}");
            return _strBuilder.ToString();
        }

        #endregion

        /// <summary>
        /// Runs the action trials times and returns the elapsed wall-clock time in DateTime ticks
        /// of 100 ns, so 10,000,000 means one second. Trials of zero or less skip the loop and
        /// return only the gap between the two clock reads. The total includes the delegate call
        /// overhead.
        /// </summary>
        public static long Trial(Action action, int trials)
        {
            long dt = DateTime.Now.Ticks;
            for (int index = trials - 1; index >= 0; index--)
            {
                action();
            }

            return DateTime.Now.Ticks - dt;
        }

        #region DEBUG CIRCLE

        /// <summary>
        /// Serializable so a circle's settings can live as an Inspector-editable field and be drawn
        /// later with Draw(); as a struct it is copied on every assignment.
        /// </summary>
        [Serializable]
        public struct DebugCircle
        {
            public Vector3 position;
            public Quaternion rotation;

            /// <summary>
            /// Reads and writes the rotation as Euler angles in degrees; the setter changes only
            /// this copy's rotation field.
            /// </summary>
            public Vector3 EulerAngles
            {
                get => rotation.eulerAngles;
                set => rotation.eulerAngles = value;
            }

            public float radius;
            public int segments;
            public Color color;
            public float time;

            /// <summary>
            /// The defaults give a 0.1-radius, 16-segment circle with color (0,0,0,0); a time of 0
            /// makes Debug.DrawLine show the lines for a single frame.
            /// </summary>
            public DebugCircle(Vector3 position = default, Quaternion rotation = default, float radius = 0.1f, int segments = 16, Color color = default, float time = 0f)
            {
                this.position = position;
                this.rotation = rotation;
                this.radius = radius;
                this.segments = segments;
                this.color = color;
                this.time = time;
            }

            public void Draw() => DrawCircle(this);

            /// <summary>
            /// Point generation is left to OpsVector3.GetCirclePoints, with _offset added to the
            /// centre first.
            /// </summary>
            public Vector3[] GetPoints(Vector3 _offset = default) => OpsVector3.GetCirclePoints(position + _offset, rotation, radius, segments);
        }

        public static void DrawCircle(DebugCircle _debugCircle) => DrawCircle(_debugCircle.position, _debugCircle.rotation, _debugCircle.radius, _debugCircle.segments, _debugCircle.color, _debugCircle.time);

        /// <summary>
        /// Position and rotation come from the arguments; only radius, segments, color and time are
        /// read from _debugCircle.
        /// </summary>
        public static void DrawCircle(Vector3 _position, Quaternion rotation, DebugCircle _debugCircle) => DrawCircle(_position, rotation, _debugCircle.radius, _debugCircle.segments, _debugCircle.color, _debugCircle.time);

        /// <summary>
        /// Draws the circle in its local XY plane, so the circle faces along the rotation's local Z
        /// axis, as segments straight chords.
        /// </summary>
        public static void DrawCircle(Vector3 position, Quaternion rotation, float radius, int segments, Color color, float time)
        {
            // A non-positive radius or segment count draws nothing, which also keeps 360 /
            // segments from dividing by zero.
            if (radius <= 0.0f || segments <= 0)
            {
                return;
            }

            // For example, 16 segments give 22.5 degrees, about 0.3927 radians, per step.
            float angleStep = (360.0f / segments);
            angleStep *= Mathf.Deg2Rad;
            Vector3 p1 = Vector3.zero;
            Vector3 p2 = Vector3.zero;

            // Each pass computes both ends of one chord on the unit circle, then scales, rotates
            // and translates them in that order. Scaling and rotating about the origin before
            // translating keeps the circle centred on position. On the last pass i + 1 equals
            // segments, a full turn, so the final chord returns to the first point and closes the
            // loop.
            for (int i = 0; i < segments; ++i)
            {
                p1.x = Mathf.Cos(angleStep * i);
                p1.y = Mathf.Sin(angleStep * i);
                p1.z = 0.0f;

                p2.x = Mathf.Cos(angleStep * (i + 1));
                p2.y = Mathf.Sin(angleStep * (i + 1));
                p2.z = 0.0f;

                p1 *= radius;
                p2 *= radius;

                p1 = rotation * p1;
                p2 = rotation * p2;

                p1 += position;
                p2 += position;

                Debug.DrawLine(p1, p2, color, time);
            }
        }

        #endregion

        #region DEBUG SPHERE

        /// <summary>
        /// Built once at class initialisation: 16 samples on each of three unit circles, 48 entries
        /// in all.
        /// </summary>
        private static readonly Vector4[] s_UnitSphere = MakeUnitSphere(16);

        /// <summary>
        /// The layout is three consecutive blocks of len entries. Indices 0..len-1 trace the XY
        /// circle, len..2len-1 the YZ circle and 2len..3len-1 the ZX circle, each starting at angle
        /// 0. 6.28318548f is 2π as a float.
        /// </summary>
        private static Vector4[] MakeUnitSphere(int len)
        {
            var v = new Vector4[len * 3];
            for (int i = 0; i < len; i++)
            {
                // f is the fraction of a full turn. For len 16, i = 4 gives f = 0.25, a quarter
                // turn, so c = 0 and s = 1.
                float f = (float)i / len;
                float c = Mathf.Cos(f * 6.28318548f);
                float s = Mathf.Sin(f * 6.28318548f);
                v[i + len * 0] = new Vector4(c, s, 0, 1);
                v[i + len * 1] = new Vector4(0, c, s, 1);
                v[i + len * 2] = new Vector4(s, 0, c, 1);
            }
            return v;
        }

        /// <summary>
        /// Draws three circles of the given radius around pos, one in each axis plane, as 3 × 16 =
        /// 48 lines. Scaling a table entry also multiplies its w by radius. Debug.DrawLine takes
        /// Vector3, though, so each endpoint's w is dropped in the conversion and never moves a
        /// line.
        /// </summary>
        public static void DrawSphere(Vector4 pos, float radius, Color color, float time = 5.0f)
        {
            var v = s_UnitSphere;
            int len = s_UnitSphere.Length / 3;
            for (int i = 0; i < len; i++)
            {
                var sX = pos + radius * v[i + len * 0];
                // (i + 1) % len wraps the last sample back to the start of the same block and
                // closes each circle; with len 16, i = 15 ends at the block's first entry.
                var eX = pos + radius * v[(i + 1) % len + len * 0];
                var sY = pos + radius * v[i + len * 1];
                var eY = pos + radius * v[(i + 1) % len + len * 1];
                var sZ = pos + radius * v[i + len * 2];
                var eZ = pos + radius * v[(i + 1) % len + len * 2];
                Debug.DrawLine(sX, eX, color, time);
                Debug.DrawLine(sY, eY, color, time);
                Debug.DrawLine(sZ, eZ, color, time);
            }
        }

        /// <summary>
        /// A class, unlike DebugCircle and DebugBox, so a shared instance can be edited in place.
        /// Every constructor overwrites radius, color and time, so the field initialisers hold only
        /// until a constructor body runs.
        /// </summary>
        [System.Serializable]
        public class DebugSphere
        {
            public Vector4 position;
            public float radius = 0.1f;
            public Color color = Color.white;
            public float time;

            /// <summary>
            /// Leaves position at the zero vector.
            /// </summary>
            public DebugSphere(float radius, Color color, float time = 0f)
            {
                this.radius = radius;
                this.color = color;
                this.time = time;
            }

            /// <summary>
            /// The Vector3 converts implicitly to a Vector4 with w = 0.
            /// </summary>
            public DebugSphere(Vector3 position, float radius, Color color, float time = 0f)
            {
                this.position = position;
                this.radius = radius;
                this.color = color;
                this.time = time;
            }

            public DebugSphere(Vector4 position, float radius, Color color, float time = 0f)
            {
                this.position = position;
                this.radius = radius;
                this.color = color;
                this.time = time;
            }
        }

        /// <summary>
        /// Draws at _position and ignores the sphere's stored position; the Vector3 widens
        /// implicitly to a Vector4.
        /// </summary>
        public static void DrawSphere(Vector3 _position, DebugSphere _debugSphere) => DrawSphere(_position, _debugSphere.radius, _debugSphere.color, _debugSphere.time);

        public static void DrawSphere(DebugSphere _debugSphere) => DrawSphere(_debugSphere.position, _debugSphere.radius, _debugSphere.color, _debugSphere.time);

        #endregion

        #region DEBUG BOX

        /// <summary>
        /// Holds axis-aligned Bounds plus a separate rotation, which is applied about the bounds
        /// centre when the box is drawn.
        /// </summary>
        [Serializable]
        public struct DebugBox
        {
            public Bounds bounds;
            public Quaternion rotation;

            public Vector3 EulerAngles { get => rotation.eulerAngles; set => rotation.eulerAngles = value; }

            public Color color;
            public float time;

            public DebugBox(Bounds bounds, Quaternion rotation, Color color, float time)
            {
                this.bounds = bounds;
                this.rotation = rotation;
                this.color = color;
                this.time = time;
            }

            public void Draw() => DebugOps.DrawBox(this);
        }

        /// <summary>
        /// _size is halved because Box takes half extents; for example, size (2,4,2) puts the
        /// corners at ±1, ±2, ±1 around _center, with no rotation.
        /// </summary>
        public static void DrawBox(Vector3 _center, Vector3 _size, Color _color, float _time = 0, bool _depthTest = true) => DrawBoxForTime(_center, _size / 2.0f, Quaternion.identity, _color, _time, _depthTest);

        /// <summary>
        /// Bounds.extents is already half the size, so it is passed straight through.
        /// </summary>
        public static void DrawBox(Bounds _bounds, Quaternion _rotation, Color _color, float _time = 0, bool _depthTest = true) => DrawBoxForTime(_bounds.center, _bounds.extents, _rotation, _color, _time, _depthTest);

        public static void DrawBox(DebugBox _debugBox, bool _depthTest = true) => DrawBox(_debugBox.bounds, _debugBox.rotation, _debugBox.color, _debugBox.time, _depthTest);

        /// <summary>
        /// _debugBox arrives as a copy, so changing its centre moves only this drawing and leaves
        /// the caller's struct unchanged.
        /// </summary>
        public static void DrawBox(Vector3 _position, DebugBox _debugBox, bool _depthTest = true)
        {
            _debugBox.bounds.center = _position;
            DrawBox(_debugBox, _depthTest);
        }


        /// <summary>
        /// Builds a rotated Box from the centre and half extents, then draws its 12 edges.
        /// </summary>
        public static void DrawBoxForTime(Vector3 origin, Vector3 halfExtents, Quaternion orientation, Color color, float time = 0, bool _depthTest = true)
        {
            DrawBoxForTime(new Box(origin, halfExtents, orientation), color, time, _depthTest);
        }

        /// <summary>Extension form (a params twin, so DebugOps.DrawBoxForTime(..) and simple-name calls keep binding to the static form).</summary>
        public static void DrawBoxForTime(this Vector3 origin, Vector3 halfExtents, Quaternion orientation, Color color, float time, params bool[] _extension) =>
            DrawBoxForTime(origin, halfExtents, orientation, color, time);

        /// <summary>
        /// Draws the four front edges, then the four back edges, then the four edges that join
        /// matching front and back corners; all twelve share the color, duration and depth-test
        /// setting.
        /// </summary>
        public static void DrawBoxForTime(Box box, Color color, float time, bool _depthTest = true)
        {
            Debug.DrawLine(box.frontTopLeft, box.frontTopRight, color, time, _depthTest);
            Debug.DrawLine(box.frontTopRight, box.frontBottomRight, color, time, _depthTest);
            Debug.DrawLine(box.frontBottomRight, box.frontBottomLeft, color, time, _depthTest);
            Debug.DrawLine(box.frontBottomLeft, box.frontTopLeft, color, time, _depthTest);

            Debug.DrawLine(box.backTopLeft, box.backTopRight, color, time, _depthTest);
            Debug.DrawLine(box.backTopRight, box.backBottomRight, color, time, _depthTest);
            Debug.DrawLine(box.backBottomRight, box.backBottomLeft, color, time, _depthTest);
            Debug.DrawLine(box.backBottomLeft, box.backTopLeft, color, time, _depthTest);

            Debug.DrawLine(box.frontTopLeft, box.backTopLeft, color, time, _depthTest);
            Debug.DrawLine(box.frontTopRight, box.backTopRight, color, time, _depthTest);
            Debug.DrawLine(box.frontBottomRight, box.backBottomRight, color, time, _depthTest);
            Debug.DrawLine(box.frontBottomLeft, box.backBottomLeft, color, time, _depthTest);
        }

        /// <summary>
        /// Shows a box swept along a direction: the start box and, if distance is positive, the end
        /// box plus lines joining their matching corners.
        /// </summary>
        public static void DrawBoxCastBoxForTime(
        Vector3 origin,
        Vector3 halfExtents,
        Vector3 direction,
        Quaternion orientation,
        float distance,
        Color color,
        float time)
        {
            // Normalising makes distance a length in world units whatever the input's magnitude;
            // for example, direction (0,0,5) with distance 2 places the end box 2 units along +Z.
            direction.Normalize();
            Box bottomBox = new Box(origin, halfExtents, orientation);
            DrawBoxForTime(bottomBox, color, time);

            // A non-positive distance draws only the start box.
            if (distance <= 0f)
            {
                return;
            }

            Box topBox = new Box(origin + (direction * distance), halfExtents, orientation);

            Debug.DrawLine(bottomBox.backBottomLeft, topBox.backBottomLeft, color, time);
            Debug.DrawLine(bottomBox.backBottomRight, topBox.backBottomRight, color, time);
            Debug.DrawLine(bottomBox.backTopLeft, topBox.backTopLeft, color, time);
            Debug.DrawLine(bottomBox.backTopRight, topBox.backTopRight, color, time);
            Debug.DrawLine(bottomBox.frontTopLeft, topBox.frontTopLeft, color, time);
            Debug.DrawLine(bottomBox.frontTopRight, topBox.frontTopRight, color, time);
            Debug.DrawLine(bottomBox.frontBottomLeft, topBox.frontBottomLeft, color, time);
            Debug.DrawLine(bottomBox.frontBottomRight, topBox.frontBottomRight, color, time);
            Debug.DrawLine(bottomBox.frontBottomRight, topBox.frontBottomRight, color, time);

            DrawBoxForTime(topBox, color, time);
        }

        /// <summary>
        /// Stores only the four front corners, already rotated, relative to origin; every
        /// world-space corner adds origin each time it is read.
        /// </summary>
        public struct Box
        {
            public Vector3 localFrontTopLeft { get; private set; }
            public Vector3 localFrontTopRight { get; private set; }
            public Vector3 localFrontBottomLeft { get; private set; }
            public Vector3 localFrontBottomRight { get; private set; }
            /// <summary>
            /// Each back corner is the reflection, through the centre, of the front corner
            /// diagonally opposite. For example, unrotated half extents (1,2,3) give
            /// frontBottomRight (1,-2,-3), so backTopLeft is (-1,2,3). Rotation about the centre
            /// keeps this symmetry, so only the front four need rotating.
            /// </summary>
            public Vector3 localBackTopLeft { get { return -localFrontBottomRight; } }
            public Vector3 localBackTopRight { get { return -localFrontBottomLeft; } }
            public Vector3 localBackBottomLeft { get { return -localFrontTopRight; } }
            public Vector3 localBackBottomRight { get { return -localFrontTopLeft; } }

            public Vector3 frontTopLeft { get { return localFrontTopLeft + origin; } }
            public Vector3 frontTopRight { get { return localFrontTopRight + origin; } }
            public Vector3 frontBottomLeft { get { return localFrontBottomLeft + origin; } }
            public Vector3 frontBottomRight { get { return localFrontBottomRight + origin; } }
            public Vector3 backTopLeft { get { return localBackTopLeft + origin; } }
            public Vector3 backTopRight { get { return localBackTopRight + origin; } }
            public Vector3 backBottomLeft { get { return localBackBottomLeft + origin; } }

            public Vector3 backBottomRight { get { return localBackBottomRight + origin; } }

            public Vector3 origin { get; private set; }


            /// <summary>
            /// Chains to the unrotated constructor, which assigns every field as a struct
            /// constructor must, and then rotates the corners in place.
            /// </summary>
            public Box(Vector3 origin, Vector3 halfExtents, Quaternion orientation) : this(origin, halfExtents)
            {
                Rotate(orientation);
            }

            /// <summary>
            /// The front face lies at local z = -halfExtents.z, with left at -x and top at +y.
            /// </summary>
            public Box(Vector3 origin, Vector3 halfExtents)
            {
                this.localFrontTopLeft = new Vector3(-halfExtents.x, halfExtents.y, -halfExtents.z);
                this.localFrontTopRight = new Vector3(halfExtents.x, halfExtents.y, -halfExtents.z);
                this.localFrontBottomLeft = new Vector3(-halfExtents.x, -halfExtents.y, -halfExtents.z);
                this.localFrontBottomRight = new Vector3(halfExtents.x, -halfExtents.y, -halfExtents.z);

                this.origin = origin;
            }

            /// <summary>
            /// Rotates about the box centre, because the corners are stored relative to origin;
            /// each call is applied on top of any earlier rotation.
            /// </summary>
            public void Rotate(Quaternion orientation)
            {
                localFrontTopLeft = RotatePointAroundPivot(localFrontTopLeft, Vector3.zero, orientation);
                localFrontTopRight = RotatePointAroundPivot(localFrontTopRight, Vector3.zero, orientation);
                localFrontBottomLeft = RotatePointAroundPivot(localFrontBottomLeft, Vector3.zero, orientation);
                localFrontBottomRight = RotatePointAroundPivot(localFrontBottomRight, Vector3.zero, orientation);
            }
        }

        /// <summary>
        /// Shifts the point into pivot-relative coordinates, rotates it and shifts it back; Box
        /// always passes the zero vector as the pivot.
        /// </summary>
        private static Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Quaternion rotation)
        {
            Vector3 dir = point - pivot; // get point direction relative to pivot
            return pivot + rotation * dir; // calculate rotated point
        }


        #endregion

        #region DrawFrustum

        public static void DrawFrustum(Vector3 position, Quaternion rotation, float fov, float minRange, float maxRange, float aspect, float _duration = 0) { }

        public static void DrawFrustum(Camera _camera, float _frustumLength, float _duration = 0) { }

        #endregion

        #region Cone

        public static void DrawCone(Vector3 position, Quaternion rotation, float fov, float maxRange, float _duration = 0, int _segments = 16) { }

        #endregion

        #region DRAW GIMBLE

        public static void DrawGimble(Vector3 _position, Quaternion _rotation, float _radius, float _duration = 0, bool _depthTest = true) { }

        public static void DrawGimbleGizmo(Vector3 _position, Quaternion _rotation, float _radius) { }

        public static void DrawCross(Vector3 _position, Quaternion _rotation, float _radius, Color _color = default) { }

        #endregion
        #region DRAW GUI
        /// <summary>
        /// Must run inside OnGUI, where GUI.Label is valid. The font size scales with screen height
        /// against a 540-pixel reference: at 1080 pixels the factor is 2, so the default 14 becomes
        /// 28.
        /// </summary>
        public static void DrawGUILabel(Rect _position, string _label, int _fontSize = 14, TextAnchor _alignment = TextAnchor.MiddleLeft)
        {
            float scaleFactor = Screen.height / 540f;
            int scaledFontSize = Mathf.RoundToInt(_fontSize * scaleFactor);


            // The shadow label is drawn first, offset one pixel right and down in GUI space, with
            // the style's default text color. The white label drawn second lands on top, so the
            // shadow shows only along one edge.
            GUIStyle shadowStyle = new GUIStyle();
            shadowStyle.contentOffset = Vector2.one;
            shadowStyle.alignment = _alignment;
            shadowStyle.fontSize = scaledFontSize;

            GUIStyle textStyle = new GUIStyle
            {
                alignment = _alignment
            };
            textStyle.normal.textColor = Color.white;
            textStyle.fontSize = scaledFontSize;

            GUI.Label(_position, _label, shadowStyle);
            GUI.Label(_position, _label, textStyle);
        }
        /// <summary>
        /// Uses a zero-width, zero-height rect whose corner sits at _position.
        /// </summary>
        public static void DrawGUILabel(Vector2 _position, string _label, int _fontSize = 14, TextAnchor _alignment = TextAnchor.MiddleLeft) => DrawGUILabel(new Rect(_position.x, _position.y, 0f, 0f), _label, _fontSize, _alignment);
        public static void DrawGUILabel(Vector3 _position, Camera _refCam, string _label, int _fontSize = 14, TextAnchor _alignment = TextAnchor.MiddleLeft)
        {
            // WorldToScreenPoint measures y upward from the bottom of the camera's pixel area,
            // while GUI measures y downward from the top. The YFlip result is shifted up by
            // pixelHeight to bridge the two, and the depth component is dropped by the cast.
            var transformedPos = OpsVector2.YFlip((Vector2)_refCam.WorldToScreenPoint(_position)) + (Vector2.up * _refCam.pixelHeight);
            DrawGUILabel(new Rect(transformedPos.x, transformedPos.y, 0f, 0f), _label, _fontSize, _alignment);
        }
        #endregion
    }
}
