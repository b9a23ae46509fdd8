using System;

namespace XtraOps
{
    public static class CollectionOps
    {
        /// <summary>The element at _index, or default when _index is out of range.</summary>
        public static T ElementAt_Catch<T>(this T[] _array, int _index) => _array != null && _index >= 0 && _index < _array.Length ? _array[_index] : default;

        public static int IndexOf<T>(this T[] _array, T _element) => Array.IndexOf(_array, _element);

        /// <summary>A new array: the elements of _array, then _element.</summary>
        public static T[] Appended<T>(this T[] _array, T _element)
        {
            var result = new T[_array.Length + 1];
            _array.CopyTo(result, 0);
            result[_array.Length] = _element;
            return result;
        }
    }
}
