// Stand-in for Unity Localization's string tables (the package is not available here). A table collection
// (one data file, see LocalizationSettings) has shared data (key name <-> key id) and one StringTable per
// locale holding the translated text of each key.
using System.Collections.Generic;

namespace UnityEngine.Localization.Tables
{
    /// <summary>
    /// Stores key names, key ids and per-locale text for the stubbed settings. Entry references
    /// convert here only from key ids, where the package also converts key names.
    /// </summary>
    public struct TableReference
    {
        public string TableCollectionName { get; private set; }
        public static implicit operator TableReference(string tableCollectionName) => new TableReference { TableCollectionName = tableCollectionName };
        public override string ToString() => $"TableReference({TableCollectionName})";
    }

    public struct TableEntryReference
    {
        public enum Type { Empty, Name, Id }
        public Type ReferenceType { get; private set; }
        public string Key { get; private set; }
        public long KeyId { get; private set; }
        public static implicit operator TableEntryReference(long keyId) => new TableEntryReference { KeyId = keyId, ReferenceType = keyId == 0 ? Type.Empty : Type.Id };
        public override string ToString() => ReferenceType == Type.Id ? $"TableEntryReference({KeyId})" : $"TableEntryReference({Key})";
    }

    public class SharedTableData
    {
        public class SharedTableEntry
        {
            internal SharedTableEntry(long id, string key) { Id = id; Key = key; }
            public long Id { get; }
            public string Key { get; }
        }

        readonly Dictionary<string, SharedTableEntry> byKey = new Dictionary<string, SharedTableEntry>();
        readonly Dictionary<long, SharedTableEntry> byId = new Dictionary<long, SharedTableEntry>();

        internal SharedTableData(string tableCollectionName) => TableCollectionName = tableCollectionName;
        internal string TableCollectionName { get; }

        internal SharedTableEntry AddKey(string key)
        {
            // Ids run 1, 2, 3 in the order keys are added; the package takes them from its key
            // generator.
            var entry = new SharedTableEntry(byId.Count + 1, key);
            byKey[key] = byId[entry.Id] = entry;
            return entry;
        }
        public SharedTableEntry GetEntry(string key) => key != null && byKey.TryGetValue(key, out var e) ? e : null;
        public SharedTableEntry GetEntry(long id) => byId.TryGetValue(id, out var e) ? e : null;
    }

    public class StringTableEntry
    {
        internal StringTableEntry(string value) => Value = value;
        internal string Value { get; }
        public string GetLocalizedString() => Value;
    }

    public class StringTable
    {
        readonly Dictionary<long, StringTableEntry> entries = new Dictionary<long, StringTableEntry>();

        internal StringTable(SharedTableData sharedData) => SharedData = sharedData;
        public SharedTableData SharedData { get; }
        public string TableCollectionName => SharedData.TableCollectionName;

        internal void Add(SharedTableData.SharedTableEntry key, string value) => entries[key.Id] = new StringTableEntry(value);
        public StringTableEntry GetEntry(string key) { var shared = SharedData.GetEntry(key); return shared == null ? null : GetEntry(shared.Id); }
        public StringTableEntry GetEntry(long keyId) => entries.TryGetValue(keyId, out var e) ? e : null;
    }
}
