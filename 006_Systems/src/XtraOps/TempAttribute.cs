using System;

namespace XtraOps
{
    /// <summary>Marks a member as temporary (to be replaced or removed later); a marker only.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class TempAttribute : Attribute { }
}
