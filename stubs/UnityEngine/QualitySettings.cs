// Stand-in for UnityEngine.QualitySettings (Unity is not available here): the quality level code selects
// is kept, among Unity's default level names; nothing is rendered.
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static string[] names { get; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        static int level = names.Length - 1;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = Mathf.Clamp(index, 0, names.Length - 1);
    }
}
