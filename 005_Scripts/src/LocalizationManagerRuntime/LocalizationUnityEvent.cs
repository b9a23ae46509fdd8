/*
 * Pairs a locale code with a UnityEvent to run for it.
 */
using System;
using UnityEngine.Events;

namespace LocalizationManagerRuntime
{
    [Serializable]
    public class LocalizationUnityEvent
    {
        public string LocaleCode;
        public UnityEvent UnityEvent;
    }
}
