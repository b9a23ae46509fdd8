using System;

namespace XtraOps
{
    /// <summary>Marks a member that nothing calls yet (documentation only).</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class UnusedAttribute : Attribute { }
}
