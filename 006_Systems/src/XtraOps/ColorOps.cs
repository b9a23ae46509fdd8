using UnityEngine;

namespace XtraOps
{
    public static class ColorOps
    {
        #region RICH TEXT COLOURS (#RRGGBB, for StrOps.Clrd)

        /// <summary>
        /// Values for rich-text colour tags; each keeps "#" plus six hex digits.
        /// </summary>
        public const string Numeric    = "#B5CEA8";
        public const string Type       = "#4EC9B0";
        public const string Keyword    = "#569CD6";
        public const string EnumMember = "#B8D7A3";
        public const string SourceRed  = "#FF5A5A";

        #endregion

        /// <summary>
        /// Keeps r, g and b and replaces only alpha; _alpha is not clamped to 0..1.
        /// </summary>
        public static Color WithAlphaAs(this Color _color, float _alpha) => new Color(_color.r, _color.g, _color.b, _alpha);

        /// <summary>
        /// Channels run from 0 to 1, and alpha defaults to 1.
        /// </summary>
        public static readonly Color Orange = new Color(1f, 0.5f, 0f);
        public static readonly Color Ourple = new Color(0.5f, 0f, 1f);

        /// <summary>(x, y, z) as (r, g, b), opaque.</summary>
        public static Color ToColor(this Vector3 _rgb) => new Color(_rgb.x, _rgb.y, _rgb.z);
        /// <summary>Reads "#RRGGBB" or "#RRGGBBAA" (or a colour name); false when _hex is neither.</summary>
        public static bool TryParseColorFromHex(string _hex, out Color _color) => ColorUtility.TryParseHtmlString(_hex, out _color);
    }
}
