/*
 * A serializable reference to one string table entry that stores both the key name and the numeric
 * key id. GetLocalizedString first tries the name through LocalizationManager's silent key lookup.
 * If that fails and KeyIdFallback is on, it retries by id, warning on success and logging an error
 * when both fail. The caller's fallback text comes back whenever nothing is found.
 */
using System;
using MyBox;
using UnityEngine;
using static XtraOps.StrOps;
using XtraOps;

namespace LocalizationManagerRuntime
{
    [Serializable]
    public class Lowk
    {
        public string TableName;
        public string EntryKeyName;
        [ReadOnly]
        public long EntryKeyId;
        public bool KeyIdFallback = true;
        public              string GetLocalizedString(string fallback = "", bool _unescape = true,
                                                      bool _reportMissingTranslation = true)
        {
            // Seeding with the fallback works because both lookups only write result when they
            // succeed.
            string result = fallback;
            if (LocalizationManager.TryGetLocalizedString(this.TableName, this.EntryKeyName, ref result, _unescape,
                                                        _reportMissingTranslation))
                return result;
            
            if (KeyIdFallback) TryEntryKeyIdFallback(ref result, _unescape, _reportMissingTranslation);
            
            return result;
        }

        /// <summary>
        /// replace_html_newline is forwarded as the _unescape flag of the first overload.
        /// </summary>
        public              string GetLocalizedString(string fallback, bool replace_html_newline, bool glyphs, bool _reportMissingTranslation = true)
            => GetLocalizedString(fallback, replace_html_newline, _reportMissingTranslation);

        /// <summary>
        /// If the id lookup succeeds, the warning shows the text it found so a renamed or broken
        /// key name can be spotted. If it fails, _result keeps the caller's fallback, and the id
        /// lookup may log its own error as well.
        /// </summary>
        bool TryEntryKeyIdFallback(ref string _result, bool _unescape, bool _reportMissingTranslation)
        {
            
            if (LocalizationManager.TryGetLocalizedString(this.TableName, this.EntryKeyId, ref _result, _unescape,
                                                          _reportMissingTranslation))
            {
                DebugOps.Warning<Lowk>($"Failed to find {nameof(EntryKeyName)}, " 
                                     + EntryKeyName.Qt().Clrd("#FF5A5A").Bold() 
                                     + $", in Table, " + TableName.Qt().Clrd("#FF5A5A").Bold()
                                     + $". Fell back on {nameof(EntryKeyId)}, " 
                                     + EntryKeyId.Colored()
                                     + $", which links to  " + _result.Qt().Clrd("#FF5A5A").Bold() + " instead.");
                return true;
            }
            else
            {
                DebugOps.LogError<Lowk>($"{nameof(TryEntryKeyIdFallback)}(): Neither {nameof(EntryKeyName)}, " +  EntryKeyName.Qt().Clrd("#FF5A5A").Bold() + $" nor {nameof(EntryKeyId)}, " + EntryKeyId.Colored() 
                                                    + $", returned a valid result from Table, " + TableName.Qt().Clrd("#FF5A5A").Bold() + "!");
                return false;
            }
        }

        /// <summary>
        /// This is a name-only lookup: there is no id fallback, and missing tables or entries are
        /// not logged.
        /// </summary>
        public bool TryGetLocalizedString(ref string _result, bool _unescape = true, bool _reportMissingTranslation = true)
        {
            return LocalizationManager.TryGetLocalizedString(this.TableName, this.EntryKeyName, ref _result, _unescape, _reportMissingTranslation);
        }
    }
}
