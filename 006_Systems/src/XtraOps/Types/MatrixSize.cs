using System;

namespace XtraOps.Types
{
    /// <summary>The size of a matrix: Rows × Columns. Written "XY" as "{Columns}x{Rows}" (a table's width by its depth).</summary>
    [Serializable]
    public struct MatrixSize : IEquatable<MatrixSize>, IFormattable
    {
        public int Rows;
        public int Columns;

        public MatrixSize(int _rows, int _columns)
        {
            Rows = _rows;
            Columns = _columns;
        }

        /// <summary>The number of cells.</summary>
        public int Length => Rows * Columns;

        /// <summary>
        /// Rows first, while "XY" and TryParse put columns first. Only ToString("XY") reads back
        /// through TryParse without swapping rows and columns.
        /// </summary>
        public override string ToString() => $"{Rows}x{Columns}";

        /// <summary>"XY": columns first ("7x5"); any other format: rows first.</summary>
        public string ToString(string _format) => _format == "XY" ? $"{Columns}x{Rows}" : ToString();
        /// <summary>
        /// _formatProvider is ignored.
        /// </summary>
        public string ToString(string _format, IFormatProvider _formatProvider) => ToString(_format);

        /// <summary>Reads the "XY" form ("7x5": 7 columns, 5 rows); _result is left as it was when _str is not one.</summary>
        public static bool TryParse(string _str, ref MatrixSize _result)
        {
            // Lower-casing lets "7X5" parse too.
            string[] parts = (_str ?? "").ToLowerInvariant().Split('x');
            if (parts.Length != 2 || !int.TryParse(parts[0].Trim(), out int columns) || !int.TryParse(parts[1].Trim(), out int rows)) return false;
            // Zero or negative counts are refused, so a parsed size has at least one cell.
            if (columns < 1 || rows < 1) return false;
            // The text is columns first, but the constructor takes rows first.
            _result = new MatrixSize(rows, columns);
            return true;
        }

        public bool Equals(MatrixSize _other) => Rows == _other.Rows && Columns == _other.Columns;
        public override bool Equals(object _obj) => _obj is MatrixSize other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(Rows, Columns);
        public static bool operator ==(MatrixSize _a, MatrixSize _b) => _a.Equals(_b);
        public static bool operator !=(MatrixSize _a, MatrixSize _b) => !_a.Equals(_b);
    }
}
