/*
 * Builds and edits the Navigation of Unity UI selectables: NewNavigation makes explicit navigation
 * through NewModifiedNavigation, and SetNavigation switches a selectable to explicit mode, keeping
 * its four targets, before changing one of them.
 */
using System;
using UnityEngine.UI;

namespace XtraOps
{
    public static class UIOps
    {
        /// <summary>Explicit navigation to the four given selectables.</summary>
        public static Navigation NewNavigation(Selectable _up, Selectable _down, Selectable _left, Selectable _right) =>
            NewModifiedNavigation(new Navigation { mode = Navigation.Mode.Explicit }, _up, _down, _left, _right);

        /// <summary>_navigation (mode and the rest kept) with the four given selectables.</summary>
        public static Navigation NewModifiedNavigation(Navigation _navigation, Selectable selectOnUp, Selectable selectOnDown, Selectable selectOnLeft, Selectable selectOnRight)
        {
            // Navigation is a struct passed by value, so these writes change only the returned
            // copy.
            _navigation.selectOnUp = selectOnUp;
            _navigation.selectOnDown = selectOnDown;
            _navigation.selectOnLeft = selectOnLeft;
            _navigation.selectOnRight = selectOnRight;
            return _navigation;
        }

        /// <summary>Sets the neighbour _button goes to in _direction (up, down, left or right), making its navigation explicit.</summary>
        public static void SetNavigation(this Selectable _button, OpsVector2.Direction8 _direction, Selectable _target)
        {
            Navigation navigation = _button.navigation;
            // The rebuilt navigation keeps only the four targets; its other settings return to
            // their defaults.
            if (navigation.mode != Navigation.Mode.Explicit)
                navigation = NewNavigation(navigation.selectOnUp, navigation.selectOnDown, navigation.selectOnLeft, navigation.selectOnRight);
            switch (_direction)
            {
                case OpsVector2.Direction8.North: navigation.selectOnUp = _target; break;
                case OpsVector2.Direction8.South: navigation.selectOnDown = _target; break;
                case OpsVector2.Direction8.West: navigation.selectOnLeft = _target; break;
                case OpsVector2.Direction8.East: navigation.selectOnRight = _target; break;
                // Only the four cardinal directions map to a neighbour; any other Direction8 value
                // throws.
                default: throw new ArgumentException($"{_direction} is not a navigation direction!");
            }
            // The edited copy must be assigned back, or the selectable keeps its old navigation.
            _button.navigation = navigation;
        }
    }
}
