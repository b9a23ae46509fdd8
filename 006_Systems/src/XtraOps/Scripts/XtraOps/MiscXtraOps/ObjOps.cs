using UnityEngine;

namespace XtraOps
{
    public static class ObjOps
    {
        /// <summary>A copy of _original (Object.Instantiate).</summary>
        public static GameObject Instantiate(this GameObject _original) => Object.Instantiate(_original);
    }
}
