// Stand-in for TextMeshPro's text components (the package is not available here): they hold their text
// and style; nothing is drawn. The parsed text drops rich-text tags, and the text bounds are measured
// from it (lines x font size; half an em a character), so layout code gets sizes that follow the text.
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        static readonly Regex richTextTag = new Regex(@"</?[A-Za-z#][^<>]*>");

        public virtual string text { get; set; } = "";
        public float fontSize { get; set; } = 36f;
        public float lineSpacing { get; set; }
        public bool enableWordWrapping { get; set; } = true;
        public bool enableAutoSizing { get; set; }
        public HorizontalAlignmentOptions horizontalAlignment { get; set; } = HorizontalAlignmentOptions.Left;

        public string GetParsedText() => richTextTag.Replace(text ?? "", "");
        public void ForceMeshUpdate() { }
        public Bounds textBounds
        {
            get
            {
                var parsed = GetParsedText();
                if (parsed.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
                var lines = parsed.Split('\n');
                float width = lines.Max(l => l.Length) * fontSize * 0.5f;
                float height = lines.Length * fontSize + (lines.Length - 1) * fontSize * lineSpacing / 100f;
                return new Bounds(new Vector3(width / 2f, -height / 2f, 0f), new Vector3(width, height, 0f));
            }
        }
    }

    public enum HorizontalAlignmentOptions { Left = 1, Center = 2, Right = 4, Justified = 8, Flush = 16, Geometry = 32 }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }
}
