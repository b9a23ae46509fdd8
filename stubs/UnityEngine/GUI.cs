// Stand-in for Unity's immediate-mode GUI and GL (Unity is not available here): nothing is drawn. The
// clipboard (GUIUtility.systemCopyBuffer) is kept in the process.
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
    public class GUIContent { }
    public static class GUI { public static void Label(Rect position, string text, GUIStyle style) { } public static void Label(Rect position, string text) { } public static void Label(Rect position, GUIContent content) { } }
    public enum EventType { Repaint }
    public class Event { public static Event current { get; } = new Event(); public EventType type => EventType.Repaint; }   // the GUI pass here is one repaint a frame
    public static class GUILayout { public static void Label(string text) { } }
    public static class GUIUtility { public static string systemCopyBuffer { get; set; } = ""; }

    public static class GL
    {
        public const int LINES = 1;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadPixelMatrix() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex(Vector3 v) { }
    }
}
