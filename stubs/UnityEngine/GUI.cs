// Stand-in for Unity's immediate-mode GUI (Unity is not available here): nothing is drawn.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState { public Color textColor { get; set; } }
    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public Vector2 contentOffset { get; set; }
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
    }
    public static class GUI { public static void Label(Rect position, string text, GUIStyle style) { } }
    public static class GUILayout { public static void Label(string text) { } }
}
