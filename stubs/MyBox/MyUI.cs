// Stand-in for the MyBox package's UI helpers (the package is not available here).
using UnityEngine;

namespace MyBox
{
    public static class MyUI
    {
        /// <summary>Sets the x of the anchored position.</summary>
        public static void SetPositionX(this RectTransform transform, float x) =>
            transform.anchoredPosition = new Vector2(x, transform.anchoredPosition.y);
    }
}
