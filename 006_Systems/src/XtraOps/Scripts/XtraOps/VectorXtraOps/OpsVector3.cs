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
    }
}
