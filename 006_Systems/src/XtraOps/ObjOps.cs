using UnityEngine;

namespace XtraOps
{
    /// <summary>
    /// GameObject helpers.
    /// </summary>
    public static class ObjOps
    {
        /// <summary>A copy of _original (Object.Instantiate).</summary>
        public static GameObject Instantiate(this GameObject _original) => Object.Instantiate(_original);

        /// <summary>The object of _objects nearest to _point (null when there is none).</summary>
        public static GameObject GetClosestGameObjectFromPoint(this GameObject[] _objects, Vector3 _point)
        {
            GameObject closest = null;
            // Squared distance keeps the same order without a square root. The strict < keeps the
            // first of equal candidates. Null or destroyed entries are skipped, so an empty or
            // all-null array gives null.
            float closestSqrDistance = float.MaxValue;
            foreach (GameObject go in _objects)
            {
                if (go == null) continue;
                float sqrDistance = (go.transform.position - _point).sqrMagnitude;
                if (sqrDistance < closestSqrDistance) { closestSqrDistance = sqrDistance; closest = go; }
            }
            return closest;
        }
    }
}
