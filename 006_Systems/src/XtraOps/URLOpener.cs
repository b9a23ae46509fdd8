/*
 * Forwards a URL string unchanged to Unity's Application.OpenURL through a static method.
 */
using UnityEngine;

namespace XtraOps
{
    public class URLOpener : MonoBehaviour
    {
        public static void OpenURL(string url)
        {
            Application.OpenURL(url);
        }
    }
}
