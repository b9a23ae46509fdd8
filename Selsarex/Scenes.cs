// The game's scenes, as the start builds them (no scene files): one builder per scene, in build order.
// A builder creates the GameObjects and components the scene would hold and wires their serialized
// fields; the project's own Awake/Start do the rest.
using LocalizationManagerRuntime;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Selsarex
{
    public static class Scenes
    {
        public static void Register()
        {
            SceneManager.RegisterScene("Boot", BuildBoot);
        }

        /// <summary>The first scene: the persistent objects of the game.</summary>
        static void BuildBoot()
        {
            var localization = new GameObject("LocalizationManager").AddComponent<LocalizationManager>();
            localization.Set("localeCodeIndexMap", new[] { "en", "ru" });
        }
    }
}
