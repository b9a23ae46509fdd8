/*
 * Exercises LocalizationManager with two locales, en at index 0 and ru at index 1: each test
 * builds its own manager through NewManager and reads results through the static
 * LocalizationManager methods, while every log message is captured so errors can be asserted. The
 * constructor resets the saved locale code and the selected locale first, so one test's locale
 * choice does not carry into the next.
 */
using System.Collections.Generic;
using System.Reflection;
using LocalizationManagerRuntime;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.StandIn;
using Xunit;

namespace Selsarex.Tests
{
    using Locale = UnityEngine.Localization.Locale;

    /// <summary>005_Scripts: the LocalizationManager (as the boot scene holds it), key lookups, Lowk and the per-locale events.</summary>
    public class LocalizationTests : EngineTest
    {
        /// <summary>
        /// Holds messages as "Type: text" for this test instance only; the handler is removed in
        /// Dispose because logMessageReceived is static and would otherwise keep feeding a finished
        /// test's list.
        /// </summary>
        readonly List<string> logs = new List<string>();

        public LocalizationTests()
        {
            // "UNDEFINED" is the value ResetLocale saves, so each test starts as if no language
            // had been chosen, with English selected.
            PlayerPrefs.SetString("LocaleCode", "UNDEFINED");
            LocalizationSettings.SelectedLocale = LocaleOf("en");
            Application.logMessageReceived += OnLog;
        }
        public override void Dispose() { Application.logMessageReceived -= OnLog; base.Dispose(); }
        void OnLog(string text, string stack, LogType type) => logs.Add($"{type}: {text}");

        static Locale LocaleOf(string code) => LocalizationSettings.AvailableLocales.GetLocale(new LocaleIdentifier(code));
        /// <summary>
        /// DeferAwake holds Awake back until its scope ends, so the manager wakes with
        /// localeCodeIndexMap already set; the frame that follows runs its start, where a saved
        /// locale code is applied.
        /// </summary>
        static LocalizationManager NewManager()
        {
            LocalizationManager manager;
            using (Engine.DeferAwake())
                manager = new GameObject("LocalizationManager").AddComponent<LocalizationManager>().Set("localeCodeIndexMap", new[] { "en", "ru" });
            Engine.Frame();
            return manager;
        }

        [Fact]
        public void SavedLocaleAppliesAtStart()
        {
            PlayerPrefs.SetString("LocaleCode", "ru");
            NewManager();
            Assert.Equal("ru", LocalizationManager.GetCurrentLocaleCode());
        }

        [Fact]
        public void SwitchLanguage()
        {
            var manager = NewManager();
            LocalizationManager.SetLocale(1);
            Assert.Equal("ru", LocalizationManager.GetCurrentLocaleCode());
            Assert.Equal("ru", PlayerPrefs.GetString("LocaleCode"));

            // From ru, index 1 of 2, the next index would be 2, which wraps to 0, en.
            manager.IncrementLocale();                              // wraps past the last locale
            Assert.Equal("en", LocalizationManager.GetCurrentLocaleCode());
            manager.SetLocale("ru");
            Assert.Equal("ru", LocalizationManager.GetCurrentLocaleCode());
            manager.SetLocale("xx");                                // unknown: stays
            Assert.Equal("ru", LocalizationManager.GetCurrentLocaleCode());

            manager.ResetLocale();                                  // back to the system language
            Assert.Equal("en", LocalizationManager.GetCurrentLocaleCode());
            Assert.Equal("UNDEFINED", PlayerPrefs.GetString("LocaleCode"));
        }

