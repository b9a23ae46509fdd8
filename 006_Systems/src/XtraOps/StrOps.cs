using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace XtraOps
{
    public static class StrOps
    {
        #region RICH TEXT

        /// <summary>
        /// A null type is written "null" rather than throwing.
        /// </summary>
        public static string Colored(this Type _type) => $"<color=#4EC9B0>{(_type == null ? "null" : _type.Name)}</color>";
        public static string Colored(this int _number) => $"<color=#B5CEA8>{_number}</color>";
        public static string Colored(this long _number) => $"<color=#B5CEA8>{_number}</color>";

        /// <summary>
        /// _str is wrapped as it is, so any tags inside it stay active.
        /// </summary>
        public static string Clrd(this string _str, string _htmlColor = "#FFD966") => $"<color={_htmlColor}>{_str}</color>";
        /// <summary>
        /// A null string interpolates as empty and gives two quotes.
        /// </summary>
        public static string Qt(this string _str) => $"\"{_str}\"";

        public static string _Bold(string _str) => $"<b>{_str}</b>";

        public static string ColorizeLines(string _str, Color _color)
        {
            // ToHtmlStringRGB gives RRGGBB with no '#' and no alpha, so the '#' is added below.
            string hex = ColorUtility.ToHtmlStringRGB(_color);
            // Every line gets its own opening and closing tag, so splitting the result on '\n'
            // still leaves balanced tags. Null gives one empty coloured line.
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
            // Null, a non-positive length or a length covering the whole string returns _str
            // itself. ("abcdef", 2) gives "ef".
            if (_str == null || _length <= 0 || _length >= _str.Length) return _str;
            return _str.Substring(_str.Length - _length);
        }

        public static string GetSubstringFromEnd(this StringBuilder _sb, int _length) => _sb.ToString().GetSubstringFromEnd(_length);

        /// <summary>The substring from _startIndex (clamped to the string) to the end.</summary>
        public static string SafeSubstring(this string _str, int _startIndex) => _str.SafeSubstring(_startIndex, int.MaxValue);

        /// <summary>Up to _length characters from _startIndex, both clamped to the string.</summary>
        public static string SafeSubstring(this string _str, int _startIndex, int _length)
        {
            if (_str == null) return null;
            // The start is clamped first so the length clamp below never goes negative. In "abc",
            // (5, 2) gives "" and (1, 10) gives "bc". A negative length gives "".
            _startIndex = Math.Clamp(_startIndex, 0, _str.Length);
            return _str.Substring(_startIndex, Math.Clamp(_length, 0, _str.Length - _startIndex));
        }

        public static string SafeSubstring(this StringBuilder _sb, int _startIndex)
        {
            // A start past the end gives "".
            _startIndex = Math.Clamp(_startIndex, 0, _sb.Length);
            return _sb.ToString(_startIndex, _sb.Length - _startIndex);
        }

        /// <summary>Removes everything from _startIndex (clamped to the builder) to the end.</summary>
        public static void SafeRemove(this StringBuilder _sb, int _startIndex)
        {
            // A start past the end removes nothing.
            _startIndex = Math.Clamp(_startIndex, 0, _sb.Length);
            _sb.Remove(_startIndex, _sb.Length - _startIndex);
        }

        /// <summary>
        /// The index of the _instance-th _char met when reading |_length| characters from _startIndex,
        /// backwards when _length is negative; -1 when there are fewer.
        /// </summary>
        public static int IndexOfCharInstance(this StringBuilder _sb, char _char, int _instance, int _startIndex, int _length)
        {
            // In "a,b,c", (',', 2, 0, 5) gives 3. Reading backwards with (',', 2, 4, -5) gives 1.
            // The walk also stops at either end of the builder, so a start outside it returns -1.
            int step = _length < 0 ? -1 : 1;
            for (int i = _startIndex, n = 0; n < Math.Abs(_length) && i >= 0 && i < _sb.Length; i += step, n++)
            {
                // An _instance of 0 or less returns the first match.
                if (_sb[i] == _char && --_instance <= 0) return i;
            }
            return -1;
        }

        #endregion

        #region TEXT

        /// <summary>_str without _prefix at its start (unchanged when it does not start with it).</summary>
        public static string RemovedFromStart(this string _str, string _prefix) =>
            _str != null && _str.BeginsWith(_prefix) ? _str.Substring(_prefix.Length) : _str;

        /// <summary>
        /// Ordinal comparison, with no culture rules. A null on either side gives false, which
        /// RemovedFromStart relies on before it reads _prefix.Length.
        /// </summary>
        public static bool BeginsWith(this string _str, string _prefix) =>
            _str != null && _prefix != null && _str.StartsWith(_prefix, StringComparison.Ordinal);

        /// <summary>_str without any occurrence of _part.</summary>
        public static string Removed(this string _str, string _part) => string.IsNullOrEmpty(_part) ? _str : _str?.Replace(_part, "");

        /// <summary>The text from _startIndex up to the first _char after it (the _char included when _include).</summary>
        public static string SubstringToChar(string _str, int _startIndex, char _char, bool _include)
        {
            // A start outside the string throws, because IndexOf and Substring do not clamp.
            // ("key=value;rest", 4, ';', false) gives "value".
            int end = _str.IndexOf(_char, _startIndex);
            // Without the char, the rest of the string is returned.
            if (end < 0) return _str.Substring(_startIndex);
            return _str.Substring(_startIndex, end - _startIndex + (_include ? 1 : 0));
        }

        /// <summary>The text without its rich-text tags (<color=...>, </b> ...).</summary>
        public static string StripRichTextTags(this string _str) => _str == null ? null : Regex.Replace(_str, "<[^<>]*>", "");

        /// <summary>The strings padded with spaces to the length of the longest one.</summary>
        public static string[] AlignedLengths(this string[] _strs)
        {
            // The empty case is handled apart because Max throws on an empty sequence. Null
            // entries count as length 0 and come back as spaces. ["a", "abc"] gives ["a  ",
            // "abc"].
            int width = _strs.Length == 0 ? 0 : _strs.Max(s => s?.Length ?? 0);
            return _strs.Select(s => (s ?? "").PadRight(width)).ToArray();
        }

        #endregion

        #region PARSING

        /// <summary>Parses an integer (invariant culture); _result is left as it was when _str is not one.</summary>
        public static bool TryParseInt(this string _str, ref int _result)
        {
            // NumberStyles.Integer allows surrounding spaces and a leading sign, but no thousands
            // separators or decimals.
            if (!int.TryParse(_str, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value)) return false;
            _result = value;
            return true;
        }

        /// <summary>Parses a number ("1.5", "2", "1e3"; invariant culture); _result is left as it was when _str is not one.</summary>
        public static bool TryParseFloat(this string _str, ref float _result)
        {
            // NumberStyles.Float adds a decimal point and an exponent. Thousands separators are
            // still refused.
            if (!float.TryParse(_str, NumberStyles.Float, CultureInfo.InvariantCulture, out float value)) return false;
            _result = value;
            return true;
        }

        public static bool TryParseUlong(this string _str, ref ulong _result)
        {
            // Like the two above, _result changes only on success.
            if (!ulong.TryParse(_str, NumberStyles.Integer, CultureInfo.InvariantCulture, out ulong value)) return false;
            _result = value;
            return true;
        }

        /// <summary>Parses a number (invariant culture); _result is 0 when _str is not one.</summary>
        public static bool TryParseFloat(this string _str, out float _result, NumberStyles _styles = NumberStyles.Float) => float.TryParse(_str, _styles, CultureInfo.InvariantCulture, out _result);

        /// <summary>Parses an integer of the given styles (invariant culture); _result is 0 when _str is not one.</summary>
        public static bool TryParseInt(this string _str, out int _result, NumberStyles _styles = NumberStyles.Integer) => int.TryParse(_str, _styles, CultureInfo.InvariantCulture, out _result);

        /// <summary>
        /// A digit's value is its index, 33 characters in all. Reordering or changing them makes
        /// existing codes read as other numbers.
        /// </summary>
        const string Base33Digits = "0123456789ABCDEFGHJKLMNPQRSTUVWXY";

        /// <summary>The number in base 33 (digits and capitals without I, O and Z, which read like 1, 0 and 2): short room codes.</summary>
        public static string ToBase33(uint _value)
        {
            var sb = new StringBuilder();
            // The do-while writes "0" for 0. 100 gives "31" (3 × 33 + 1).
            do { sb.Insert(0, Base33Digits[(int)(_value % 33)]); _value /= 33; } while (_value > 0);
            return sb.ToString();
        }

        /// <summary>Reads a base-33 code (case-insensitive); false when it holds another character or is too large.</summary>
        public static bool TryParseBase33(string _code, out uint _value)
        {
            _value = 0;
            // Null or empty is not a code.
            if (string.IsNullOrEmpty(_code)) return false;
            ulong result = 0;
            // Upper-casing lets lowercase codes through.
            foreach (char c in _code.ToUpperInvariant())
            {
                int digit = Base33Digits.IndexOf(c);
                if (digit < 0) return false;
                // Accumulating in ulong lets the check below catch a value past uint.MaxValue
                // before it could wrap. Before this step the value is at most uint.MaxValue, so
                // ×33 + 32 fits.
                result = result * 33 + (ulong)digit;
                if (result > uint.MaxValue) return false;
            }
            _value = (uint)result;
            return true;
        }

        /// <summary>Reads a base-33 code into 64 bits; when it is not one and logSuffixes, logs which part of it is not.</summary>
        public static bool TryParseBase33(string _code, out ulong _value, bool logSuffixes = true)
        {
            _value = 0;
            string code = (_code ?? "").ToUpperInvariant();
            for (int i = 0; i < code.Length; i++)
            {
                int digit = Base33Digits.IndexOf(code[i]);
                // This tests before multiplying: _value × 33 + digit fits in 64 bits exactly when
                // _value ≤ (ulong.MaxValue − digit) / 33.
                if (digit < 0 || _value > (ulong.MaxValue - (ulong)digit) / 33)
                {
                    // The logged code is the upper-cased one.
                    if (logSuffixes) Debug.LogWarning($"TryParseBase33(): {code.Qt()} is not a base-33 code from {code.Substring(i).Qt()} on.");
                    // Reset so a partial value never comes out on failure.
                    _value = 0;
                    return false;
                }
                _value = _value * 33 + (ulong)digit;
            }
            // An empty or null code gives false with _value 0 and nothing logged.
            return code.Length > 0;
        }

        /// <summary>"LobbyVisibility" -> "Lobby Visibility".</summary>
        public static string SplitCamelCase(this string _str) => Regex.Replace(_str ?? "", "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");

        #endregion

        #region MORE RICH TEXT

        /// <summary>
        /// Invariant culture writes 1.5 as "1.5" whatever the system locale. _unit goes inside the
        /// colour.
        /// </summary>
        public static string Colored(this float _number, string _unit = "") =>
            $"<color={ColorOps.Numeric}>{_number.ToString(CultureInfo.InvariantCulture)}{_unit}</color>";
        /// <summary>
        /// Written "True" or "False", as bool.ToString gives them.
        /// </summary>
        public static string Colored(this bool _value) => $"<color={ColorOps.Keyword}>{_value}</color>";
        /// <summary>
        /// The small integer types widen to int so they share its form.
        /// </summary>
        public static string Colored(this byte _number) => ((int)_number).Colored();
        public static string Colored(this sbyte _number) => ((int)_number).Colored();
        public static string Colored(this short _number) => ((int)_number).Colored();
        public static string Colored(this ushort _number) => ((int)_number).Colored();
        /// <summary>
        /// uint widens to long because values above int.MaxValue do not fit in int.
        /// </summary>
        public static string Colored(this uint _number) => ((long)_number).Colored();
        /// <summary>
        /// ulong cannot widen to long without losing large values, so it has its own form.
        /// </summary>
        public static string Colored(this ulong _number) => $"<color={ColorOps.Numeric}>{_number}</color>";
        /// <summary>
        /// Enum.ToString gives the member name, or the number when no member matches.
        /// </summary>
        public static string Colored<T>(this T _enumValue) where T : struct, Enum => $"<color={ColorOps.EnumMember}>{_enumValue}</color>";

        /// <summary>
        /// RGB only, so the colour's alpha is dropped.
        /// </summary>
        public static string Clrd(this string _str, Color _color) => _str.Clrd($"#{ColorUtility.ToHtmlStringRGB(_color)}");
        /// <summary>
        /// The quotes are inside the colour tag.
        /// </summary>
        public static string QtClrd(this string _str, string _htmlColor = "#FFD966") => _str.Qt().Clrd(_htmlColor);

        /// <summary>A TextMeshPro sprite tag at _sizePercent % of the text size, inside a font tag when _font is given.</summary>
        public static string RttSprite(this string _spriteName, int _sizePercent = 100, string _font = null)
        {
            string tag = $"<size={_sizePercent}%><sprite name=\"{_spriteName}\"></size>";
            return string.IsNullOrEmpty(_font) ? tag : $"<font=\"{_font}\">{tag}</font>";
        }

        /// <summary>A TextMeshPro sprite tag in _font.</summary>
        public static string RttSprite(this string _spriteName, string _font) => _spriteName.RttSprite(100, _font);

        /// <summary>A tinted TextMeshPro sprite tag.</summary>
        public static string RttSprite(this string _spriteName, Color _color, int _sizePercent = 100, string _font = null)
        {
            // RGBA here, so the tint keeps its alpha, unlike Clrd(Color).
            string tag = $"<size={_sizePercent}%><sprite name=\"{_spriteName}\" color=#{ColorUtility.ToHtmlStringRGBA(_color)}></size>";
            return string.IsNullOrEmpty(_font) ? tag : $"<font=\"{_font}\">{tag}</font>";
        }

        /// <summary>A TextMeshPro sprite tag tinted with _htmlColor (#RRGGBB), at the text size.</summary>
        public static string RttSprite_(this string _spriteName, string _htmlColor) => $"<sprite name=\"{_spriteName}\" color={_htmlColor}>";
        /// <summary>
        /// RGBA as well.
        /// </summary>
        public static string RttSprite_(this string _spriteName, Color _color) => _spriteName.RttSprite_($"#{ColorUtility.ToHtmlStringRGBA(_color)}");

        /// <summary>The text in the given font (a TextMeshPro font tag).</summary>
        public static string RttFont(this string _str, string _font) => $"<font=\"{_font}\">{_str}</font>";

        public static string Colored(this Vector2 _vector) => $"<color={ColorOps.Numeric}>{_vector}</color>";

        /// <summary>
        /// The text without its colour tags, for typing it out character by character: _indexMap[i] is the index in
        /// _stringPool of the colour of character i (_defaultColorHtml outside any colour tag).
        /// </summary>
        public static string StringCharColors(this string _str, ref string[] _stringPool, ref int[] _indexMap, string _defaultColorHtml)
        {
            // Pool index 0 is always the default colour, so 0 in the map means outside any colour
            // tag. Each colour appears in the pool once.
            var pool = new System.Collections.Generic.List<string> { _defaultColorHtml };
            // A stack lets nested tags fall back to the outer colour on "</color>". A "</color>"
            // with no open tag is ignored.
            var colors = new System.Collections.Generic.Stack<int>();
            var map = new System.Collections.Generic.List<int>();
            var text = new StringBuilder();
            // The parts are a colour tag, a closing tag, a run without '<', or a lone '<'. Other
            // tags such as <b> come through as '<' plus text, so they stay in the text and the
            // map.
            foreach (Match part in Regex.Matches(_str ?? "", "<color=([^<>]*)>|</color>|[^<]+|<"))
            {
                if (part.Value == "</color>") { if (colors.Count > 0) colors.Pop(); continue; }
                if (part.Groups[1].Success)
                {
                    // Quotes are trimmed so <color="red"> and <color=red> share one pool entry.
                    string color = part.Groups[1].Value.Trim('"');
                    if (!pool.Contains(color)) pool.Add(color);
                    colors.Push(pool.IndexOf(color));
                    continue;
                }
                text.Append(part.Value);
                // One entry per character appended keeps the map exactly as long as the returned
                // text.
                for (int i = 0; i < part.Value.Length; i++) map.Add(colors.Count > 0 ? colors.Peek() : 0);
            }
            // Both refs get new arrays. Whatever they held before is replaced, not reused.
            _stringPool = pool.ToArray();
            _indexMap = map.ToArray();
            return text.ToString();
        }

        /// <summary>The value of the first &lt;_tag=value&gt; in the text, or "".</summary>
        public static string GetTextTagValue(this string _str, string _tag)
        {
            // The tag name is escaped, so regex characters in it match literally. "<size=12>hi"
            // with "size" gives "12".
            Match match = Regex.Match(_str ?? "", $"<{Regex.Escape(_tag)}=([^<>]*)>");
            return match.Success ? match.Groups[1].Value : "";
        }

        /// <summary>The text with the value of its first &lt;_tag=...&gt; set to _value (the tag is put in front when there is none).</summary>
        public static string SetTextTagValue(this string _str, string _tag, string _value)
        {
            var tag = new Regex($"<{Regex.Escape(_tag)}=[^<>]*>");
            // A count of 1 replaces only the first tag. With no tag the new one is put in front,
            // even of a null _str.
            return tag.IsMatch(_str ?? "") ? tag.Replace(_str, $"<{_tag}={_value}>", 1) : $"<{_tag}={_value}>{_str}";
        }

        /// <summary>The text with only the characters found in _allowed.</summary>
        public static string OnlyCharacters(this string _str, string _allowed) => new string((_str ?? "").Where(c => _allowed.IndexOf(c) >= 0).ToArray());

        #endregion

        #region SIMPLE-NAME FORMS
        // `using static XtraOps.StrOps` does not make extension methods callable by simple name (Clrd(Qt(x))).
        // These twins serve such calls; each has one more optional parameter than its extension (or none where
        // the extension has one), so StrOps.X(..) and x.X(..) still bind to the extension.

        public static string Colored(Type _type, bool _simpleName = true) => _type.Colored();
        /// <summary>
        /// Each body uses extension-call syntax, which looks only at extension methods, so none of
        /// these calls itself.
        /// </summary>
        public static string Colored(int _number, bool _simpleName = true) => _number.Colored();
        public static string Colored(bool _value, bool _simpleName = true) => _value.Colored();
        public static string Clrd(string _str, Color _color, bool _simpleName = true) => _str.Clrd(_color);
        public static string Clrd(string _str) => _str.Clrd();
        public static string Clrd(string _str, string _htmlColor, bool _simpleName = true) => _str.Clrd(_htmlColor);
        public static string Qt(string _str, bool _simpleName = true) => _str.Qt();
        public static string QtClrd(string _str, string _htmlColor, bool _simpleName = true) => _str.QtClrd(_htmlColor);
        public static string SafeSubstring(string _str, int _startIndex, int _length, bool _simpleName = true) => _str.SafeSubstring(_startIndex, _length);
        public static string RttFont(string _str, string _font, bool _simpleName = true) => _str.RttFont(_font);

        #endregion
    }
}
