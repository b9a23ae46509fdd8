using UnityEngine;

namespace XtraOps
{
    public static class ComponentOps
    {
        /// <summary>The first T on _go or its children (inactive ones too); null when there is none.</summary>
        public static bool TryGetComponentInChildren<T>(this GameObject _go, out T _component)
        {
            _component = _go.GetComponentInChildren<T>(true);
            // A destroyed Unity object is equal to null only through UnityEngine.Object's ==. The
            // plain check on T misses it, so the cast test catches that case.
            return _component != null && !(_component is Object unityObject && unityObject == null);
        }

        /// <summary>As above, but _component is left as it was when there is none (ref twin: one more optional parameter).</summary>
        public static bool TryGetComponentInChildren<T>(this GameObject _go, ref T _component, bool _includeInactive = true)
        {
            // With the default _includeInactive = true, inactive children are searched, as in the
            // out overload.
            T found = _go.GetComponentInChildren<T>(_includeInactive);
            // _component is assigned only on success, so a caller's fallback value survives a
            // miss.
            if (found == null || found is Object unityObject && unityObject == null) return false;
            _component = found;
            return true;
        }

        /// <summary>The first T on the component's GameObject or its children (inactive ones too).</summary>
        public static bool TryGetComponentInChildren<T>(this Component _owner, out T _component) => _owner.gameObject.TryGetComponentInChildren(out _component);

        /// <summary>The first T on _go or its children, else on its parents; _component is left as it was when there is none.</summary>
        public static bool TryGetComponentInHierarchy<T>(this GameObject _go, ref T _component)
        {
            // The child search includes _go itself and inactive objects.
            T found = _go.GetComponentInChildren<T>(true);
            // Parents are tried only after the child search fails. GetComponentInParent without
            // arguments searches only active objects, so inactive parents are missed.
            if (found == null || found is Object unityObject && unityObject == null) found = _go.GetComponentInParent<T>();
            if (found == null || found is Object parentObject && parentObject == null) return false;
            _component = found;
            return true;
        }

        /// <summary>Simple-name form (`using static XtraOps.ComponentOps`); a params twin, so ComponentOps.X(..) keeps binding to the extension.</summary>
        public static bool TryGetComponentInChildren<T>(GameObject _go, out T _component, params bool[] _simpleName) => _go.TryGetComponentInChildren(out _component);
    }
}
