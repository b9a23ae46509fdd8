// Stand-in for UnityEngine.TouchScreenKeyboard (Unity is not available here): this is a desktop player,
// which has no on-screen keyboard; Open returns a keyboard that is never visible.
namespace UnityEngine
{
    public class TouchScreenKeyboard
    {
        public static bool isSupported => false;

        public static TouchScreenKeyboard Open(string text) => new TouchScreenKeyboard();
    }
}
