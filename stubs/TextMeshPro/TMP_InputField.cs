// Stand-in for TextMeshPro's TMP_InputField (the package is not available here): holds its text.
namespace TMPro
{
    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        public string text { get; set; } = "";
        public int characterLimit { get; set; }
    }
}
