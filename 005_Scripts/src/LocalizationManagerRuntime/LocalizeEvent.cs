/*
 * Runs the UnityEvent configured for the currently selected locale when LocalizationEvent is
 * called. In Awake and OnValidate it checks that each configured code names an available locale,
 * and both checks are skipped when validateLocaleCodes is off. OnValidate also refreshes
 * availableLocales with every available locale's code.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Localization.Settings;

namespace LocalizationManagerRuntime
{
    [AddComponentMenu("Localization/Asset/Localize Event")]
    public class LocalizeEvent : MonoBehaviour
    {
        [SerializeField] private LocalizationUnityEvent[] localizationUnityEvents;
        [SerializeField] private bool validateLocaleCodes = true;
        [SerializeField] private string[] availableLocales;


        /// <summary>
        /// Compares codes by exact string equality and stops at the first match, so with two "fr"
        /// entries only the first runs; if no entry matches, nothing is invoked.
        /// </summary>
        public void LocalizationEvent()
        {
            var locale = LocalizationSettings.SelectedLocale.Identifier.Code;
            foreach (var localeEvent in localizationUnityEvents)
            {
                if (localeEvent.LocaleCode == locale)
                {
                    localeEvent.UnityEvent?.Invoke();
                    break;
                }
            }
        }


        private void OnValidate()
        {
            if (!validateLocaleCodes) { return; }
            ValidateLocalizationUnityEvents();

            availableLocales = LocalizationSettings.AvailableLocales.Locales.Select(x => x.Identifier.Code).ToArray();
        }

        private void ValidateLocalizationUnityEvents()
        {
            foreach (var localizationUnityEvent in localizationUnityEvents)
            {
                // Only logs, pointing at this GameObject; an invalid entry stays in the array and
                // never equals the selected locale's code.
                if (LocalizationSettings.AvailableLocales.GetLocale(new global::UnityEngine.Localization.LocaleIdentifier(localizationUnityEvent.LocaleCode)) == null)
                {
                    Debug.LogError($"ERROR: Invalid locale code: {localizationUnityEvent.LocaleCode}", gameObject);
                }
            }
        }


        private void Awake()
        {
            if (!validateLocaleCodes) { return; }
            ValidateLocalizationUnityEvents();
        }
    }
}
