// Stand-in for UnityEngine.MonoBehaviour and ScriptableObject (Unity is not available here): coroutines
// and Invoke; the engine loop (StandIn.Engine) sends the messages.
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal bool started;
        CancellationTokenSource destroyCts;

        public CancellationToken destroyCancellationToken => (destroyCts ??= new CancellationTokenSource()).Token;
        internal override void OnDestroyInternal()
        {
            base.OnDestroyInternal();
            destroyCts?.Cancel();
        }

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => routine?.Stop();
        public void StopAllCoroutines() { foreach (var c in coroutines.ToArray()) c.Stop(); }

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
        /// <summary>
        /// Unity throws when repeatRate is not above 0.00001; this stub passes any rate, zero or
        /// negative included, on to the engine unchecked.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(System.Type type)
        {
            var so = (ScriptableObject)System.Activator.CreateInstance(type, true);
            Engine.Message(so, "Awake", null);
            Engine.Message(so, "OnEnable", null);
            return so;
        }
    }
}
