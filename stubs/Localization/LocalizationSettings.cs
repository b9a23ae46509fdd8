// Stand-in for Unity Localization's settings, locale selection and string database (the package is not
// available here). At start it reads the string tables shipped beside the game's assemblies:
// StringTables/<table collection name>.json, each {"key": {"<locale code>": "text", ...}, ...}. Key ids
// are the keys' 1-based order in their file. The available locales are the codes the tables hold, in order
// of first appearance; the first is the project locale. The startup locale is the system language's
// locale if available, else the project locale. Changing SelectedLocale raises SelectedLocaleChanged (for the localized assets).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization.Settings
{
    public static class LocalizationSettings
    {
        static readonly LocalesProvider availableLocales = new LocalesProvider();
        static readonly LocalizedStringDatabase stringDatabase = new LocalizedStringDatabase();
        static readonly List<IStartupLocaleSelector> startupLocaleSelectors = new List<IStartupLocaleSelector> { new SystemLocaleSelector() };
        static LocalizationInitializationOperation initialization;
        static Locale selectedLocale;

        internal static event Action<Locale> SelectedLocaleChanged;

        public static LocalizationInitializationOperation InitializationOperation { get { Initialize(); return initialization; } }
        public static ILocalesProvider AvailableLocales { get { Initialize(); return availableLocales; } }
        public static LocalizedStringDatabase StringDatabase { get { Initialize(); return stringDatabase; } }
        public static List<IStartupLocaleSelector> StartupLocaleSelectors => startupLocaleSelectors;
        public static Locale ProjectLocale { get { Initialize(); return availableLocales.Locales.FirstOrDefault(); } }
        public static Locale SelectedLocale
        {
            get { Initialize(); return selectedLocale; }
            set
            {
                Initialize();
                if (selectedLocale == value) return;
                selectedLocale = value;
                SelectedLocaleChanged?.Invoke(value);
            }
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void Initialize()
        {
            if (initialization != null) return;
            initialization = new LocalizationInitializationOperation();
            string folder = Path.Combine(AppContext.BaseDirectory, "StringTables");
            if (Directory.Exists(folder))
                foreach (var file in Directory.GetFiles(folder, "*.json").OrderBy(f => f, StringComparer.Ordinal))
                    LoadTable(Path.GetFileNameWithoutExtension(file), file);
            selectedLocale = startupLocaleSelectors.Select(s => s.GetStartupLocale(availableLocales)).FirstOrDefault(l => l != null)
                             ?? availableLocales.Locales.FirstOrDefault();
            initialization.Finish();
        }

        static void LoadTable(string name, string file)
        {
            var shared = new SharedTableData(name);
            using var json = JsonDocument.Parse(File.ReadAllText(file));
            foreach (var entry in json.RootElement.EnumerateObject())
            {
                var key = shared.AddKey(entry.Name);
                foreach (var text in entry.Value.EnumerateObject())
                {
                    var locale = availableLocales.GetLocale(new LocaleIdentifier(text.Name)) ?? availableLocales.Add(text.Name);
                    stringDatabase.GetOrAddTable(shared, locale).Add(key, text.Value.GetString());
                }
            }
        }
    }

    /// <summary>Completes once the string tables are read (at start).</summary>
    public sealed class LocalizationInitializationOperation : AsyncOperation
    {
        public bool IsDone => isDone;
        internal void Finish() => Complete();
    }

    public interface ILocalesProvider
    {
        List<Locale> Locales { get; }
        Locale GetLocale(LocaleIdentifier id);
    }

    class LocalesProvider : ILocalesProvider
    {
        public List<Locale> Locales { get; } = new List<Locale>();
        public Locale GetLocale(LocaleIdentifier id) => Locales.FirstOrDefault(l => l.Identifier.Code == id.Code);
        internal Locale Add(string code) { var locale = Locale.Create(code); Locales.Add(locale); return locale; }
    }

    public interface IStartupLocaleSelector
    {
        Locale GetStartupLocale(ILocalesProvider availableLocales);
    }

    /// <summary>Picks the locale of the system language (Application.systemLanguage), if it is available.</summary>
    public class SystemLocaleSelector : IStartupLocaleSelector
    {
        public Locale GetStartupLocale(ILocalesProvider availableLocales)
        {
            string code = Application.systemLanguage switch
            {
                SystemLanguage.English => "en", SystemLanguage.French => "fr", SystemLanguage.German => "de",
                SystemLanguage.Spanish => "es", SystemLanguage.Japanese => "ja", _ => null,
            };
            return code == null ? null : availableLocales.GetLocale(new LocaleIdentifier(code));
        }
    }

    public class LocalizedStringDatabase
    {
        readonly Dictionary<(string, Locale), StringTable> tables = new Dictionary<(string, Locale), StringTable>();

        /// <summary>The table of the collection for the locale (default: the selected locale); null if there is none.</summary>
        public StringTable GetTable(TableReference tableReference, Locale locale = null)
        {
            locale ??= LocalizationSettings.SelectedLocale;
            return tableReference.TableCollectionName != null && tables.TryGetValue((tableReference.TableCollectionName, locale), out var t) ? t : null;
        }

        internal StringTable GetOrAddTable(SharedTableData shared, Locale locale)
        {
            if (!tables.TryGetValue((shared.TableCollectionName, locale), out var table))
                tables[(shared.TableCollectionName, locale)] = table = new StringTable(shared);
            return table;
        }
    }
}
