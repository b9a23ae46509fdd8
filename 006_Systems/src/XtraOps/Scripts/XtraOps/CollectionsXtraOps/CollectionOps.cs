using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XtraOps.Types;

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

        #region 1D

        public static bool IsIndexValid<T>(this T[] _array, int _index) => _array != null && _index >= 0 && _index < _array.Length;

        /// <summary>A new array without the element at _index (a copy of _array when _index is out of range).</summary>
        public static T[] RemoveElementAtIndex<T>(this T[] _array, int _index) =>
            _array.Where((_, i) => i != _index).ToArray();

        /// <summary>A new array without the elements equal to _element.</summary>
        public static T[] Removed<T>(this T[] _array, T _element) =>
            _array.Where(x => !EqualityComparer<T>.Default.Equals(x, _element)).ToArray();

        /// <summary>Moves _element (in place) to _index, shifting the elements between; nothing when it is absent.</summary>
        public static void MoveElementToIndex<T>(this T[] _array, T _element, int _index)
        {
            int from = Array.IndexOf(_array, _element);
            if (from < 0 || !_array.IsIndexValid(_index)) return;

            if (from < _index) Array.Copy(_array, from + 1, _array, from, _index - from);
            else Array.Copy(_array, _index, _array, _index + 1, from - _index);
            _array[_index] = _element;
        }

        /// <summary>Removes the element at _index when there is one.</summary>
        public static void SafeRemoveAt<T>(this List<T> _list, int _index)
        {
            if (_index >= 0 && _index < _list.Count) _list.RemoveAt(_index);
        }

        #endregion

        #region 2D (row-major flat indices)

        public static T[] FlattenArray<T>(this T[,] _matrix) => _matrix.Cast<T>().ToArray();

        public static T GetElementAtFlatIndex<T>(this T[,] _matrix, int _flatIndex)
        {
            _matrix.CoordsAtFlatIndex(_flatIndex, out int row, out int column);
            return _matrix[row, column];
        }

        public static void CoordsAtFlatIndex<T>(this T[,] _matrix, int _flatIndex, out int _row, out int _column)
        {
            int columns = _matrix.GetLength(1);
            _row = _flatIndex / columns;
            _column = _flatIndex % columns;
        }

        public static MatrixCoordinates CoordsAtFlatIndex<T>(this T[,] _matrix, int _flatIndex)
        {
            _matrix.CoordsAtFlatIndex(_flatIndex, out int row, out int column);
            return new MatrixCoordinates(row, column);
        }

        /// <summary>Lays the 2D points on the ground: (x, y) becomes (x, 0, y).</summary>
        public static Vector3[,] Convert_2DVector2Array_To_2DVector3Array(this Vector2[,] _matrix)
        {
            var result = new Vector3[_matrix.GetLength(0), _matrix.GetLength(1)];
            for (int r = 0; r < result.GetLength(0); r++)
                for (int c = 0; c < result.GetLength(1); c++)
                    result[r, c] = new Vector3(_matrix[r, c].x, 0f, _matrix[r, c].y);
            return result;
        }

        /// <summary>Rotates every point by _eulerAngles, then moves it by _position (in place).</summary>
        public static void Vec3Matrix_ApplyTransformation(this Vector3[,] _matrix, Vector3 _position, Vector3 _eulerAngles)
        {
            Quaternion rotation = Quaternion.Euler(_eulerAngles);
            for (int r = 0; r < _matrix.GetLength(0); r++)
                for (int c = 0; c < _matrix.GetLength(1); c++)
                    _matrix[r, c] = _position + rotation * _matrix[r, c];
        }

        #endregion

        #region SIMPLE-NAME FORMS
        // `using static XtraOps.CollectionOps` does not make extension methods callable by simple name;
        // this twin (one more optional parameter) serves ElementAt_Catch(array, i).

        public static T ElementAt_Catch<T>(T[] _array, int _index, bool _simpleName = true) => _array.ElementAt_Catch(_index);

        #endregion
    }
}
