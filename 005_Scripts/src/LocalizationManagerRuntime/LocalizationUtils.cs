/*
 * Converts between the two ways of addressing a string-table entry, its text key name and its
 * numeric key id, and also builds LocalizedString references and fetches StringTable instances.
 * Lookups given a TableReference go through GetStringTableByTableRef, which reads the table for
 * the locale whose code is exactly "en". The string-name overloads go through
 * GetStringTableByName, which reads the project locale's table. Both then look keys up in the
 * table's SharedData. GetTableEntryRefKeyName and GetTableEntryRefKeyId call a key conversion only
 * when the reference holds the other form. No state is kept between calls; every result is read
 * from LocalizationSettings at call time.
 */
using System;
using MyBox;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Metadata;
using UnityEngine.Localization.PropertyVariants;
using UnityEngine.Localization.PropertyVariants.TrackedProperties;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using XtraOps;
using Debug = UnityEngine.Debug;

namespace LocalizationManagerRuntime
{
    using Locale = UnityEngine.Localization.Locale;
    public static class LocalizationUtils
    {
        /// <summary>
        /// Matches the code exactly, so a locale coded "en-GB" is not returned; List.Find yields
        /// null when no available locale has code "en".
        /// </summary>
        public static Locale GetEnglishLocale() { return LocalizationSettings.AvailableLocales.Locales.Find(locale => locale.Identifier.Code == "en"); }

        /// <summary>
        /// A Name reference already holds the key. An Id reference is resolved through
        /// GetKeyNameFromKeyId against the English table's SharedData. An Empty reference matches
        /// neither branch, so result stays null, a warning is logged and null is returned. An id
        /// that is not found, or an entry whose key is null, ends the same way.
        /// </summary>
        public static string GetTableEntryRefKeyName(TableReference tableRef, TableEntryReference tableEntryReference)
        {
            string result = null;

            if (tableEntryReference.ReferenceType == TableEntryReference.Type.Name)
            {
                result = tableEntryReference.Key;
            }

            if (tableEntryReference.ReferenceType == TableEntryReference.Type.Id) { result = GetKeyNameFromKeyId(tableRef, tableEntryReference.KeyId); }

            if (result == null)
            {
                DebugOps.Warning(typeof(LocalizationUtils), $"GetTableEntryRefKeyName({StrOps.Qt(tableRef.TableCollectionName).Clrd()}, {tableEntryReference}): result was null!");
            }

            return result;
        }

        /// <summary>
        /// An Id reference returns its KeyId directly, and a Name reference is converted through
        /// GetKeyIdFromKeyName, which throws if the table or the key is missing. Any other
        /// reference type, such as Empty, logs a warning and returns 0, so 0 doubles as the no-key
        /// result.
        /// </summary>
        public static long GetTableEntryRefKeyId(TableReference tableRef, TableEntryReference tableEntryReference)
        {
            if (tableEntryReference.ReferenceType == TableEntryReference.Type.Id) { return tableEntryReference.KeyId; }
            if (tableEntryReference.ReferenceType == TableEntryReference.Type.Name) { return GetKeyIdFromKeyName(tableRef, tableEntryReference.Key); }

            DebugOps.Warning(typeof(LocalizationUtils), $"GetTableEntryRefKeyId():  tableEntryReference.ReferenceType was neither ID or Name! Returning {StrOps.Colored(0)} instead.");
            return 0;
        }

        /// <summary>
        /// A null table or a null or empty name returns null. A name absent from SharedData throws
        /// NullReferenceException, unlike GetStringRefByKeyId, which returns null for a missing id.
        /// </summary>
        public static LocalizedString GetStringRefByKeyName(StringTable strTable, string _keyName)
        {
            if (strTable == null || string.IsNullOrEmpty(_keyName)) { return null; }

            var entry = strTable.SharedData.GetEntry(_keyName);
            if (entry == null)
            {
                throw new NullReferenceException("Failed to fetch TableEntry(Name:" + StrOps.Qt(_keyName).Clrd() + ") from StringTable: " + StrOps.Qt(strTable.TableCollectionName).Clrd());
            }

            // The reference is stored as collection name plus entry Id, not key name: looking up
            // the name "Title" whose entry has Id 42 yields a LocalizedString holding Id 42.
            var result = new LocalizedString();
            result.TableReference = strTable.TableCollectionName;
            result.TableEntryReference = entry.Id;
            return result;
        }

