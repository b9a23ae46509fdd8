// Stand-in for Unity Localization's Locale and LocaleIdentifier (the package is not available here): a
// locale is a named asset with a code; the available locales are the codes the string tables hold.
using System;
using System.Globalization;

namespace UnityEngine.Localization
{
    public struct LocaleIdentifier : IEquatable<LocaleIdentifier>
    {
        public LocaleIdentifier(string code) => Code = code;
        public string Code { get; }
        public bool Equals(LocaleIdentifier other) => Code == other.Code;
        public override bool Equals(object obj) => obj is LocaleIdentifier other && Equals(other);
        public override int GetHashCode() => Code?.GetHashCode() ?? 0;
        public override string ToString() => Code;
    }

    public class Locale : ScriptableObject
    {
        public LocaleIdentifier Identifier { get; private set; }
        public string LocaleName { get; private set; }

        internal static Locale Create(string code)
        {
            string language;
            try { language = new CultureInfo(code).EnglishName; }
            catch (CultureNotFoundException) { language = code; }
            var locale = CreateInstance<Locale>();
            locale.Identifier = new LocaleIdentifier(code);
            locale.name = locale.LocaleName = $"{language} ({code})";
            return locale;
        }

        public override string ToString() => LocaleName;
    }
}
