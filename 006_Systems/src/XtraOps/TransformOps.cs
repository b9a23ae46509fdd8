using UnityEngine;

namespace XtraOps
{
    public static class TransformOps
    {
        /// <summary>Gives _destination the local position, rotation and scale of _source.</summary>
        public static void CopyTo(this Transform _source, Transform _destination)
        {
            // Local values only, so under different parents the world poses differ.
            _destination.localPosition = _source.localPosition;
            _destination.localRotation = _source.localRotation;
            _destination.localScale = _source.localScale;
        }

        /// <summary>
        /// The same copy as CopyTo with the arguments the other way round.
        /// </summary>
        public static void CopyFrom(this Transform _destination, Transform _source) => _source.CopyTo(_destination);

        /// <summary>_position and _rotation turned _angle degrees about _axis through _pivot, into _resultPosition and _resultRotation.</summary>
        public static void GetRotatedTransformation(Vector3 _position, Quaternion _rotation, Vector3 _pivot, Vector3 _axis, float _angle,
            ref Vector3 _resultPosition, ref Quaternion _resultRotation)
        {
            Quaternion turn = Quaternion.AngleAxis(_angle, _axis);
            // The position orbits the pivot. Position (1, 0, 0), pivot zero, axis up and 90° gives
            // (0, 0, -1).
            _resultPosition = _pivot + turn * (_position - _pivot);
            // Multiplying from the left turns the rotation about the world axis.
            _resultRotation = turn * _rotation;
        }

        /// <summary>The rotation _transform would have turned _angle degrees about its local _localAxis (it is not turned).</summary>
        public static Quaternion RotateAroundLocalAxis(this Transform _transform, Vector3 _localAxis, float _angle) =>
            _transform.rotation * Quaternion.AngleAxis(_angle, _localAxis);

        /// <summary>The rotation _transform would have turned _angle degrees about the world _axis (it is not turned).</summary>
        public static Quaternion RotateAroundGlobalAxis(this Transform _transform, Vector3 _axis, float _angle) =>
            Quaternion.AngleAxis(_angle, _axis) * _transform.rotation;

        /// <summary>The world rotation of _localEulerAngles given in _transform's space.</summary>
        public static Quaternion LocalizeEulerRotation(this Transform _transform, Vector3 _localEulerAngles) =>
            _transform.rotation * Quaternion.Euler(_localEulerAngles);

        public enum Axis { X, Y, Z }

        /// <summary>Sets one euler angle of _transform (Y unless told), keeping the other two.</summary>
        public static void SetRotation(this Transform _transform, float _angle, Axis _axis = Axis.Y)
        {
            // These angles are Unity's read-back of the rotation and can differ in form from the
            // ones once set. (180, 0, 180) reads back as (0, 180, 0), so the kept two angles may
            // change value even though the rotation is the same.
            Vector3 e = _transform.eulerAngles;
            _transform.eulerAngles = new Vector3(_axis == Axis.X ? _angle : e.x, _axis == Axis.Y ? _angle : e.y, _axis == Axis.Z ? _angle : e.z);
        }
    }
}
