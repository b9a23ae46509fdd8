using UnityEngine;

namespace XtraOps
{
    /// <summary>
    /// Scale(new Rect(10, 10, 20, 20), 2, new Vector2(10, 10)) keeps the position (10, 10) and
    /// gives a size of 40×40. About the origin, the position would become (20, 20).
    /// </summary>
    public static class RectOps
    {
        /// <summary>_rect scaled by _scale about _pivot (a point in the rect's space).</summary>
        public static Rect Scale(Rect _rect, float _scale, Vector2 _pivot) =>
            new Rect(_pivot + (_rect.position - _pivot) * _scale, _rect.size * _scale);

        /// <summary>_rect scaled by _scale about the origin (a screen rect at a canvas's scale factor).</summary>
        public static Rect Scale(this Rect _rect, float _scale) => Scale(_rect, _scale, Vector2.zero);
    }
}
