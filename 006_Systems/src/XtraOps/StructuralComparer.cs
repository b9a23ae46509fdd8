using System.Collections;
using System.Collections.Generic;

namespace XtraOps
{
    /// <summary>Compares values (arrays, tuples) by their contents, e.g. an array key of a dictionary or cache.</summary>
    public class StructuralComparer<T> : IEqualityComparer<T>
    {
        /// <summary>
        /// Arrays and tuples compare element by element. Other types fall back to Equals, and two
        /// nulls are equal.
        /// </summary>
        public bool Equals(T _x, T _y) => StructuralComparisons.StructuralEqualityComparer.Equals(_x, _y);

        /// <summary>
        /// Null hashes to 0, consistent with nulls being equal.
        /// </summary>
        public int GetHashCode(T _value) => _value == null ? 0 : StructuralComparisons.StructuralEqualityComparer.GetHashCode(_value);
    }
}
