using UnityEngine;

namespace XtraOps
{
    public static class TransformOps
    {
        /// <summary>Gives _destination the local position, rotation and scale of _source.</summary>
        public static void CopyTo(this Transform _source, Transform _destination)
        {
            _destination.localPosition = _source.localPosition;
            _destination.localRotation = _source.localRotation;
            _destination.localScale = _source.localScale;
        }

        public static void CopyFrom(this Transform _destination, Transform _source) => _source.CopyTo(_destination);

        /// <summary>_position and _rotation turned _angle degrees about _axis through _pivot, into _resultPosition and _resultRotation.</summary>
        public static void GetRotatedTransformation(Vector3 _position, Quaternion _rotation, Vector3 _pivot, Vector3 _axis, float _angle,
            ref Vector3 _resultPosition, ref Quaternion _resultRotation)
        {
            Quaternion turn = Quaternion.AngleAxis(_angle, _axis);
            _resultPosition = _pivot + turn * (_position - _pivot);
            _resultRotation = turn * _rotation;
        }

        /// <summary>The rotation _transform would have turned _angle degrees about its local _localAxis (it is not turned).</summary>
        public static Quaternion RotateAroundLocalAxis(this Transform _transform, Vector3 _localAxis, float _angle) =>
            _transform.rotation * Quaternion.AngleAxis(_angle, _localAxis);
    }
}