        [Fact]
        public void LookUpKeys()
        {
            NewManager();
            Assert.Equal("EXIT", LocalizationManager.GetLocalizedString(LocalizationManager.UIText, "EXIT"));
            LocalizationManager.SetLocale(1);
            Assert.Equal("ВЫХОД", LocalizationManager.GetLocalizedString(LocalizationManager.UIText, "EXIT"));
            Assert.Equal("УДВОИТЬ!", LocalizationManager.GetLocalizedString("Help Text", "DOUBLE\nDOWN!"));

            // The key id is resolved once from the key name, then used both for the id lookup and
            // for the Lowk whose key name no longer exists.
            long id = LocalizationUtils.GetKeyIdFromKeyName(LocalizationManager.OnlineVsTable, "NameTag.GameSet");
            string text = "";
            Assert.True(LocalizationManager.TryGetLocalizedString(LocalizationManager.OnlineVsTable, id, ref text));
            Assert.Equal("ИГРА ОКОНЧЕНА", text);
            Assert.True(LocalizationManager.TryGetLocalizedString(LocalizationManager.InspectionText, "InspectText.Utility.SpyglassOnHost", out text));

            var renamed = new Lowk { TableName = LocalizationManager.OnlineVsTable, EntryKeyName = "NameTag.Old", EntryKeyId = id };
            Assert.Equal("ИГРА ОКОНЧЕНА", renamed.GetLocalizedString(fallback: "GAME SET"));   // falls back on the key id
            Assert.Contains(logs, l => l.Contains("Fell back on EntryKeyId"));
        }

        [Fact]
        public void MissingTableOrKeyGivesFallbackAndError()
        {
            NewManager();
            // Without a fallback both misses give the empty string, and each logs its own error,
            // checked below.
            Assert.Equal("", LocalizationManager.GetLocalizedString("No Table", "EXIT"));
            Assert.Equal("", LocalizationManager.GetLocalizedString(LocalizationManager.UIText, "No Key"));
            Assert.Contains(logs, l => l.Contains("String table") && l.Contains("not found"));
            Assert.Contains(logs, l => l.Contains("Entry") && l.Contains("not found"));

            // text is an out argument, so its earlier value cannot pass through: the "No Key" seen
            // after the false result was written by the method.
            string text = "No Key";
            Assert.False(LocalizationManager.TryGetLocalizedString(LocalizationManager.DialogueText, "No Key", out text));
            Assert.Equal("No Key", text);
            var missing = new Lowk { TableName = LocalizationManager.UIText, EntryKeyName = "No Key" };
            // A missing entry returns the given fallback, here with newline replacement and glyphs
            // turned on.
            Assert.Equal("CONTINUE", missing.GetLocalizedString("CONTINUE", replace_html_newline: true, glyphs: true));
        }

        [Fact]
        public void LocalizeEventFiresTheSelectedLocalesEvent()
        {
            var fired = new List<string>();
            // Builds one entry per locale code whose event records its code when invoked, so fired
            // shows which entries ran.
            LocalizationUnityEvent For(string code) { var e = new LocalizationUnityEvent { LocaleCode = code, UnityEvent = new UnityEvent() }; e.UnityEvent.AddListener(() => fired.Add(code)); return e; }
            LocalizeEvent localizeEvent;
            using (Engine.DeferAwake())
            {
                localizeEvent = new GameObject("Sign").AddComponent<LocalizeEvent>();
                localizeEvent.Set("localizationUnityEvents", new[] { For("en"), For("ru"), For("zz") });
            }
            // Single proves only "zz" is rejected: en and ru log nothing, and the "Error: " prefix
            // comes from OnLog's format for LogType.Error.
            Assert.Equal("Error: ERROR: Invalid locale code: zz", Assert.Single(logs));   // Awake checks the codes

            NewManager().SetLocale("ru");
            localizeEvent.LocalizationEvent();
            // Only the selected locale's event runs; the en entry stays silent.
            Assert.Equal(new[] { "ru" }, fired);
        }

        [Fact]
        public void FontEventFollowsTheLocale()
        {
            var fonts = new List<TMP_FontAsset>();
            TMP_FontAsset latin = ScriptableObject.CreateInstance<TMP_FontAsset>(), cyrillic = ScriptableObject.CreateInstance<TMP_FontAsset>();
            using (Engine.DeferAwake())
            {
                var fontEvent = new GameObject("Label").AddComponent<LocalizeTMPFontEvent>();
                fontEvent.AssetReference.SetAsset("en", latin);
                fontEvent.AssetReference.SetAsset("ru", cyrillic);
                fontEvent.OnUpdateAsset.AddListener(fonts.Add);
            }
            NewManager().SetLocale("ru");
            // Two updates, in order: the English font while en is selected, then the Cyrillic one
            // after the switch to ru.
            Assert.Equal(new[] { latin, cyrillic }, fonts);
        }
    }
}
