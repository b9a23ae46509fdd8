using System;

namespace XtraOps
{
    /// <summary>Marks a helper that is not defined by Unity or .NET under the same name (documentation only).</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class NonDefAttribute : Attribute { }
}
