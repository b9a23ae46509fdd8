/*
 * Converts one network layer into a serializable record and back. Construct_SaveData copies a
 * layer's sizes and arrays and flattens its two-dimensional weight matrix into text with
 * MatrixToString. Restore_SaveData writes a record onto a layer and rebuilds the matrix with
 * StringToMatrix. Bias and node arrays are assigned by reference, so the record and the layer
 * share them until one side allocates a new array.
 */
using System;
using System.Text;

namespace MachineLearning {

    [Serializable]
    public class Layer_SaveData {

        /// <summary>
        /// Weights are stored as text, with one line per neuron row and a space after each value.
        /// </summary>
        public string weightsArray;
        public float[] biasesArray;
        public float[] nodeArray;
        public int n_inputs;
        public int n_neurons;

        public Layer_SaveData Construct_SaveData(NeuralNetwork.Layer arg) {
            var data = new Layer_SaveData();
            data.weightsArray = MatrixToString(arg.weightsArray);
            data.biasesArray = arg.biasesArray;
            data.nodeArray = arg.nodeArray;
            data.n_inputs = arg.n_inputs;
            data.n_neurons = arg.n_neurons;
            return data;
        }

        public void Restore_SaveData(NeuralNetwork.Layer arg1, Layer_SaveData arg2) {
            arg1.weightsArray = StringToMatrix(arg2.weightsArray);
            arg1.biasesArray = arg2.biasesArray;
            arg1.nodeArray = arg2.nodeArray;
            arg1.n_inputs = arg2.n_inputs;
            arg1.n_neurons = arg2.n_neurons;
        }

        /// <summary>
        /// A 2×3 matrix {{0.5, -1, 2}, {0, 3, 1}} becomes "0.5 -1 2 \n0 3 1 \n", and the invariant
        /// culture keeps the decimal point the same whatever the machine's locale.
        /// </summary>
        private static string MatrixToString(float[,] matrix) {
            int rows = matrix.GetLength(0);
            int cols = matrix.GetLength(1);
            var sb = new StringBuilder();
            for (int i = 0; i < rows; i++) {
                for (int j = 0; j < cols; j++) {
                    sb.Append($"{matrix[i, j].ToString(System.Globalization.CultureInfo.InvariantCulture)} ");
                }
                sb.Append("\n");
            }
            return sb.ToString();
        }

        private static float[,] StringToMatrix(string matrixString) {
            string[] rows = matrixString.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            int numRows = rows.Length;
            // The first row sets the column count, and entries that are missing or fail to parse
            // in any row stay 0. An empty string gives no rows, so reading rows[0] throws
            // IndexOutOfRangeException.
            int numCols = rows[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length;
            float[,] matrix = new float[numRows, numCols];
            for (int i = 0; i < numRows; i++) {
                string[] rowData = rows[i].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                for (int j = 0; j < numCols; j++) {
                    if (j < rowData.Length && float.TryParse(rowData[j], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float value)) {
                        matrix[i, j] = value;
                    }
                }
            }
            return matrix;
        }
    }
}
