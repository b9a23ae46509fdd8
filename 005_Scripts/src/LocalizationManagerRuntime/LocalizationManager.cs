/*
 * A persistent singleton around Unity Localization. On Awake, the first instance keeps itself
 * across scene loads, waits for localization to initialize, then applies a locale from the
 * "-locale" launch argument or from the code saved in PlayerPrefs. Every locale switch runs as a
 * coroutine that waits on the same initialization operation before it sets SelectedLocale.
 * SetLocale(int) maps a settings index to a code and saves it, and ResetLocale clears that saved
 * code and falls back to the system locale. The static lookups read string table entries by key
 * name or numeric id and can unescape them; they report failure with an empty string or false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MyBox;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using VInspector;
using XtraOps;
using static XtraOps.DebugOps;
using static XtraOps.Ops;
using static XtraOps.StrOps;
using Object = UnityEngine.Object;

namespace LocalizationManagerRuntime
{
    using Locale = UnityEngine.Localization.Locale;
    
    [Outdated("SYNCED!")]
    public class LocalizationManager : MonoBehaviour
    {
        /// <summary>
        /// TrySetSingleton sets this from the first instance to run Awake. SetLocale(int) and
        /// ResetLocale need it to start coroutines, so they fail before any instance has awoken.
        /// </summary>
        public static LocalizationManager Instance;
        
        /// <summary>
        /// The first instance claims the slot and survives scene loads. Any later instance destroys
        /// its whole GameObject, including other components on it. A repeat call on the kept
        /// instance returns at once.
        /// </summary>
        public void TrySetSingleton()
        {
            if (Instance == this) return;
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
                return;
            }
        }

        /// <summary>
        /// SetLocale(int) reads this as an index-to-code table, so the order of its entries must
        /// match the dropdown options.
        /// </summary>
        [SerializeField] [Tooltip("Used to set locale via index from the Dropdown in the Settings Menu.")]
        string[] localeCodeIndexMap = new string[]{};

        [Header("DEBUG OPTIONS:")]
        public bool debugLog        = true;
        public bool debugLogErrors  = true;
        public bool breakOnErrorLog = true;
        /// <summary>
        /// Because the field is static, every instance shares it; LogErrorOnMissingTranslation
        /// exposes it. When true, the id lookup and the by-locale lookup log missing tables and
        /// entries.
        /// </summary>
        [SerializeField][ShowInInspector]
        static bool logErrorOnMissingTranslation = true;

        void     Awake()
        {
            // Only the surviving instance restores the startup locale; Awake_Async ignores the 0
            // passed to it.
            TrySetSingleton();
            if (Instance == this) StartCoroutine(Awake_Async(0));
        }


        /// <summary>
        /// A launch argument takes precedence and ends the routine before PlayerPrefs are read, and
        /// that code is not saved. Otherwise a stored code is applied only if one exists
        /// ("UNDEFINED" means none, as ResetLocale writes) and it differs from the current locale.
        /// </summary>
        IEnumerator Awake_Async(int _localeIndex)
        {
            yield return LocalizationSettings.InitializationOperation;

            if (Ops.TryGetLaunchArg("-locale", out string localeCode_result))
            {
                SetLocale(localeCode_result);
                yield break;
            }
            
            string localeCode = PlayerPrefs.GetString("LocaleCode", "UNDEFINED");
            if (localeCode != "UNDEFINED" && 
                GetCurrentLocaleCode() != localeCode)
            {
                SetLocale(localeCode);
            }
        }
        
        
        
        /// <summary>
        /// These names are passed as _tableName to the string lookups below.
        /// </summary>
        public const string OnlineVsTable = "OnlineVs";
        
        public const string DialogueText = "Dialogue Text";
        public const string  InspectionText = "Inspection Text";
        public const string  UIText = "UI Text";

        public static readonly string nullTable = "NULL_TABLE";


        /// <summary>
        /// Callers can check readiness without yielding. Every lookup below logs and fails while
        /// this is false.
        /// </summary>
        public static bool IsInitializationOperationDone
        {
            get
            {
                return LocalizationSettings.InitializationOperation.IsDone;
            }
        }

        /// <summary>
        /// This is the settings dropdown callback, and it throws if no instance exists. The code is
        /// saved to PlayerPrefs straight away, before the coroutine applies it, so a code that is
        /// not available is still stored and retried by Awake_Async on the next launch.
        /// </summary>
        [UnityEventCallback]
        public static void SetLocale(int _localeIndex)
        {
            if (Instance == null)
                throw new NullReferenceException($"{nameof(LocalizationManager)}.Instance is null!");
            
            Debug.Log($"{nameof(SetLocale)}(): " +_localeIndex.Colored());
            var localeCode = Instance.localeCodeIndexMap.ElementAt_Catch(_localeIndex);
            Instance.SetLocale(localeCode);
            
            PlayerPrefs.SetString("LocaleCode", localeCode);
        }
        /// <summary>
        /// The switch happens inside the coroutine after initialization, not during this call, and
        /// nothing is saved to PlayerPrefs here.
        /// </summary>
        public        void SetLocale(string _localeCode)
        {
            StartCoroutine(SetLocale_RT(_localeCode));
        }
        
        IEnumerator SetLocale_RT(string _localeCode)
        {
            // Wait for the localization system to initialize
            yield return LocalizationSettings.InitializationOperation;

            // Select your target locale from available locales
            LocaleIdentifier localeIdentifier = new LocaleIdentifier(_localeCode);
            // GetLocale yields null for a code that no available locale has; the else branch then
            // only warns and keeps the current locale.
            Locale locale = LocalizationSettings.AvailableLocales.GetLocale(localeIdentifier);

            if (locale != null)
            {
                LocalizationSettings.SelectedLocale = locale;
                Debug.Log("Locale set to: " + _localeCode);
            }
            else
            {
                Debug.LogWarning("Locale '" + _localeCode + "' not found.");
            }
        }

        /// <summary>
        /// This cycles forward through the available locales without saving the choice. If
        /// SelectedLocale is not in the list, IndexOf gives -1, so the step lands on index 0. From
        /// the last index, count is passed through WrapIntValue_ with bounds 0 and count-1.
        /// </summary>
        public void IncrementLocale()
        {
            int localeCount = LocalizationSettings.AvailableLocales.Locales.Count;
            int currentLocaleIndex = LocalizationSettings.AvailableLocales.Locales.IndexOf(LocalizationSettings.SelectedLocale);

            currentLocaleIndex = (currentLocaleIndex + 1).WrapIntValue_(0, localeCount - 1);
        
            StartCoroutine(SetLocale_RT(currentLocaleIndex));
        }
        
        /// <summary>
        /// This indexes Locales directly, so the index must still be in range when the coroutine
        /// resumes.
        /// </summary>
        IEnumerator SetLocale_RT(int _localeIndex)
        {
            // Wait for the localization system to initialize
            yield return LocalizationSettings.InitializationOperation;

            // Set the locale
            LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[_localeIndex];
            Debug.Log($"Locale set to: {LocalizationSettings.SelectedLocale}");
        }
        
        /// <summary>
        /// The saved code is cleared first, so even if a later check fails and returns, the next
        /// launch restores no stored locale. Only the first SystemLocaleSelector among the startup
        /// selectors is used.
        /// </summary>
        [UnityEventCallback]
        public void         ResetLocale()
        {
            PlayerPrefs.SetString("LocaleCode", "UNDEFINED");

            SystemLocaleSelector systemLocaleSelector = null;
            
            foreach (var t in LocalizationSettings.StartupLocaleSelectors)
            {
                if (t is SystemLocaleSelector selector)
                {
                    systemLocaleSelector = selector;
                    break;
                }
            }

            if (systemLocaleSelector == null)
            {
                DebugOps.LogError($"[{GetType().Colored()}] {nameof(ResetLocale)}(): Failed to fetch {typeof(SystemLocaleSelector).Colored()}!");
                return;
            }
            
            // A null result means the system language matched none of the available locales.
            Locale systemLocale = systemLocaleSelector.GetStartupLocale(LocalizationSettings.AvailableLocales);

            if (systemLocale == null)
            {
                DebugOps.LogError($"[{GetType().Colored()}] {nameof(ResetLocale)}(): System locale is not among the available locales!");
                return;
            }

            if (Instance == null)
            {
                DebugOps.LogError($"[{GetType().Colored()}] {nameof(ResetLocale)}(): {nameof(LocalizationManager)}.Instance is null! (Needed to start Coroutine)");
                return;
            }
            // This passes the code, not the Locale, through the string overload, so the switch is
            // deferred like any other.
            Instance.SetLocale(systemLocale.Identifier.Code);
        }
        /// <summary>
        /// Startup selectors are tried in list order, skipping null entries, and the first non-null
        /// locale wins. The method returns false only when every selector gives null, and the error
        /// text it logs names ResetLocale.
        /// </summary>
        public      bool TryGetStartupLocale(out Locale _startupLocale)
        {
            _startupLocale = null;
            
            foreach (var t in LocalizationSettings.StartupLocaleSelectors)
            {
                if(t == null) continue;
                _startupLocale = t.GetStartupLocale(LocalizationSettings.AvailableLocales);
                if(_startupLocale != null) break;
            }
            
            if (_startupLocale == null)
            {
                DebugOps.LogError($"[{GetType().Colored()}] {nameof(ResetLocale)}(): Failed to fetch {typeof(SystemLocaleSelector).Colored()}!");
                return false;
            }

            return true;
        }
        
        
        /// <summary>
        /// SelectedLocale is dereferenced without a null check.
        /// </summary>
        public static string GetCurrentLocaleCode()
        {
            return LocalizationSettings.SelectedLocale.Identifier.Code;
        }
        
        /// <summary>
        /// Every failure returns "": not initialized, no table for the selected locale, or no
        /// entry. The missing-table error is logged only when an Instance exists. With _unescape, a
        /// table text containing a backslash followed by n comes back with a real newline, and an
        /// escape Regex.Unescape does not recognise makes it throw.
        /// </summary>
        public static string GetLocalizedString(string _tableName, string _entryKey, bool _unescape = true)
        {
            if (!IsInitializationOperationDone)
            {
                LogError<LocalizationManager>
                    ("LocalizationSettings not initialized yet!");
                return "";
            }

            StringTable table = LocalizationSettings.StringDatabase.GetTable(_tableName);
            if (table == null)
            {
                if(Instance) LogError<LocalizationManager>
                    ("String table " + _tableName.Qt().Clrd("#FF5A5A") + " not found.");
                return "";
            }
            
            StringTableEntry entry = table.GetEntry(_entryKey);
            if (entry == null)
            {
                LogError<LocalizationManager>
                    ("Entry " + _entryKey.Qt().Clrd("#FF5A5A") + " not found in table " + _tableName.Qt().Clrd("#FF5A5A") + ".");
                return "";
            }

            string result = entry.GetLocalizedString();
            
            if(_unescape) 
                result = Regex.Unescape(result);

            return result;
        }
        
        
        public static bool LogErrorOnMissingTranslation
        {
            get => logErrorOnMissingTranslation;
            set => logErrorOnMissingTranslation = value;
        }
        /// <summary>
        /// An empty key, a missing table or a missing entry returns false and leaves _result as the
        /// caller set it, so callers preload a fallback, as Lowk does.
        /// </summary>
        public static bool TryGetLocalizedString(string _tableName, string _entryKey, ref string _result, bool _unescape = true,
                                                 bool _reportMissingTranslation = true) //WONT LOG HERE!
        {
            if (_entryKey == "") return false;
            if (!IsInitializationOperationDone)
            {
                LogError<LocalizationManager>
                    ("TryGetLocalizedString(): LocalizationSettings not initialized yet!");
                return false;
            }

            StringTable table = LocalizationSettings.StringDatabase.GetTable(_tableName);
            if (table == null) return false;

            StringTableEntry entry = table.GetEntry(_entryKey);
            if (entry == null) return false;

            string result = entry.GetLocalizedString();

            if(_unescape) 
                result = Regex.Unescape(result);
            
            _result = result;
            return true;
        }
        /// <summary>
        /// The out value starts as the key itself, so a failed lookup hands back the untranslated
        /// key. This overload always unescapes.
        /// </summary>
        public static bool TryGetLocalizedString(string keyTable, string keyEntry, out string _translatedKeyEntry, bool _reportNotTranslatedKeyEntryError = true)
        {
            _translatedKeyEntry = keyEntry;
            return TryGetLocalizedString(keyTable, keyEntry, ref _translatedKeyEntry, true, _reportNotTranslatedKeyEntryError);
        }
        /// <summary>
        /// This looks the entry up by numeric key id. Missing tables and entries are logged when
        /// either the static flag or the per-call flag is true, so the static flag can force
        /// logging even if a caller passes false.
        /// </summary>
        public static bool TryGetLocalizedString(string _tableName, long _entryKeyId, ref string _result, bool _unescape = true,
                                                 bool _reportMissingTranslation = true)
        {
            if (!IsInitializationOperationDone)
            {
                LogError<LocalizationManager>
                    (nameof(TryGetLocalizedString) + "(): LocalizationSettings not initialized yet!");
                return false;
            }

            StringTable table = LocalizationSettings.StringDatabase.GetTable(_tableName);
            if (table == null)
            {
                if((logErrorOnMissingTranslation || _reportMissingTranslation))
                    LogError<LocalizationManager>
                        ("Locale Table not found: " + _tableName.Qt().Clrd("#FF5A5A"));
                return false;
            }

            StringTableEntry entry = table.GetEntry(_entryKeyId);
            if (entry == null)
            {
                if((logErrorOnMissingTranslation || _reportMissingTranslation))
                    LogError<LocalizationManager>
                        ("Locale Table Entry not found (or is empty): " + _entryKeyId.Colored());
                return false;
            }

            string result = entry.GetLocalizedString();
            
            if(_unescape) 
                result = Regex.Unescape(result);

            _result = result;
            return true;
        }
        /// <summary>
        /// The Try form always returns false and leaves _result alone; the Get form returns the key
        /// unchanged.
        /// </summary>
        public static bool TryGetLocalizedString_ph(string _tableName, string _entryKey, ref string _result, bool _unescape = true,
                                                    bool _reportMissingTranslation = true)
        {
            return false;
        }
        public static string GetLocalizedString_ph(string _tableName, string _entryKey, bool _unescape = true,
                                                   bool _reportMissingTranslation = true)
        {
            return _entryKey;
        }
        
        
        /// <summary>
        /// This reads the table of the given locale rather than the selected one, and logs misses
        /// only under the static flag.
        /// </summary>
        public static bool TryGetLocalizedStringByLocale(string _tableName, Locale _locale, string _entryKey, ref string _result,
                                                         bool _unescape = true)
        {
            if (_entryKey == "") return false;
            if (!IsInitializationOperationDone)
            {
                Debug.LogError("LocalizationSettings not initialized yet!");
                return false;
            }

            StringTable table = LocalizationSettings.StringDatabase.GetTable(_tableName, _locale);
            if (table == null)
            {
                if(logErrorOnMissingTranslation)
                    LogError<LocalizationManager>
                        ("Locale Table not found: \"" + _tableName + "\"");
                return false;
            }

            StringTableEntry entry = table.GetEntry(_entryKey);
            if (entry == null)
            {
                if(logErrorOnMissingTranslation)
                    LogError<LocalizationManager>
                        ("Locale Table Entry not found (or is empty): \"" + _entryKey + "\"");
                return false;
            }

            string result = entry.GetLocalizedString();
            
            if(_unescape) 
                result = Regex.Unescape(result);

            _result = result;
            return true;
        }




        /// <summary>
        /// ValidateEntries calls these instance helpers; they are separate from the generic
        /// LogError&lt;T&gt; imported from DebugOps.
        /// </summary>
        void Log(string _message, GameObject _context = null)
        {
        }
        void LogError(string _message, GameObject _context = null)
        {
        }

        /// <summary>
        /// Each key is checked against the locale whose code is "en". A lookup failure goes to
        /// LogError, and a success that yields "" goes to Log. A failed lookup leaves dummy
        /// unchanged, so the blank check only applies after a success.
        /// </summary>
        [UnusedAttribute]
        public void ValidateEntries(string _tableName, string[] _entries)
        {
            var defaultLocale = LocalizationSettings.AvailableLocales.Locales
                                                    .Find(locale => locale.Identifier.Code == "en");
            string dummy = "";
            foreach (var t in _entries)
            {
                if(!TryGetLocalizedStringByLocale(_tableName, defaultLocale, t, ref dummy))
                    LogError
                        ("ERROR: Locale table (" + _tableName + ") entry not found: \"" + t + "\"");
                else if (dummy == "")
                    Log
                        ("ERROR: Locale table (" + _tableName + ") entry returned blank translation!: \"" + t + "\"");
            }
        }
    }
}
