using System.Collections;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Selsarex.Tests
{
    public class SmokeTests : EngineTest
    {
        class Probe : MonoBehaviour
        {
            public string log = "";
            void Awake() => log += "A";
            void OnEnable() => log += "E";
            void Start() { log += "S"; StartCoroutine(Co()); }
            IEnumerator Co() { yield return new WaitForSeconds(0.1f); log += "C"; }
            async void OnDisable() { log += "D"; await UniTask.Yield(); }
        }

        [Fact]
        public void Order()
        {
            var p = new GameObject("x").AddComponent<Probe>();
            Engine.Frames(10);
            var t = UniTask.Delay(100).ToAsyncLazy();
            Assert.Equal("AESC", p.log);
            bool done = false;
            UniTask.Create(async () => { await UniTask.Delay(100); done = true; }).Forget();
            Engine.Frames(4); Assert.False(done);
            Engine.Frames(2); Assert.True(done);
            p.gameObject.SetActive(false);
            Assert.Equal("AESCD", p.log);
        }
    }
}
