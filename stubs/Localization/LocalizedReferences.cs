// Stand-in for Unity Localization's localized references (the package is not available here):
// LocalizedString names a string table entry; LocalizedAsset<T> holds the asset for each locale code (the
// stand-in's asset table, filled by the scene builder through SetAsset) and raises AssetChanged with the
// selected locale's asset when a handler is added and whenever the selected locale changes.
using System;
using System.Collections.Generic;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization
{
    [Serializable]
    public abstract class LocalizedReference
    {
        public TableReference TableReference { get; set; }
        public TableEntryReference TableEntryReference { get; set; }
    }

    [Serializable]
    public class LocalizedString : LocalizedReference { }

    [Serializable]
    public class LocalizedAsset<TObject> : LocalizedReference where TObject : Object
    {
        public delegate void ChangeHandler(TObject value);

        [SerializeField] List<string> localeCodes = new List<string>();
        [SerializeField] List<TObject> assets = new List<TObject>();
        ChangeHandler changeHandler;

        /// <summary>Sets the asset this reference gives for the locale code (an entry of the asset table).</summary>
        public void SetAsset(string localeCode, TObject asset)
        {
            int i = localeCodes.IndexOf(localeCode);
            if (i < 0) { localeCodes.Add(localeCode); assets.Add(asset); }
            else assets[i] = asset;
        }

        /// <summary>The asset for the selected locale, or null.</summary>
        internal TObject LoadAsset()
        {
            int i = localeCodes.IndexOf(LocalizationSettings.SelectedLocale?.Identifier.Code);
            return i < 0 ? null : assets[i];
        }

        public event ChangeHandler AssetChanged
        {
            add
            {
                if (changeHandler == null) LocalizationSettings.SelectedLocaleChanged += OnSelectedLocaleChanged;
                changeHandler += value;
                value(LoadAsset());
            }
            remove
            {
                changeHandler -= value;
                if (changeHandler == null) LocalizationSettings.SelectedLocaleChanged -= OnSelectedLocaleChanged;
            }
        }

        void OnSelectedLocaleChanged(Locale locale) => changeHandler?.Invoke(LoadAsset());
    }

    [Serializable]
    public class LocalizedMaterial : LocalizedAsset<Material> { }
}
