using System;

namespace XtraOps
{
    /// <summary>Marks a member that is costly to run, not to be called every frame (documentation only).</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class ExpensiveAttribute : Attribute { }
}
