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
            var points = new Vector3[Mathf.Max(0, _segments)];
            float angleStep = 360f / _segments * Mathf.Deg2Rad;
            for (int i = 0; i < points.Length; i++)
                points[i] = _center + _rotation * new Vector3(Mathf.Cos(angleStep * i), Mathf.Sin(angleStep * i), 0f) * _radius;
            return points;
        }

        public static Vector3 YFlip(this Vector3 _vector) => new Vector3(_vector.x, -_vector.y, _vector.z);

        public static float DistanceTo(Vector3 _from, Vector3 _to) => Vector3.Distance(_from, _to);

        /// <summary>The index of the point farthest from _position (-1 when there is none).</summary>
        public static int IndexOfFarthestPointFromPosition(this List<Vector3> _points, Vector3 _position)
        {
            int farthest = -1;
            float farthestSqrDistance = -1f;
            for (int i = 0; i < _points.Count; i++)
            {
                float sqrDistance = (_points[i] - _position).sqrMagnitude;
                if (sqrDistance > farthestSqrDistance) { farthest = i; farthestSqrDistance = sqrDistance; }
            }
            return farthest;
        }

        /// <summary>
        /// Parses "x, y, z" or "(x, y, z)" (invariant culture, as Vector3.ToString writes it). _result is left as it
        /// was when _str is not a vector; _logError reports that.
        /// </summary>
        public static bool TryParseVector3(string _str, ref Vector3 _result, bool _logError = true)
        {
            string[] parts = (_str ?? "").Trim().TrimStart('(').TrimEnd(')').Split(',');
            var values = new float[3];
            bool parsed = parts.Length == 3;
            for (int i = 0; parsed && i < 3; i++)
                parsed = float.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]);

            if (!parsed)
            {
                if (_logError) Debug.LogError($"TryParseVector3(): {StrOps.Qt(_str)} is not a Vector3!");
                return false;
            }

            _result = new Vector3(values[0], values[1], values[2]);
            return true;
        }
    }
}
