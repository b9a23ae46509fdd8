// Stand-in for UnityEngine.Resources (Unity is not available here): there are no asset files, so a sound
// loaded by path is a blank placeholder clip named after the path's last part (one second long).
namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) != typeof(AudioClip)) return null;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            return AudioClip.Create(name, 44100, 1, 44100, false) as T;
        }
    }
}
