/*
 * Checks the NeuralNetwork component's forward pass, mutation, training and save data, each test
 * on a new network whose weights start at zero. Inputs are fixed 65-value vectors, so results are
 * repeatable; the save test round-trips the data through JSON text before restoring it into a
 * second network.
 */
using System.Linq;
using System.Text.Json;
using MachineLearning;
using UnityEngine;
using Xunit;

namespace Selsarex.Tests
{
    /// <summary>004_MachineLearning: the NeuralNetwork component (shape 65-46-34-3) and its save data.</summary>
    public class NeuralNetworkTests : EngineTest
    {
        static NeuralNetwork NewNetwork() => new GameObject("Network").AddComponent<NeuralNetwork>();
        /// <summary>
        /// Value i is sin(i × seed): all within -1..1, value 0 always 0, and a different seed gives
        /// a different vector.
        /// </summary>
        static float[] Inputs(float seed) => Enumerable.Range(0, 65).Select(i => Mathf.Sin(i * seed)).ToArray();

        [Fact]
        public void DecisionIsTheForwardPass()
        {
            var nn = NewNetwork();
            Assert.Equal(new[] { 65, 46, 34 }, nn.Layers.Select(l => l.n_inputs));
            Assert.Equal(new float[3], nn.GetDecision(Inputs(1f)));   // weights start at 0

            nn.Layers[0].biasesArray[0] = -1f;        // hidden: leaky ReLU, -1 -> -0.1
            nn.Layers[1].weightsArray[0, 0] = 2f;     // -0.2 -> -0.02
            nn.Layers[2].weightsArray[1, 0] = 5f;     // output is linear: -0.1
            var output = nn.GetDecision(Inputs(1f));
            // The asserts show weightsArray is indexed [output, input]: weight [1,0] carries
            // hidden neuron 0's -0.02 into output 1 as 5 × -0.02, while outputs 0 and 2 get no
            // weight or bias and stay 0.
            Assert.Equal(0f, output[0]);
            Assert.Equal(-0.1f, output[1], 5);
            Assert.Equal(0f, output[2]);
        }

        [Fact]
        public void MutationChangesWeightsAndRates()
        {
            var nn = NewNetwork();
            nn.mutationChance = 1f;
            nn.mutationAmount = 0.5f;
            nn.MutateMutateNetwork();

            Assert.InRange(nn.mutationChance, 0.99f, 1.01f);
            Assert.InRange(nn.mutationAmount, 0.49f, 0.51f);
            var weights = nn.Layers.SelectMany(l => l.weightsArray.Cast<float>()).ToArray();
            Assert.All(weights, w => Assert.InRange(w, -0.51f, 0.51f));
            Assert.True(weights.Count(w => w != 0f) > weights.Length / 2);
            Assert.NotEqual(new float[3], nn.GetDecision(Inputs(1f)));
        }

        [Fact]
        public void BackpropagateMovesTheOutputTowardTheTarget()
        {
            var nn = NewNetwork();
            // Small random weights first: with every weight at zero no error could flow back
            // through the later layers to the first one.
            nn.MutateNetwork(1f, 0.1f);
            var inputs = Inputs(0.3f);
            var target = new[] { 1f, -1f, 0.5f };
            float Error() => nn.GetDecision(inputs).Zip(target, (o, t) => (o - t) * (o - t)).Sum();

            float before = Error();
            // Cloned so the later check compares against a snapshot rather than the same array
            // training writes into.
            var firstLayer = (float[,])nn.Layers[0].weightsArray.Clone();
            for (int i = 0; i < 200; i++) nn.Backpropagate(inputs, target, 0.01f);
            Assert.True(Error() < before * 0.1f, $"error {before} -> {Error()}");
            Assert.NotEqual(firstLayer, nn.Layers[0].weightsArray);                 // the first layer learns too
        }

        [Fact]
        public void SaveDataRestoresTheSameDecisions()
        {
            var original = NewNetwork();
            original.MutateNetwork(1f, 0.5f);
            var saved = new NeuralNetwork_SaveData().Construct_SaveData(original);
            // System.Text.Json skips public fields unless IncludeFields is set, in both
            // directions.
            var options = new JsonSerializerOptions { IncludeFields = true };
            var loaded = JsonSerializer.Deserialize<NeuralNetwork_SaveData>(JsonSerializer.Serialize(saved, options), options);

            var copy = NewNetwork();
            loaded.Restore_SaveData(copy, loaded);
            Assert.Equal(original.GetDecision(Inputs(0.7f)), copy.GetDecision(Inputs(0.7f)));
        }
    }
}
