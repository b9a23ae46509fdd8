/*
 * Runs Init once on opted-in IForceInitialize scripts, either for a given array or for every one
 * under a freshly cloned GameObject.
 */
using UnityEngine;
using XtraOps;

namespace BraleDor
{
    public static class FInitUtils
    {
        public static void ForceInitialize(IForceInitialize[] _scripts)
        {
            foreach(IForceInitialize script in _scripts)
            {
                if(!script.Initialized && script.ForceInitialize)
                {
                    script.Init();
                    // Set only after Init returns, so an Init that throws leaves the script
                    // eligible on the next pass.
                    script.Initialized = true;
                }
            }
        }

        public static GameObject Instantiate(GameObject original)
        {
            GameObject go = Object.Instantiate(original);
            ForceInitialize(go.GetComponentsInChildren<IForceInitialize>());
            return go;
        }
    }
}
