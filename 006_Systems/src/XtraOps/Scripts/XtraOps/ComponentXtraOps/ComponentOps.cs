using UnityEngine;

namespace XtraOps
{
    public static class ComponentOps
    {
        /// <summary>The first T on _go or its children (inactive ones too); null when there is none.</summary>
        public static bool TryGetComponentInChildren<T>(this GameObject _go, out T _component)
        {
            _component = _go.GetComponentInChildren<T>(true);
            return _component != null && !(_component is Object unityObject && unityObject == null);
        }

        /// <summary>As above, but _component is left as it was when there is none (ref twin: one more optional parameter).</summary>
        public static bool TryGetComponentInChildren<T>(this GameObject _go, ref T _component, bool _includeInactive = true)
        {
            T found = _go.GetComponentInChildren<T>(_includeInactive);
            if (found == null || found is Object unityObject && unityObject == null) return false;
            _component = found;
            return true;
        }
    }
}
