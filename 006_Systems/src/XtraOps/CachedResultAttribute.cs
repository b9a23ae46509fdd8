using System;

namespace XtraOps
{
    /// <summary>Marks a field that caches a computed result (documentation only).</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class CachedResultAttribute : Attribute { }
}
