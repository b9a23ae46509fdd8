// An example of 004's neural network, which nothing in the game creates: it starts the stand-in engine as the
// start does, builds a NeuralNetwork component (shape 2-8-8-2), asks it for a decision, mutates it, trains it
// toward a target, then restores a snapshot of it (NeuralNetwork_SaveData) into a second network.
using System.Linq;
using MachineLearning;
using UnityEngine;
using UnityEngine.StandIn;

namespace Selsarex
{
    public static class NeuralNetworkExample
    {
        public static void Main()
        {
            Engine.Start();
            var network = NewNetwork("Network");
            Random.InitState(19);                                         // after Awake, which seeds from the clock: the run repeats
            float[] inputs = { 0.5f, -1f }, target = { 1f, -0.5f };
            Debug.Log($"new network: {Show(network.GetDecision(inputs))}");
            network.MutateNetwork(1f, 0.5f);
            Debug.Log($"mutated: {Show(network.GetDecision(inputs))}");
            for (int step = 0; step <= 40; step++)
            {
                if (step % 10 == 0) Debug.Log($"step {step}: error {network.GetDecision(inputs).Zip(target, (o, t) => (o - t) * (o - t)).Sum():F5}");
                network.Backpropagate(inputs, target, 0.02f);
            }

            var snapshot = new NeuralNetwork_SaveData().Construct_SaveData(network);
            var copy = NewNetwork("Copy");
            snapshot.Restore_SaveData(copy, snapshot);
            float[] other = { -0.3f, 0.8f };
            Debug.Log($"network: {Show(network.GetDecision(inputs))} {Show(network.GetDecision(other))}");
            Debug.Log($"copy:    {Show(copy.GetDecision(inputs))} {Show(copy.GetDecision(other))}");
            Application.Quit();
        }

        /// <summary>A network on a new GameObject, its shape set before Awake as the scene would.</summary>
        static NeuralNetwork NewNetwork(string name)
        {
            using (Engine.DeferAwake())
                return new GameObject(name).AddComponent<NeuralNetwork>().Set("networkShape", new[] { 2, 8, 8, 2 });
        }

        static string Show(float[] decision) => $"({string.Join(", ", decision.Select(x => x.ToString("F3")))})";
    }
}
