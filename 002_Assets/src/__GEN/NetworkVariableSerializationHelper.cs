#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using Unity.Collections;
#endif
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
#if UNRESOLVED_USINGS
using static XtraOps.ReflectionOps;
#endif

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
