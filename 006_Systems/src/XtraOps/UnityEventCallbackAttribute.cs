using System;

namespace XtraOps
{
    /// <summary>Marks a method or property that a UnityEvent calls (documentation only).</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class UnityEventCallbackAttribute : Attribute { }
}
