/*
 * Runs a fully connected feed-forward network as a Unity component. Awake builds one Layer for
 * each adjacent pair in networkShape, and GetDecision feeds inputs through them with leaky ReLU on
 * every layer except the output. Mutation and Backpropagate then change weights and biases in
 * place. Each Layer keeps its last outputs in nodeArray, which later layers, the backward pass and
 * OnGUI all read, so Backpropagate relies on the forward pass it starts with. Weights and biases
 * start at zero, so every output stays zero until mutation or training changes them.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

namespace MachineLearning {

    public class NeuralNetwork : MonoBehaviour {
        
        /// <summary>
        /// Weights are indexed [neuron, input], so row n holds the weights feeding neuron n.
        /// </summary>
        public class Layer {
            public float[,] weightsArray;
            public float[] biasesArray;
            public float[] nodeArray;

            public int n_inputs;
            public int n_neurons;

            public Layer(int n_inputs, int n_neurons) {

                this.n_inputs = n_inputs;
                this.n_neurons = n_neurons;
                this.weightsArray = new float[n_neurons, n_inputs];
                this.biasesArray = new float[n_neurons];
            }
        
            public void ForwardPass(float[] inputsArray) {
                SumWeightsInputsAndBiases(inputsArray);
            }
        
            /// <summary>
            /// Allocates a new nodeArray on each call, then gives each neuron the sum of weight ×
            /// input plus its bias. With weights {0.5, -1}, inputs {2, 1} and bias 0.5, the neuron
            /// gets 1 − 1 + 0.5 = 0.5.
            /// </summary>
            private void SumWeightsInputsAndBiases(float[] inputsArray) {
                this.nodeArray = new float[this.n_neurons];
        
                for (int n = 0; n < n_neurons; n++) {
                    for (int w = 0; w < n_inputs; w++) {
                        nodeArray[n] += weightsArray[n, w] * inputsArray[w];
                    }
                    nodeArray[n] += biasesArray[n];
                }
            }

            public void Activation() {
                for (int n = 0; n < nodeArray.Length; n++) {
                    nodeArray[n] = LeakyReLUActivation(nodeArray[n], 0.1f);
                }
            }

            /// <summary>
            /// Negative inputs are scaled by alpha, so -2 with alpha 0.1 gives -0.2.
            /// </summary>
            public float LeakyReLUActivation(float x, float alpha) {
                if (x < 0) {
                    return alpha * x;
                }
                return x;
            }

            /// <summary>
            /// Each weight and bias is changed independently with probability mutationChance, by a
            /// uniform amount in [-mutationAmount, mutationAmount].
            /// </summary>
            public void MutateLayer(float mutationChance, float mutationAmount) {
                for (int n = 0; n < n_neurons; n++) {
                    for (int w = 0; w < n_inputs; w++) {
                        if (Random.value < mutationChance) {
                            weightsArray[n, w] += Random.Range(-1f, 1f) * mutationAmount;
                        }
                    }
                    if (Random.value < mutationChance) {
                        biasesArray[n] += Random.Range(-1f, 1f) * mutationAmount;
                    }
                }
            }
        }

        [SerializeField]
        private Layer[] layers;
        public Layer[] Layers => layers;
        [SerializeField] [Tooltip("Input layer, Hidden layers, and Output Layers.")]
        private int[] networkShape = {65, 46, 34, 3};
        public float learningRate = 0.0001f;
        
        
        public int DominantTurnNumber;

        public void ExportConfiguration() {
            new NeuralNetwork_SaveData().Construct_SaveData(this);
        }

        [SerializeField]
        private bool mutateOnStart;
        
        public float mutationAmount;
        public float mutationChance;

        public void MutateMutateNetwork()
        {
            // Each call shifts both rates by up to ±0.01 and keeps the shift, so repeated calls
            // random-walk them before the mutation uses the new values.
            mutationAmount += (Random.Range(-1f, 1f) / 100f);
            mutationChance += (Random.Range(-1f, 1f) / 100f);
            
            MutateNetwork(mutationChance, mutationAmount);
        }

        public void Awake() {
            
            // A shape of {65, 46, 34, 3} gives three layers: 65→46, 46→34 and 34→3. Unity runs
            // Awake before Start, so the layers exist by the time mutateOnStart mutates them.
            layers = new Layer[networkShape.Length - 1];
            
            for (int i = 0; i < layers.Length; i++)
            {
                layers[i] = new Layer(networkShape[i], networkShape[i+1]);
            }
            
            // Seeds Unity's global random generator from the clock's ticks cast to int.
            Random.InitState((int)DateTime.Now.Ticks);
        }

        public void Start()
        {
            if (mutateOnStart)
                MutateMutateNetwork();
        }

        // Unity lifecycle method to draw GUI elements
        private float[] dbg_inputs;
        public bool dbg_showNeurons = false;
        [Multiline]
        public string dbg_showPrefix;

        /// <summary>
        /// Layers whose nodeArray is still null have not run a forward pass yet and are skipped.
        /// </summary>
        public void OnGUI() {
            if (!dbg_showNeurons) return;
            GUILayout.Label($"{dbg_showPrefix}");
            GUILayout.Label($"\n{this}");
            if (dbg_inputs != null) {
                GUILayout.Label($"\n{String.Join(", ", Array.ConvertAll(dbg_inputs, x => x.ToString()))}");
            }
            foreach (var layer in layers) {
                if (layer == null || layer.nodeArray == null) continue;
                GUILayout.Label($"{String.Join(", ", Array.ConvertAll(layer.nodeArray, x => x.ToString()))}");
            }
        }
        
        /// <summary>
        /// Needs at least two layers. Hidden layers get the activation, the output layer stays
        /// linear, and the returned array is the output layer's own nodeArray.
        /// </summary>
        public float[] GetDecision(float[] inputs) {
            
            dbg_inputs = inputs;
            
            layers[0].ForwardPass(inputs);
            layers[0].Activation();
            for (int i = 1; i < layers.Length - 1; i++)
            {
                layers[i].ForwardPass(layers[i - 1].nodeArray);
                layers[i].Activation();
            }
            
            layers[layers.Length - 1].ForwardPass(layers[layers.Length - 2].nodeArray);
            
            return layers[layers.Length - 1].nodeArray;
        }

        /// <summary>
        /// Copies only weights and biases into new layers sized from networkShape, so nodeArray
        /// stays null until a forward pass.
        /// </summary>
        public Layer[] GetLayersDeepCopy() {
            
            Layer[] tempLayers = new Layer[networkShape.Length - 1];
            for (int i = 0; i < layers.Length; i++) {
                tempLayers[i] = new Layer(networkShape[i], networkShape[i+1]);
                Array.Copy(layers[i].weightsArray, tempLayers[i].weightsArray, layers[i].weightsArray.GetLength(0) * layers[i].weightsArray.GetLength(1));
                Array.Copy(layers[i].biasesArray,  tempLayers[i].biasesArray,    layers[i].biasesArray.GetLength(0));
            }

            return tempLayers;
        }
        
        public void MutateNetwork(float mutationChance, float mutationAmount) {
            
            for (var i = 0; i < layers.Length; i++)
                layers[i].MutateLayer(mutationChance, mutationAmount);
        }
        
        /// <summary>
        /// Runs a forward pass, then works from the output layer downward, replacing each layer's
        /// nodeArray with its error term and adjusting weights and biases by _learningRate.
        /// </summary>
        public void Backpropagate(float[] _inputs, float[] _correctAnswer, float _learningRate) {
            
            GetDecision(_inputs);
            for (int i = 0; i < layers[layers.Length - 1].nodeArray.Length; i++)
            {
                float a = layers[layers.Length - 1].nodeArray[i];
                // For example, an output of 0.8 against a target of 1 gives d = -0.2. With a rate
                // of 0.0001 and a previous-layer activation of 2, that weight rises by 0.00004.
                float d = a - _correctAnswer[i];
                float b = this.LeakyReLUActivationDerivative(a, 0.1f);
                layers[layers.Length - 1].nodeArray[i] = d * b;

                for (int j = 0; j < layers[layers.Length - 2].nodeArray.Length; j++)
                {
                    layers[layers.Length - 1].weightsArray[i, j] -= _learningRate * d * layers[layers.Length - 2].nodeArray[j];
                }
                
                layers[layers.Length - 1].biasesArray[i] -= _learningRate * d;
            }
            // Layers are handled from high index to low, so layers[i + 1].nodeArray already holds
            // error terms while layers[i - 1].nodeArray still holds forward activations for the
            // weight step.
            for (int i = (this.layers.Length - 2); i >= 0; i--)
            {
                for (int j = 0; j < layers[i].nodeArray.Length; j++)
                {
                    float a = layers[i].nodeArray[j];
                    float e = 0;

                    for (int k = 0; k < layers[i + 1].nodeArray.Length; k++)
                    {
                        e += layers[i + 1].nodeArray[k] * layers[i + 1].weightsArray[k, j];
                    }
                    // The derivative is taken from the activated value, whose sign matches the
                    // pre-activation value because alpha is positive.
                    float c = this.LeakyReLUActivationDerivative(a, 0.1f);
                    layers[i].nodeArray[j] = e * c;
                    
                    for (int w = 0; w < layers[i].n_inputs; w++)
                    {
                        // The first layer reads its inputs from _inputs because no layer comes
                        // before it.
                        layers[i].weightsArray[j, w] -= _learningRate * e * c * (i > 0 ? layers[i - 1].nodeArray[w] : _inputs[w]);
                    }
                    
                    layers[i].biasesArray[j] -= _learningRate * e * c;
                }
            }
        }

        public float LeakyReLUActivationDerivative(float x, float alpha)
        {
            if (x < 0)
            {
                return alpha;
            }
            else
            {
                return 1;
            }
        }
    }
}
