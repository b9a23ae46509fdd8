using System;

namespace XtraOps
{
    /// <summary>Marks a class kept only for older content (documentation only).</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class OutdatedAttribute : Attribute
    {
        /// <summary>
        /// _reason is accepted but not stored, so it is readable only in source.
        /// </summary>
        public OutdatedAttribute(string _reason = "") { }
    }
}
