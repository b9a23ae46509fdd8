// Stand-in for UnityEngine.LowLevel.PlayerLoop and the UnityEngine.PlayerLoop phase types (Unity is not
// available here). The default loop holds the engine's own steps and the input update; UniTask inserts its
// runners into it, and StandIn.Engine.Frame walks it once a frame (the FixedUpdate phase once per fixed step).
using System;
using UnityEngine.StandIn;

namespace UnityEngine.PlayerLoop
{
    public struct TimeUpdate { public struct WaitForLastPresentationAndUpdateTime { } }
    public struct Initialization { }
    public struct EarlyUpdate { }
    public struct FixedUpdate { public struct ScriptRunBehaviourFixedUpdate { } }
    public struct PreUpdate { public struct NewInputUpdate { } }
    public struct Update { public struct ScriptRunBehaviourUpdate { } }
    public struct PreLateUpdate { public struct ScriptRunBehaviourLateUpdate { } }
    public struct PostLateUpdate { public struct PlayerSendFrameComplete { } }
}

namespace UnityEngine.LowLevel
{
    public struct PlayerLoopSystem
    {
        public delegate void UpdateFunction();
        public Type type;
        public PlayerLoopSystem[] subSystemList;
        public UpdateFunction updateDelegate;
        public override string ToString() => type?.Name ?? "";
    }

    public static class PlayerLoop
    {
        static PlayerLoopSystem current = GetDefaultPlayerLoop();

        /// <summary>
        /// Unity's default loop has many built-in steps in each phase. Here each phase holds at
        /// most one step, and the Initialization and EarlyUpdate phases are empty. Each step is a
        /// managed updateDelegate, while Unity's own steps run native code.
        /// </summary>
        public static PlayerLoopSystem GetDefaultPlayerLoop() => new PlayerLoopSystem
        {
            subSystemList = new[]
            {
                Phase(typeof(UnityEngine.PlayerLoop.TimeUpdate), Step(typeof(UnityEngine.PlayerLoop.TimeUpdate.WaitForLastPresentationAndUpdateTime), Engine.TimeStep)),
                Phase(typeof(UnityEngine.PlayerLoop.Initialization)),
                Phase(typeof(UnityEngine.PlayerLoop.EarlyUpdate)),
                Phase(typeof(UnityEngine.PlayerLoop.FixedUpdate), Step(typeof(UnityEngine.PlayerLoop.FixedUpdate.ScriptRunBehaviourFixedUpdate), Engine.FixedUpdateStep)),
                Phase(typeof(UnityEngine.PlayerLoop.PreUpdate), Step(typeof(UnityEngine.PlayerLoop.PreUpdate.NewInputUpdate), InputSystem.InputSystem.Update)),
                Phase(typeof(UnityEngine.PlayerLoop.Update), Step(typeof(UnityEngine.PlayerLoop.Update.ScriptRunBehaviourUpdate), Engine.UpdateStep)),
                Phase(typeof(UnityEngine.PlayerLoop.PreLateUpdate), Step(typeof(UnityEngine.PlayerLoop.PreLateUpdate.ScriptRunBehaviourLateUpdate), Engine.LateUpdateStep)),
                Phase(typeof(UnityEngine.PlayerLoop.PostLateUpdate), Step(typeof(UnityEngine.PlayerLoop.PostLateUpdate.PlayerSendFrameComplete), Engine.EndOfFrameStep)),
            }
        };
        static PlayerLoopSystem Phase(Type type, params PlayerLoopSystem[] steps) => new PlayerLoopSystem { type = type, subSystemList = steps };
        static PlayerLoopSystem Step(Type type, PlayerLoopSystem.UpdateFunction f) => new PlayerLoopSystem { type = type, updateDelegate = f };

        public static PlayerLoopSystem GetCurrentPlayerLoop() => current;
        public static void SetPlayerLoop(PlayerLoopSystem loop) => current = loop;
    }
}
