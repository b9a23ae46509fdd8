using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace XtraOps
{
    public static class OpsVector3
    {
        /// <summary>_segments points on a circle of _radius around _center, in the rotated XY plane (as DebugOps.DrawCircle draws it).</summary>
        public static Vector3[] GetCirclePoints(Vector3 _center, Quaternion _rotation, float _radius, int _segments)
        {
            // A negative _segments gives an empty array. With 0 the step below divides by zero,
            // but no point is computed from it.
            var points = new Vector3[Mathf.Max(0, _segments)];
            // Even steps in radians. For example, 4 segments give 90° steps, with points at 0°,
            // 90°, 180° and 270° of the rotated local X axis.
            float angleStep = 360f / _segments * Mathf.Deg2Rad;
            for (int i = 0; i < points.Length; i++)
                points[i] = _center + _rotation * new Vector3(Mathf.Cos(angleStep * i), Mathf.Sin(angleStep * i), 0f) * _radius;
            return points;
        }

        public static Vector3 YFlip(this Vector3 _vector) => new Vector3(_vector.x, -_vector.y, _vector.z);

        public static float DistanceTo(Vector3 _from, Vector3 _to) => Vector3.Distance(_from, _to);

        /// <summary>The angle in degrees between the two directions.</summary>
        public static float VectorAngle(Vector3 _from, Vector3 _to) => Vector3.Angle(_from, _to);

        /// <summary>The index of the point farthest from _position (-1 when there is none).</summary>
        public static int IndexOfFarthestPointFromPosition(this List<Vector3> _points, Vector3 _position)
        {
            // Starting below any real distance makes the first point win even at distance 0. An
            // empty list returns -1.
            int farthest = -1;
            float farthestSqrDistance = -1f;
            for (int i = 0; i < _points.Count; i++)
            {
                // Squared distances keep the order of distances and skip the square root.
                float sqrDistance = (_points[i] - _position).sqrMagnitude;
                // Strictly greater, so on a tie the earliest index is kept.
                if (sqrDistance > farthestSqrDistance) { farthest = i; farthestSqrDistance = sqrDistance; }
            }
            return farthest;
        }

        /// <summary>Parses "(x, y, z)" or "x, y, z"; _result is Vector3.zero when _str is not a vector.</summary>
        public static bool TryParseVector3(string _str, out Vector3 _result)
        {
            // Set first because the ref overload leaves _result untouched when parsing fails.
            _result = Vector3.zero;
            return TryParseVector3(_str, ref _result, false);
        }

        /// <summary>
        /// Parses "x, y, z" or "(x, y, z)" (invariant culture, as Vector3.ToString writes it). _result is left as it
        /// was when _str is not a vector; _logError reports that.
        /// </summary>
        public static bool TryParseVector3(string _str, ref Vector3 _result, bool _logError = true)
        {
            // Null reads as empty. Outer spaces are trimmed before the brackets, so " (1, 2, 3) "
            // gives "1", " 2", " 3".
            string[] parts = (_str ?? "").Trim().TrimStart('(').TrimEnd(')').Split(',');
            var values = new float[3];
            // Exactly three parts. "1, 2" and "1, 2, 3, 4" both fail.
            bool parsed = parts.Length == 3;
            // Stops at the first part that is not a number.
            for (int i = 0; parsed && i < 3; i++)
                parsed = float.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]);

            if (!parsed)
            {
                if (_logError) Debug.LogError($"TryParseVector3(): {StrOps.Qt(_str)} is not a Vector3!");
                return false;
            }

            // _result is only written once all three values have parsed.
            _result = new Vector3(values[0], values[1], values[2]);
            return true;
        }

        /// <summary>Each angle lerped the short way round (Mathf.LerpAngle).</summary>
        public static Vector3 LerpAngles(Vector3 _from, Vector3 _to, float _t) =>
            new Vector3(Mathf.LerpAngle(_from.x, _to.x, _t), Mathf.LerpAngle(_from.y, _to.y, _t), Mathf.LerpAngle(_from.z, _to.z, _t));

        /// <summary>The same as LerpAngles: both angles are turned _shift degrees round and back, and the short way round does not change with that turn.</summary>
        public static Vector3 LerpAngles_Shifted(Vector3 _from, Vector3 _to, float _t, float _shift) =>
            LerpAngles(_from + Vector3.one * _shift, _to + Vector3.one * _shift, _t) - Vector3.one * _shift;

        /// <summary>_position pulled back to within _maxDistance of _root.</summary>
        public static Vector3 ClampToRootPosition(Vector3 _position, Vector3 _root, float _maxDistance) =>
            _root + Vector3.ClampMagnitude(_position - _root, _maxDistance);

        /// <summary>The vector of _vectors that points most along _direction.</summary>
        public static Vector3 FindClosestVectorFromDirection(this Vector3[] _vectors, Vector3 _direction)
        {
            // An empty array returns Vector3.zero.
            Vector3 closest = Vector3.zero;
            float bestAngle = float.MaxValue;
            foreach (Vector3 vector in _vectors)
            {
                // Degrees from 0 to 180. The lengths of the vectors do not matter.
                float angle = Vector3.Angle(vector, _direction);
                // Strictly smaller, so on a tie the first vector is kept.
                if (angle < bestAngle) { bestAngle = angle; closest = vector; }
            }
            return closest;
        }

        /// <summary>Simple-name form of the extension (`using static XtraOps.OpsVector3`).</summary>
        public static Vector3 FindClosestVectorFromDirection(Vector3[] _vectors, Vector3 _direction, bool _simpleName = true) => _vectors.FindClosestVectorFromDirection(_direction);

        #region EXTENSION FORMS
        // Extension twins of the static helpers above (one more optional parameter, so simple-name and
        // OpsVector3.X(..) calls keep binding to the static form).

        public static float DistanceTo(this Vector3 _from, Vector3 _to, bool _extension = true) => DistanceTo(_from, _to);
        /// <summary>
        /// No square root. Compare it against squared limits: a range of 2 means a value of 4.
        /// </summary>
        public static float SquareDistanceTo(this Vector3 _from, Vector3 _to) => (_to - _from).sqrMagnitude;
        /// <summary>
        /// The extra parameter keeps simple-name and OpsVector3.TryParseVector3 calls on the static
        /// form.
        /// </summary>
        public static bool TryParseVector3(this string _str, ref Vector3 _result, bool _logError, bool _extension = true) => TryParseVector3(_str, ref _result, _logError);

        #endregion
    }
}
