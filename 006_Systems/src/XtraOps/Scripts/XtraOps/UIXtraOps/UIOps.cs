using UnityEngine.UI;

namespace XtraOps
{
    public static class UIOps
    {
        /// <summary>Explicit navigation to the four given selectables.</summary>
        public static Navigation NewNavigation(Selectable _up, Selectable _down, Selectable _left, Selectable _right) =>
            NewModifiedNavigation(new Navigation { mode = Navigation.Mode.Explicit }, _up, _down, _left, _right);

        /// <summary>_navigation (mode and the rest kept) with the four given selectables.</summary>
        public static Navigation NewModifiedNavigation(Navigation _navigation, Selectable _up, Selectable _down, Selectable _left, Selectable _right)
        {
            _navigation.selectOnUp = _up;
            _navigation.selectOnDown = _down;
            _navigation.selectOnLeft = _left;
            _navigation.selectOnRight = _right;
            return _navigation;
        }
    }
}