        /// <summary>
        /// Id 0 is treated as no key and yields null without any lookup; an id not found in
        /// SharedData also yields null rather than throwing.
        /// </summary>
        public static LocalizedString GetStringRefByKeyId(StringTable strTable, long _keyId)
        {
            if (strTable == null || _keyId == 0) { return null; }

            var entry = strTable.SharedData.GetEntry(_keyId);
            if (entry == null) { return null; }

            var result = new LocalizedString();
            result.TableReference = strTable.TableCollectionName;
            result.TableEntryReference = entry.Id;
            return result;
        }

        /// <summary>
        /// Resolves a key name to its id through the English table's SharedData. A missing table or
        /// a name absent from the table throws NullReferenceException. Past that point entry is
        /// non-null, so the checks that follow only log warnings (an Id of 0, a null or empty Key),
        /// and the entry's Id is returned whatever they find.
        /// </summary>
        public static long GetKeyIdFromKeyName(TableReference _tableRef, string _keyName)
        {
            // Passing true makes a missing table throw here, so choicesTable is never null on the
            // next line.
            var choicesTable = GetStringTableByTableRef(_tableRef, true);
            var entry = choicesTable.SharedData.GetEntry(_keyName);
            if (entry == null)
            {
                throw new NullReferenceException(
                    "Failed to fetch TableEntry from StringTable: " + choicesTable.TableCollectionName.Bold());
            }

            try
            {
                if (entry.Id == 0)
                {
                    DebugOps.Warning(typeof(LocalizationUtils), $"{_tableRef.TableCollectionName}.GetKeyIdFromKeyName({StrOps.Qt(_keyName).Clrd()}) returned {StrOps.Colored(0)}!");
                }
            }
            catch (NullReferenceException)
            {
                DebugOps.Warning(typeof(LocalizationUtils), $"{_tableRef.TableCollectionName}.GetKeyIdFromKeyName({StrOps.Qt(_keyName).Clrd()}) returned null! Returning {StrOps.Colored(0)} instead.");
                return 0;
            }

            try
            {
                if (entry == null)
                {
                    DebugOps.LogError(typeof(LocalizationUtils),
                        "GetKeyIdFromKeyName(" + StrOps.Qt(_tableRef.TableCollectionName).Clrd() + ", " + StrOps.Qt(_keyName).Clrd() + "):  " +
                        "SharedEntry was null!");
                    throw new NullReferenceException("GetKeyIdFromKeyName(): Failed to fetch TableEntry(Id:" +
                                                     StrOps.Qt(_keyName).Clrd() + ") from StringTable: " +
                                                     StrOps.Qt(_tableRef.TableCollectionName).Clrd() + "! (Returned null)");
                }


                // Warnings only: a null or empty Key does not change the Id that is returned.
                if (entry.Key == null)
                {
                    DebugOps.Warning(typeof(LocalizationUtils),
                        "GetKeyIdFromKeyName(" + StrOps.Qt(_tableRef.TableCollectionName).Clrd() + ", " + StrOps.Qt(_keyName).Clrd() + "):  " +
                        "SharedEntry.Key was null!");
                }
                else if (entry.Key.Length < 1)
                {
                    DebugOps.Warning(typeof(LocalizationUtils),
                        "GetKeyIdFromKeyName(" + StrOps.Qt(_tableRef.TableCollectionName).Clrd() + ", " + StrOps.Qt(_keyName).Clrd() + "):  " +
                        "sharedEntry.Key was empty string!");
                }
            }
            catch (NullReferenceException e)
            {
                DebugOps.Warning(typeof(LocalizationUtils),
                    $"GetKeyNameFromKeyId({StrOps.Qt(_tableRef.TableCollectionName).Clrd()}, { StrOps.Qt(_keyName).Clrd()}): Failed! Returning empty string.");
            }

            // Reached only with a non-null entry; an Id of 0 comes back as 0 after the warning
            // above.
            return entry.Id;
        }

