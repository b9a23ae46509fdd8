#region

using System;

#endregion

namespace XtraOps
{
    /// <summary>
    /// Fail-safe. *If you know you always call it while Online, Never need it, you can comment out the call.*
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public class ServerOnlyAttribute : Attribute { }
    
    /// <summary>
    /// Accepts methods only, unlike ServerOnly, which also allows properties; the compiler rejects
    /// any other target.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ServerGuardedAttribute : Attribute { }
    
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class NetworkSafeAttribute : Attribute { }
    
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public class NetworkOnlyAttribute : Attribute { }
    
    [AttributeUsage(AttributeTargets.Method)]
    public class NetworkGuardedAttribute : Attribute { }

    /// <summary>
    /// Along with NetworkSafe and NetworkSynced, one of the markers that can be placed on a field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Method)]
    public class ExecAllClientsAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ReadyUpAttribute : Attribute { }
    
    [AttributeUsage(AttributeTargets.Method)]
    public class AwaitReadyUpAttribute : Attribute { }

    /// <summary>
    /// Carries no data; AllowMultiple keeps its default, so a member takes it at most once.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class NetworkSyncedAttribute : Attribute { }

    /// <summary>
    ///     Creates an override network method to call an Action (or Action&lt;T&gt;) optionally with a ClientId param if it's
    ///     any client.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ActionReqNTCRpcAttribute : Attribute { }
}
