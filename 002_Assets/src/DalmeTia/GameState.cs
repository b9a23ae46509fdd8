using System;

namespace DalmeTia
{
    /// <summary>The turn state the host sends to its clients to overwrite theirs.</summary>
    [Serializable]
    public struct GameState
    {
        /// <summary>
        /// Stored as a byte, so the turn index always stays within 0 to 255.
        /// </summary>
        public byte CurrentTurnIndex;
        public bool OngoingDoubleDownPrompt;
        public bool OngoingDelivery;
    }
}