        /// <summary>
        /// Does the same conversion as the TableReference overload, but the table comes from
        /// GetStringTableByName, which uses the project locale rather than the "en" locale. The
        /// key-to-id mapping in SharedData is shared by every locale of a collection, so both
        /// overloads resolve the same id for the same name.
        /// </summary>
        public static long GetKeyIdFromKeyName(string _tableName, string _keyName)
        {
            var tableInstance = GetStringTableByName(_tableName, true);
            var entry = tableInstance.SharedData.GetEntry(_keyName);
            if (entry == null)
            {
                throw new NullReferenceException(
                    "Failed to fetch TableEntry from StringTable: " + tableInstance.TableCollectionName.Bold());
            }

            try
            {
                if (entry.Id == 0)
                {
                    DebugOps.Warning(typeof(LocalizationUtils), $"{_tableName}.GetKeyIdFromKeyName({StrOps.Qt(_keyName).Clrd()}) returned {StrOps.Colored(0)}!");
                }
            }
            catch (NullReferenceException)
            {
                DebugOps.Warning(typeof(LocalizationUtils), $"{_tableName}.GetKeyIdFromKeyName({StrOps.Qt(_keyName).Clrd()}) returned null! Returning 0 instead.");
                return 0;
            }

            try
            {
                if (entry == null)
                {
                    DebugOps.LogError(typeof(LocalizationUtils),
                        "GetKeyIdFromKeyName(" + StrOps.Qt(_tableName).Clrd() + ", " + StrOps.Qt(_keyName).Clrd() + "):  " +
                        "SharedEntry was null!");
                    throw new NullReferenceException("GetKeyIdFromKeyName(): Failed to fetch TableEntry(Id:" +
                                                     StrOps.Qt(_keyName).Clrd() + ") from StringTable: " + StrOps.Qt(_tableName).Clrd() + "! (Returned null)");
                }


                if (entry.Key == null)
                {
                    DebugOps.Warning(typeof(LocalizationUtils),
                        "GetKeyIdFromKeyName(" + StrOps.Qt(_tableName).Clrd() + ", " + StrOps.Qt(_keyName).Clrd() + "):  " +
                        "SharedEntry.Key was null!");
                }
                else if (entry.Key.Length < 1)
                {
                    DebugOps.Warning(typeof(LocalizationUtils),
                        "GetKeyIdFromKeyName(" + StrOps.Qt(_tableName).Clrd() + ", " + StrOps.Qt(_keyName).Clrd() + "):  " +
                        "sharedEntry.Key was empty string!");
                }
            }
            catch (NullReferenceException e)
            {
                DebugOps.Warning(typeof(LocalizationUtils),
                    $"GetKeyNameFromKeyId({StrOps.Qt(_tableName).Clrd()}, { StrOps.Qt(_keyName).Clrd()}): Failed! Returning empty string.");
            }

            return entry.Id;
        }

        /// <summary>
        /// Resolves an id to its key name through the English table's SharedData, and only a
        /// missing table throws out of this method. When the id is absent, the
        /// NullReferenceException raised inside the try is caught just below. The call then logs an
        /// error and a warning and returns null through sharedEntry?.Key.
        /// </summary>
        public static string GetKeyNameFromKeyId(TableReference _tableRef, long _keyId)
        {
            var table = GetStringTableByTableRef(_tableRef, true);
            var sharedEntry = table.SharedData.GetEntry(_keyId);
            try
            {
                if (sharedEntry == null)
                {
                    DebugOps.LogError(typeof(LocalizationUtils),
                        "GetKeyNameFromKeyId(" + StrOps.Qt(_tableRef.TableCollectionName).Clrd() + ", " + _keyId.Colored() + "):  " +
                        "SharedEntry was null!");
                    throw new NullReferenceException("GetKeyNameFromKeyId(): Failed to fetch TableEntry(Id:" +
                                                     _keyId.Colored() + ") from StringTable: " +
                                                     StrOps.Qt(table.TableCollectionName).Clrd() + "! (Returned null)");
                }


                // A null or empty Key is only reported and then returned as it is, so an empty key
                // comes back as an empty string.
                if (sharedEntry.Key == null)
                {
                    DebugOps.Warning(typeof(LocalizationUtils),
                        "GetKeyNameFromKeyId(" + StrOps.Qt(_tableRef.TableCollectionName).Clrd() + ", " + _keyId.Colored() +
                        "):  SharedEntry.Key was null!");
                }
                else if (sharedEntry.Key.Length < 1)
                {
                    DebugOps.Warning(typeof(LocalizationUtils),
                        "GetKeyNameFromKeyId(" + StrOps.Qt(_tableRef.TableCollectionName).Clrd() + ", " + _keyId.Colored() +
                        "):  sharedEntry.Key was empty string!");
                }
            }
            catch (NullReferenceException e)
            {
                DebugOps.Warning(typeof(LocalizationUtils),
                    $"GetKeyNameFromKeyId({StrOps.Qt(_tableRef.TableCollectionName).Clrd()}, { _keyId.Colored()}): Failed! Returning empty string.");
            }

            return sharedEntry?.Key;
        }

