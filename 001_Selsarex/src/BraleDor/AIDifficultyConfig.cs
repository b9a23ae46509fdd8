/*
 * Holds one AI difficulty preset as Inspector-editable data: percentage chances for correct or
 * uncertain flip and item use, card-counting and memory switches, and a cheating threshold. It has
 * no behaviour of its own.
 */
using UnityEngine;

namespace BraleDor
{
    /// <summary>
    /// Serializable lets Unity store this class inline in a serialized field or list and show its
    /// fields in the Inspector.
    /// </summary>
    [System.Serializable]
    public class AIDifficultyConfig
    {
        [Tooltip("The name of the preset.")]
        public string presetName;

        [Range(0f, 100f), Tooltip("The guaranteed probability that the AI will flip the correct card.")]
        public float Flip_Clairvoyance;
        [Range(0f, 100f), Tooltip("The guaranteed probability that the AI will use the Hatchet on the correct card.")]
        public float Hatchet_Clairvoyance;
        [Range(0f, 100f), Tooltip("The guaranteed probability that the AI will use the Spyglass on the correct card.")]
        public float Spyglass_Clairvoyance;
        [Range(0f, 100f), Tooltip("The probability that the AI will use Arson without certainty.")]
        public float Arson_Gamble;
        /// <summary>
        /// Unlike its neighbours, this field and Memory_Probability have no Range attribute, so the
        /// Inspector does not clamp them to 0–100.
        /// </summary>
        [Tooltip("The guaranteed probability that the AI will use the Arson on the correct card.")]
        public float Arson_Clairvoyance;

        /// <summary>
        /// Fields with initializers start new instances at those values (50, true, 100, -127). The
        /// others start at their type defaults: zero, false or null.
        /// </summary>
        [Range(0f, 100f), Tooltip("The probability that the AI will use the Hatchet without certainty.")]
        public float Hatchet_Gamble = 50f;
        [Tooltip("AI will rely on card counting when deciding to use the hatchet without certainty.")]
        public bool Hatchet_CountCards = true;
        [Tooltip("AI will consider using the Hatchet during DoubleDown to increase reward output.")]
        public bool Hatchet_UseInDoubleDown = true;

        [Tooltip("The probability that the AI will remember the cards it peeked at.")]
        public float Memory_Probability = 100f;

        [Tooltip("AI will rely on card counting when deciding to use Arson without certainty.")]
        public bool Arson_CountCards = true;

        [Tooltip("AI will start cheating when it has this many more burning cards relative to the other player.")]
        public int AIFitnessHandicap = -127;
    }
}
