// Stand-in for the MyBox package's inspector attributes (the package is not available here): markers
// only, as they change nothing at run time. No Foldout here: the project's bare [Foldout] in files that
// import both MyBox and VInspector means VInspector's, and no file takes a Foldout from MyBox.
using System;
using UnityEngine;

namespace MyBox
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ReadOnlyAttribute : PropertyAttribute { public ReadOnlyAttribute(params object[] condition) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MustBeAssignedAttribute : PropertyAttribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class ConditionalFieldAttribute : PropertyAttribute
    {
        public ConditionalFieldAttribute(string fieldToCheck, bool inverse = false, params object[] compareValues) { }
        public ConditionalFieldAttribute(params string[] fieldToCheck) { }
        public ConditionalFieldAttribute(string[] fieldToCheck, bool[] inverse, params object[] compare) { }
        public ConditionalFieldAttribute(bool useMethod, string method, bool inverse = false) { }
    }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MinMaxRangeAttribute : PropertyAttribute { public MinMaxRangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class OverrideLabelAttribute : PropertyAttribute { public OverrideLabelAttribute(string label) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SeparatorAttribute : PropertyAttribute { public SeparatorAttribute() { } public SeparatorAttribute(string title, bool withOffset = false) { } }
}
