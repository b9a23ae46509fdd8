using System;

namespace XtraOps.Types
{
    /// <summary>The size of a matrix: Rows × Columns.</summary>
    [Serializable]
    public struct MatrixSize
    {
        public int Rows;
        public int Columns;

        public MatrixSize(int _rows, int _columns)
        {
            Rows = _rows;
            Columns = _columns;
        }

        public override string ToString() => $"{Rows}x{Columns}";
    }
}
