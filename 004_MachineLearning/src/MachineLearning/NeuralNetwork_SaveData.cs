/*
 * Copies a NeuralNetwork's mutation values, its enabled and debug flags (as 0/1 bytes) and one
 * record per layer into a serializable snapshot, and can write a snapshot back onto a network.
 */
using System;
using System.Linq;

namespace MachineLearning {

    [Serializable]
    public class NeuralNetwork_SaveData {

        public int DominantTurnNumber;
        public float mutationAmount;
        public float mutationChance;
        public byte dbg_showNeurons;
        public Layer_SaveData[] Layers_SaveData;
        public byte enabled;

        public NeuralNetwork_SaveData Construct_SaveData(NeuralNetwork arg) {
            var data = new NeuralNetwork_SaveData();
            data.DominantTurnNumber = arg.DominantTurnNumber;
            data.mutationAmount = arg.mutationAmount;
            data.mutationChance = arg.mutationChance;
            data.dbg_showNeurons = (byte)(arg.dbg_showNeurons ? 1 : 0);
            // Each layer goes through Layer_SaveData, so the snapshot shares bias and node arrays
            // with the live layers.
            data.Layers_SaveData = arg.Layers.Select(layer => new Layer_SaveData().Construct_SaveData(layer)).ToArray();
            data.enabled = (byte)(arg.enabled ? 1 : 0);
            return data;
        }

        public void Restore_SaveData(NeuralNetwork arg1, NeuralNetwork_SaveData arg2) {
            arg1.DominantTurnNumber = arg2.DominantTurnNumber;
            arg1.mutationAmount = arg2.mutationAmount;
            arg1.mutationChance = arg2.mutationChance;
            // The loop runs over the target network's layers, so the snapshot must hold at least
            // that many layer records, and each record restores itself onto the matching layer.
            for (int i = 0; i < arg1.Layers.Length; i++) {
                var layerData = arg2.Layers_SaveData[i];
                layerData.Restore_SaveData(arg1.Layers[i], layerData);
            }
            arg1.enabled = arg2.enabled != 0;
        }
    }
}
