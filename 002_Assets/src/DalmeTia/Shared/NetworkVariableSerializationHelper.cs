using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace __GEN
{
    internal class NetworkVariableSerializationHelper
    {
        [RuntimeInitializeOnLoadMethod]
        internal static void InitializeSerialization()
        {
        }
    }
}