        /// <summary>
        /// Reads the project locale's table, found by collection name. A missing id is handled as
        /// in the TableReference version: it is logged and null is returned.
        /// </summary>
        public static string GetKeyNameFromKeyId(string _tableName, long _keyId)
        {
            var tableInstance = GetStringTableByName(_tableName, true);
            var sharedEntry = tableInstance.SharedData.GetEntry(_keyId);
            try
            {
                if (sharedEntry == null)
                {
                    DebugOps.LogError(typeof(LocalizationUtils),
                        "GetKeyNameFromKeyId(" + StrOps.Qt(_tableName).Clrd() + ", " + _keyId.Colored() + "):  " +
                        "SharedEntry was null!");
                    throw new NullReferenceException("GetKeyNameFromKeyId(): Failed to fetch TableEntry(Id:" +
                                                     _keyId.Colored() + ") from StringTable: " +
                                                     StrOps.Qt(tableInstance.TableCollectionName).Clrd() + "! (Returned null)");
                }


                if (sharedEntry.Key == null)
                {
                    DebugOps.Warning(typeof(LocalizationUtils),
                        "GetKeyNameFromKeyId(" + StrOps.Qt(_tableName).Clrd() + ", " + _keyId.Colored() +
                        "):  SharedEntry.Key was null!");
                }
                else if (sharedEntry.Key.Length < 1)
                {
                    DebugOps.Warning(typeof(LocalizationUtils),
                        "GetKeyNameFromKeyId(" + StrOps.Qt(_tableName).Clrd() + ", " + _keyId.Colored() +
                        "):  sharedEntry.Key was empty string!");
                }
            }
            catch (NullReferenceException e)
            {
                DebugOps.Warning(typeof(LocalizationUtils),
                    $"GetKeyNameFromKeyId({StrOps.Qt(_tableName).Clrd()}, { _keyId.Colored()}): Failed! Returning empty string.");
            }

            return sharedEntry?.Key;
        }

        /// <summary>
        /// Looks the table up for the project locale. Any exception from GetTable is swallowed, so
        /// a failure shows only as a null table.
        /// </summary>
        public static StringTable GetStringTableByName(string _tableName, bool _throw)
        {
            StringTable table = null;
            try
            {
                table = LocalizationSettings.StringDatabase.GetTable(_tableName, LocalizationSettings.ProjectLocale);
            }
            catch
            {
                /* ignored */
            }

            // Checked after the catch, so a lookup that threw and a lookup that returned null take
            // the same path. With _throw true an error is logged and NullReferenceException is
            // thrown; with _throw false the caller receives null.
            if (table == null && _throw)
            {
                DebugOps.LogError(typeof(LocalizationUtils), $"GetStringTableByName():  Failed to fetch StringTable from Name: " + StrOps.Qt(_tableName).Clrd() + " (returned null!)");
                throw new NullReferenceException(DebugOps.FormattedError("ERROR", "GetStringTableByName(): Failed to fetch StringTable from Name: " + _tableName.Bold()));
            }

            return table;
        }

        /// <summary>
        /// Looks the table up for the available locale with code exactly "en", the same search as
        /// GetEnglishLocale. Any exception is swallowed, so a failure appears as null, and _throw
        /// then decides between logging and throwing NullReferenceException or returning null.
        /// </summary>
        public static StringTable GetStringTableByTableRef(TableReference _tableRef, bool _throw)
        {
            StringTable table = null;
            try
            {
                var enLocale = LocalizationSettings.AvailableLocales.Locales.Find(locale => locale.Identifier.Code == "en");
                table = LocalizationSettings.StringDatabase.GetTable(_tableRef, enLocale);
            }
            catch
            {
                /* ignored */
            }

            if (table == null && _throw)
            {
                DebugOps.LogError(typeof(LocalizationUtils), $"GetStringTableByName():  Failed to fetch StringTable from TableReference: " + StrOps.Qt(_tableRef.TableCollectionName).Clrd() + " (returned null!)");
                throw new NullReferenceException(DebugOps.FormattedError("ERROR", "GetStringTableByTableRef(): Failed to fetch StringTable from TableReference: " + _tableRef.TableCollectionName.Bold()));
            }

            return table;
        }
    }
}
