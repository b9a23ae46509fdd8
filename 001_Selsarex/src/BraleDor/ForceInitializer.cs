/*
 * Keeps one instance alive across scene loads and, on Start, force-initializes IForceInitialize
 * components in every loaded scene.
 */
using UnityEngine;
using XtraOps;

namespace BraleDor
{
    public class ForceInitializer : MonoBehaviour
    {
        public static ForceInitializer Instance;

        private void TrySetSingleton()
        {
        if (Instance == this) return;

        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // The survivor's Start rescans all loaded scenes, so a duplicate's arrival still
            // triggers a full pass before the duplicate is destroyed.
            Instance.Start();
            Destroy(gameObject);
        }
        }

        private void Awake()
        {
            TrySetSingleton();
        }

        private void Start()
        {
            FInitUtils.ForceInitialize(Ops.FindAllComponentsOfTypeInLoadedScenes<IForceInitialize>());
        }
    }
}
