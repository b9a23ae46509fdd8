using System;

namespace XtraOps.Types
{
    /// <summary>A cell of a matrix (T[row, column]).</summary>
    [Serializable]
    public struct MatrixCoordinates : IEquatable<MatrixCoordinates>, IFormattable
    {
        public int Row;
        public int Column;

        public MatrixCoordinates(int _row, int _column)
        {
            Row = _row;
            Column = _column;
        }

        public bool Equals(MatrixCoordinates _other) => Row == _other.Row && Column == _other.Column;
        public override bool Equals(object _obj) => _obj is MatrixCoordinates other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(Row, Column);
        public static bool operator ==(MatrixCoordinates _a, MatrixCoordinates _b) => _a.Equals(_b);
        public static bool operator !=(MatrixCoordinates _a, MatrixCoordinates _b) => !_a.Equals(_b);
        /// <summary>
        /// Row first: "(3, 5)" is row 3, column 5. The IFormattable form below ignores _provider
        /// and gives this form for a null or empty format.
        /// </summary>
        public override string ToString() => $"({Row}, {Column})";

        /// <summary>The coordinates in _format, where r and c stand for the row and the column ("rRcC" gives "r3c5"; other letters stay).</summary>
        public string ToString(string _format, IFormatProvider _provider) =>
            string.IsNullOrEmpty(_format) ? ToString() : _format.Replace("rR", "r" + Row).Replace("cC", "c" + Column);
    }
}
