using System;
using System.Text;
using UnityEngine;

namespace XtraOps
{
    public static class StrOps
    {
        #region RICH TEXT

        public static string Colored(this Type _type) => $"<color=#4EC9B0>{(_type == null ? "null" : _type.Name)}</color>";
        public static string Colored(this int _number) => $"<color=#B5CEA8>{_number}</color>";
        public static string Colored(this long _number) => $"<color=#B5CEA8>{_number}</color>";

        public static string Clrd(this string _str, string _htmlColor = "#FFD966") => $"<color={_htmlColor}>{_str}</color>";
        public static string Qt(this string _str) => $"\"{_str}\"";

        public static string _Bold(string _str) => $"<b>{_str}</b>";

        public static string ColorizeLines(string _str, Color _color)
        {
            string hex = ColorUtility.ToHtmlStringRGB(_color);
            string[] lines = (_str ?? "").Split('\n');
            for (int i = 0; i < lines.Length; i++)
                lines[i] = $"<color=#{hex}>{lines[i]}</color>";
            return string.Join("\n", lines);
        }

        #endregion

        #region SUBSTRINGS

        /// <summary>The last _length characters (all of them when _length is 0 or more than the length).</summary>
        public static string GetSubstringFromEnd(this string _str, int _length)
        {
            if (_str == null || _length <= 0 || _length >= _str.Length) return _str;
            return _str.Substring(_str.Length - _length);
        }

        public static string GetSubstringFromEnd(this StringBuilder _sb, int _length) => _sb.ToString().GetSubstringFromEnd(_length);

        #endregion
    }
}
