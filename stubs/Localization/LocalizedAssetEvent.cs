// Stand-in for Unity Localization's LocalizedAssetEvent component (the package is not available here):
// while enabled it invokes OnUpdateAsset with its AssetReference's asset for the selected locale, on
// enable and on every locale change.
using UnityEngine.Events;

namespace UnityEngine.Localization.Components
{
    public class LocalizedAssetEvent<TObject, TReference, TEvent> : MonoBehaviour
        where TObject : Object
        where TReference : LocalizedAsset<TObject>, new()
        where TEvent : UnityEvent<TObject>, new()
    {
        [SerializeField] TReference m_LocalizedAsset = new TReference();
        [SerializeField] TEvent m_UpdateAsset = new TEvent();
        bool registered;

        public TReference AssetReference => m_LocalizedAsset;
        public TEvent OnUpdateAsset => m_UpdateAsset;

        protected virtual void OnEnable() => RegisterChangeHandler();
        protected virtual void OnDisable() => ClearChangeHandler();

        protected virtual void UpdateAsset(TObject localizedAsset) => OnUpdateAsset.Invoke(localizedAsset);

        void RegisterChangeHandler()
        {
            if (registered || m_LocalizedAsset == null) return;
            registered = true;
            m_LocalizedAsset.AssetChanged += UpdateAsset;
        }
        void ClearChangeHandler()
        {
            if (!registered) return;
            registered = false;
            m_LocalizedAsset.AssetChanged -= UpdateAsset;
        }
    }
}
