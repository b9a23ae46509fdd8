/*
 * Declares closed subclasses of the Localization package's generic asset and event types so that
 * TextMeshPro font assets and materials can be localized and handed to UnityEvents. It also
 * declares two MonoBehaviour components with no members.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using XtraOps;

public class LocaleEntryWatcher : MonoBehaviour
{
}

/// <summary>
/// These concrete, Serializable subclasses let the font event and the localized font reference show
/// up as serialized fields in the Inspector.
/// </summary>
[Serializable] public class UnityEventTMPFont : UnityEvent <TMP_FontAsset> {  }
[Serializable] public class LocalizedTMPFont : LocalizedAsset <TMP_FontAsset> {  }



[AddComponentMenu("Localization/Asset/Localize TMP Font Event")]
public class LocalizeTMPFontEvent : LocalizedAssetEvent <TMP_FontAsset,  LocalizedTMPFont, UnityEventTMPFont>
{
    [SerializeField] bool activateOnAwake = true;
    
    void Awake()
    {
    }
}



/// <summary>
/// Materials follow the same pattern as fonts, but this event component is not public and has no
/// Add Component menu entry.
/// </summary>
[Serializable] class UnityEventMaterial :   UnityEvent      <Material>{  }
               class LocalizeFontMaterialEvent : 
                   LocalizedAssetEvent<Material, LocalizedMaterial, UnityEventMaterial> {  }

public class LocaleUtils : MonoBehaviour
{
    
    
}
