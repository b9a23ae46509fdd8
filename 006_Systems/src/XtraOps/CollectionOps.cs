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

        /// <summary>
        /// -1 when absent; compares with the element type's default equality.
        /// </summary>
        public static int IndexOf<T>(this T[] _array, T _element) => Array.IndexOf(_array, _element);

        /// <summary>A new array: the elements of _array, then _element.</summary>
        public static T[] Appended<T>(this T[] _array, T _element)
        {
            // A null _array throws here; an empty one gives a one-element array.
            var result = new T[_array.Length + 1];
            _array.CopyTo(result, 0);
            result[_array.Length] = _element;
            return result;
        }

        #region 1D

        /// <summary>
        /// A null array counts as having no valid index.
        /// </summary>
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
            // Only the first equal element is found; later duplicates stay where they are.
            int from = Array.IndexOf(_array, _element);
            // An out-of-range _index leaves the array untouched rather than throwing.
            if (from < 0 || !_array.IsIndexValid(_index)) return;

            // Array.Copy shifts overlapping ranges correctly within one array. For example,
            // [a,b,c,d] with b moved to 3 becomes [a,c,d,b], and with d moved to 0 becomes
            // [d,a,b,c].
            if (from < _index) Array.Copy(_array, from + 1, _array, from, _index - from);
            else Array.Copy(_array, _index, _array, _index + 1, from - _index);
            // When from == _index both copies are empty and this just rewrites the same slot.
            _array[_index] = _element;
        }

        /// <summary>Removes the element at _index when there is one.</summary>
        public static void SafeRemoveAt<T>(this List<T> _list, int _index)
        {
            // An out-of-range index is ignored instead of throwing; a null list still throws.
            if (_index >= 0 && _index < _list.Count) _list.RemoveAt(_index);
        }

        /// <summary>A random element (UnityEngine.Random); default when empty.</summary>
        public static T X_GetRandom<T>(this T[] _array) => _array == null || _array.Length == 0 ? default : _array[UnityEngine.Random.Range(0, _array.Length)];
        /// <summary>
        /// The int overload of Random.Range excludes its maximum, so the index runs 0..Count-1.
        /// </summary>
        public static T X_GetRandom<T>(this List<T> _list) => _list == null || _list.Count == 0 ? default : _list[UnityEngine.Random.Range(0, _list.Count)];

        /// <summary>Shuffles the list in place (Fisher-Yates with UnityEngine.Random, so a seeded Random repeats it).</summary>
        public static void Randomize<T>(this List<T> _list)
        {
            // Stops at i == 1 because the last swap decides both remaining slots. Lists of 0 or 1
            // elements are untouched.
            for (int i = _list.Count - 1; i > 0; i--)
            {
                // i + 1 makes i itself reachable, so an element may stay put; without it the
                // shuffle would never leave an element in place and would not be uniform.
                int j = UnityEngine.Random.Range(0, i + 1);
                (_list[i], _list[j]) = (_list[j], _list[i]);
            }
        }

        /// <summary>A shuffled copy of the array.</summary>
        public static T[] Randomized<T>(this T[] _array)
        {
            // Shuffles a list copy, so the source array keeps its order.
            var list = _array.ToList();
            list.Randomize();
            return list.ToArray();
        }

        /// <summary>Moves _element (in place) to the end of the list; nothing when it is absent.</summary>
        public static void MoveElementToEnd<T>(this List<T> _list, T _element)
        {
            // Remove takes only the first occurrence, so with duplicates only that one moves to
            // the end.
            if (!_list.Remove(_element)) return;
            _list.Add(_element);
        }

        /// <summary>Moves _element (in place) to the front of the array, shifting the elements before it.</summary>
        public static void MoveElementToFront<T>(this T[] _array, T _element) => _array.MoveElementToIndex(_element, 0);

        /// <summary>
        /// Null stays null instead of throwing.
        /// </summary>
        public static T[] CreateCopy<T>(this T[] _array) => _array?.ToArray();

        /// <summary>A copy resized to _length (cut, or padded with default values).</summary>
        public static T[] CreateCopy<T>(this T[] _array, int _length)
        {
            // A negative _length throws. For example, [1,2,3] with length 5 gives [1,2,3,0,0], and
            // with length 2 gives [1,2]. A null source gives all defaults.
            var copy = new T[_length];
            if (_array != null) Array.Copy(_array, copy, Math.Min(_length, _array.Length));
            return copy;
        }

        /// <summary>
        /// The unchecked cast wraps above 32767; for example, a length of 40000 reads as -25536.
        /// </summary>
        public static short ShortLength<T>(this T[] _array) => (short)_array.Length;

        /// <summary>"[a, b, c]"</summary>
        public static string AsArrayString<T>(this IEnumerable<T> _elements) => $"[{string.Join(", ", _elements)}]";

        /// <summary>The element at _index, or default when _index is out of range.</summary>
        public static T ElementAt_Catch<T>(this List<T> _list, int _index) => _list != null && _index >= 0 && _index < _list.Count ? _list[_index] : default;

        #endregion

        #region 2D (row-major flat indices)

        /// <summary>
        /// Enumerating a T[,] visits row by row (last index fastest), so [[a,b],[c,d]] gives
        /// [a,b,c,d], matching the flat indices below.
        /// </summary>
        public static T[] FlattenArray<T>(this T[,] _matrix) => _matrix.Cast<T>().ToArray();

        public static T GetElementAtFlatIndex<T>(this T[,] _matrix, int _flatIndex)
        {
            // An out-of-range flat index throws on the element access, not earlier.
            _matrix.CoordsAtFlatIndex(_flatIndex, out int row, out int column);
            return _matrix[row, column];
        }

        public static void CoordsAtFlatIndex<T>(this T[,] _matrix, int _flatIndex, out int _row, out int _column)
        {
            // For example, with 3 columns, flat index 7 is row 2, column 1. A matrix with 0
            // columns throws DivideByZeroException, and a negative index gives negative
            // coordinates.
            int columns = _matrix.GetLength(1);
            _row = _flatIndex / columns;
            _column = _flatIndex % columns;
        }

        public static MatrixCoordinates CoordsAtFlatIndex<T>(this T[,] _matrix, int _flatIndex)
        {
            _matrix.CoordsAtFlatIndex(_flatIndex, out int row, out int column);
            return new MatrixCoordinates(row, column);
        }

        /// <summary>Row-major flat index of _element, or -1.</summary>
        public static int FlatIndexOf<T>(this T[,] _matrix, T _element)
        {
            // foreach walks the same row-major order that CoordsAtFlatIndex decodes; the first
            // match wins.
            int i = 0;
            foreach (T element in _matrix)
            {
                if (EqualityComparer<T>.Default.Equals(element, _element)) return i;
                i++;
            }
            return -1;
        }

        public static bool Contains<T>(this T[,] _matrix, T _element) => _matrix.FlatIndexOf(_element) > -1;

        /// <summary>
        /// Length is rows × columns, the count of all flat indices.
        /// </summary>
        public static bool IsFlatIndexValid<T>(this T[,] _matrix, int _flatIndex) => _matrix != null && _flatIndex >= 0 && _flatIndex < _matrix.Length;

        /// <summary>
        /// A null matrix has no valid coordinates.
        /// </summary>
        public static bool AreCoordinatesValid<T>(T[,] _matrix, int _row, int _column) =>
            _matrix != null && _row >= 0 && _row < _matrix.GetLength(0) && _column >= 0 && _column < _matrix.GetLength(1);

        /// <summary>
        /// No bounds check; invalid coordinates throw IndexOutOfRangeException.
        /// </summary>
        public static T GetElementAtCoords<T>(this T[,] _matrix, MatrixCoordinates _coords) => _matrix[_coords.Row, _coords.Column];

        /// <summary>Coordinates of _element, or (-1, -1).</summary>
        public static MatrixCoordinates MatrixCoordinatesOf<T>(this T[,] _matrix, T _element)
        {
            // (-1, -1) marks an absent element; check Row before using it as an index.
            int flatIndex = _matrix.FlatIndexOf(_element);
            return flatIndex < 0 ? new MatrixCoordinates(-1, -1) : _matrix.CoordsAtFlatIndex(flatIndex);
        }

        /// <summary>The elements of the box {first column, first row, last column, last row} (inclusive), row by row.</summary>
        public static T[] GetBoxSelection<T>(this T[,] _matrix, int[] _xyXY)
        {
            var result = new List<T>();
            // The bounds are clamped to the matrix, so corners outside it are cut rather than
            // thrown, and a box whose first exceeds its last yields nothing. _xyXY needs at least
            // 4 entries. For example, {1, 0, 5, 1} on a 3×3 matrix gives columns 1..2 of rows
            // 0..1, 4 elements.
            for (int row = Math.Max(0, _xyXY[1]); row <= Math.Min(_matrix.GetLength(0) - 1, _xyXY[3]); row++)
                for (int column = Math.Max(0, _xyXY[0]); column <= Math.Min(_matrix.GetLength(1) - 1, _xyXY[2]); column++)
                    result.Add(_matrix[row, column]);
            return result.ToArray();
        }

        /// <summary>Each 2D point as a Vector3, as Unity converts a Vector2: (x, y) becomes (x, y, 0); callers rotate the plane into place
        /// (GameLogic's field, the fires and the shelves each apply their own rotation).</summary>
        public static Vector3[,] Convert_2DVector2Array_To_2DVector3Array(this Vector2[,] _matrix)
        {
            var result = new Vector3[_matrix.GetLength(0), _matrix.GetLength(1)];
            for (int r = 0; r < result.GetLength(0); r++)
                for (int c = 0; c < result.GetLength(1); c++)
                    result[r, c] = _matrix[r, c];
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

        /// <summary>_matrix's rows, each as an array.</summary>
        public static T[][] GetRows<T>(this T[,] _matrix) =>
            Enumerable.Range(0, _matrix.GetLength(0)).Select(r => Enumerable.Range(0, _matrix.GetLength(1)).Select(c => _matrix[r, c]).ToArray()).ToArray();

        /// <summary>_matrix's columns, each as an array (top to bottom).</summary>
        public static T[][] GetColumns<T>(this T[,] _matrix) =>
            Enumerable.Range(0, _matrix.GetLength(1)).Select(c => Enumerable.Range(0, _matrix.GetLength(0)).Select(r => _matrix[r, c]).ToArray()).ToArray();

        #endregion

        #region COMPARING AND COUNTING

        /// <summary>How many elements equal _element.</summary>
        public static int CountOf<T>(this IEnumerable<T> _elements, T _element) => _elements.Count(x => EqualityComparer<T>.Default.Equals(x, _element));

        /// <summary>The same elements, each as many times, in any order.</summary>
        public static bool SimilarTo<T>(this T[] _array, T[] _other) =>
            _array.Length == _other.Length && _array.Distinct().All(x => _array.CountOf(x) == _other.CountOf(x));

        /// <summary>The same set of elements (repeats and order aside).</summary>
        public static bool ContainSameElements<T>(this T[] _array, T[] _other) => _array.ToHashSet().SetEquals(_other);

        /// <summary>The index of a random element equal to _element, or -1 when there is none.</summary>
        public static int RandomIndexOf<T>(this T[] _array, T _element)
        {
            int[] indices = Enumerable.Range(0, _array.Length).Where(i => EqualityComparer<T>.Default.Equals(_array[i], _element)).ToArray();
            // All matching indices are gathered first so that each match is equally likely.
            return indices.Length == 0 ? -1 : indices[UnityEngine.Random.Range(0, indices.Length)];
        }

        /// <summary>The elements above, below, left and right of [_row, _column] that lie inside the matrix.</summary>
        public static List<T> GetGridNeighbors<T>(this T[,] _matrix, int _row, int _column)
        {
            var neighbors = new List<T>();
            // Four-neighbourhood only, no diagonals. A corner cell yields 2 elements and an edge
            // cell 3.
            foreach (var (row, column) in new[] { (_row - 1, _column), (_row + 1, _column), (_row, _column - 1), (_row, _column + 1) })
                if (AreCoordinatesValid(_matrix, row, column)) neighbors.Add(_matrix[row, column]);
            return neighbors;
        }

        /// <summary>True when _element lies in the middle row (row count / 2), the row both halves of the field share.</summary>
        public static bool IsInMiddleRow<T>(this T[,] _matrix, T _element) => _matrix.MatrixCoordinatesOf(_element).Row == _matrix.GetLength(0) / 2;

        /// <summary>The coordinates of the middle cell (row count / 2, column count / 2).</summary>
        public static void GetGridCenterCoords<T>(T[,] _matrix, out int _row, out int _column)
        {
            // Integer division: 5 rows give 2, the true middle; 4 rows give 2, the later of the
            // two middle rows.
            _row = _matrix.GetLength(0) / 2;
            _column = _matrix.GetLength(1) / 2;
        }

        public enum ArrayDirection { Up, Down, Left, Right }

        /// <summary>The element next to [_row, _column] in _direction (Up/Down: the next/previous row, Left/Right: the previous/next column); false at the edge.</summary>
        public static bool TryGetArrayNeighbor<T>(this T[,] _matrix, int _row, int _column, ArrayDirection _direction, ref T _neighbor)
        {
            // Up means row + 1 here, the opposite of the "above" (row - 1) in GetGridNeighbors.
            switch (_direction)
            {
                case ArrayDirection.Up:    _row++;    break;
                case ArrayDirection.Down:  _row--;    break;
                case ArrayDirection.Left:  _column--; break;
                case ArrayDirection.Right: _column++; break;
            }
            // On false, _neighbor keeps the caller's value.
            if (!AreCoordinatesValid(_matrix, _row, _column)) return false;
            _neighbor = _matrix[_row, _column];
            return true;
        }

        #endregion

        #region MORE 1D

        /// <summary>Moves _element (in place) to _index of the list; nothing when it is absent or _index is out of range.</summary>
        public static void MoveElementToIndex<T>(this List<T> _list, T _element, int _index)
        {
            // _index is checked before Remove, so a bad index leaves the list untouched. It is
            // checked against the full Count, and Insert then lands in the shortened list. For
            // example, [a,b,c] with a moved to 2 becomes [b,c,a].
            if (_index < 0 || _index >= _list.Count || !_list.Remove(_element)) return;
            _list.Insert(_index, _element);
        }

        public static void MoveElementToFront<T>(this List<T> _list, T _element) => _list.MoveElementToIndex(_element, 0);

        /// <summary>True when both arrays hold equal elements in the same order.</summary>
        public static bool AreArraysEqual<T>(this T[] _array, T[] _other) => _array.SequenceEqual(_other);

        /// <summary>The point of _points nearest to _position (Vector3.zero when there is none).</summary>
        public static Vector3 ClosestPointTo(this Vector3[] _points, Vector3 _position) =>
            _points.Length == 0 ? Vector3.zero : _points.OrderBy(p => (p - _position).sqrMagnitude).First();

        #endregion

        #region SIMPLE-NAME FORMS
        // `using static XtraOps.CollectionOps` does not make extension methods callable by simple name;
        // this twin (one more optional parameter) serves ElementAt_Catch(array, i).

        public static T ElementAt_Catch<T>(T[] _array, int _index, bool _simpleName = true) => _array.ElementAt_Catch(_index);
        public static bool IsIndexValid<T>(T[] _array, int _index, bool _simpleName = true) => _array.IsIndexValid(_index);
        public static T[] FlattenArray<T>(T[,] _matrix, bool _simpleName = true) => _matrix.FlattenArray();
        public static T GetElementAtFlatIndex<T>(T[,] _matrix, int _flatIndex, bool _simpleName = true) => _matrix.GetElementAtFlatIndex(_flatIndex);
        public static void CoordsAtFlatIndex<T>(T[,] _matrix, int _flatIndex, out int _row, out int _column, bool _simpleName = true) => _matrix.CoordsAtFlatIndex(_flatIndex, out _row, out _column);
        public static int FlatIndexOf<T>(T[,] _matrix, T _element, bool _simpleName = true) => _matrix.FlatIndexOf(_element);
        public static T X_GetRandom<T>(T[] _array, bool _simpleName = true) => _array.X_GetRandom();

        #endregion
    }
}
