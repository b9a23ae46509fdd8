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
    }
}
