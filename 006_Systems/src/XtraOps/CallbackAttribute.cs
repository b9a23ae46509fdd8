using System;

namespace XtraOps
{
    /// <summary>Marks a method that an event or input callback invokes (documentation only).</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class CallbackAttribute : Attribute { }
}
