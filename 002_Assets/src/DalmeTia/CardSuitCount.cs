using System;
using UnityEngine;
using XtraOps;
using BraleDor;

namespace DalmeTia
{
    /// <summary>
    /// How many cards of each suit the deck holds: the field (minus one tower card per player) plus the
    /// graveyard's spare cards. Written as "Blanks,Redraws,Utilities,Graveyard" in the room's lobby data.
    /// </summary>
    [Serializable]
    public struct CardSuitCount : IEquatable<CardSuitCount>
    {
        public int Blanks;
        public int Redraws;
        public int Utilities;
        public int Graveyard;

        /// <summary>The default deck for a table: half blanks, a quarter redraws, a quarter utilities.</summary>
        public static CardSuitCount GetDefaults(int _tableLength, int _players, int _graveyardCards = 5)
        {
            // Clamped at zero, so more players than table plus graveyard cards gives an empty
            // deck. Example: table 12, players 4, graveyard 5 gives 13 cards: utilities 13/4 = 3,
            // redraws 3, blanks take the rest, 7.
            int total = Math.Max(0, _tableLength + _graveyardCards - _players);
            CardSuitCount result = default;
            result.Utilities = total / 4;
            result.Redraws = total / 4;
            // Blanks absorb the remainder of the integer divisions, so the three suits always add
            // up to total.
            result.Blanks = total - result.Utilities - result.Redraws;
            result.Graveyard = _graveyardCards;
            return result;
        }

        /// <summary>
        /// Graveyard is left out of Total, but Equals and GetHashCode still compare it.
        /// </summary>
        public int Total => Blanks + Redraws + Utilities;

        public int CountOf(AcreCard.AcreEvents _acreEvent)
        {
            switch (_acreEvent)
            {
                case AcreCard.AcreEvents.Nothing: return Blanks;
                case AcreCard.AcreEvents.Redraw: return Redraws;
                case AcreCard.AcreEvents.FoundUtility: return Utilities;
                // Any event that is not a deck suit counts as zero here, while SetCount throws for
                // the same events.
                default: return 0;
            }
        }

        public void SetCount(AcreCard.AcreEvents _acreEvent, int _count)
        {
            switch (_acreEvent)
            {
                case AcreCard.AcreEvents.Nothing: Blanks = _count; break;
                case AcreCard.AcreEvents.Redraw: Redraws = _count; break;
                case AcreCard.AcreEvents.FoundUtility: Utilities = _count; break;
                default: throw new InvalidOperationException($"{_acreEvent} is not a card suit of the deck!");
            }
        }

        /// <summary>
        /// The field order must match FromString: blanks, redraws, utilities, graveyard.
        /// </summary>
        public string AsString() => $"{Blanks},{Redraws},{Utilities},{Graveyard}";

        public static CardSuitCount FromString(string _str)
        {
            string[] values = (_str ?? string.Empty).Split(',');
            CardSuitCount result = default;
            result.Blanks = int.Parse(values[0]);
            result.Redraws = int.Parse(values[1]);
            result.Utilities = int.Parse(values[2]);
            // A missing fourth field defaults the graveyard to 5, matching GetDefaults. Null input
            // or fewer than three fields throws on indexing, and a non-numeric field throws from
            // int.Parse.
            result.Graveyard = values.Length > 3 ? int.Parse(values[3]) : 5;
            return result;
        }

        /// <summary>The suits as card glyphs and counts, for the room's setup info.</summary>
        public string AsDecorativeString(Color _glyphColor, Color _countColor)
        {
            // Shows utilities, then redraws, then blanks, which is the reverse of the stored
            // order. The graveyard count is not shown.
            return $"{StrOps.RttSprite(Konstants.SpriteNames.CardUtility, _glyphColor, 100)}{Utilities.ToString().Clrd(_countColor)} "
                + $"{StrOps.RttSprite(Konstants.SpriteNames.CardRedraw, _glyphColor, 100)}{Redraws.ToString().Clrd(_countColor)} "
                + $"{StrOps.RttSprite(Konstants.SpriteNames.CardBlank, _glyphColor, 100)}{Blanks.ToString().Clrd(_countColor)}";
        }

        public bool Equals(CardSuitCount _other) => Blanks == _other.Blanks && Redraws == _other.Redraws && Utilities == _other.Utilities && Graveyard == _other.Graveyard;
        public override bool Equals(object _obj) => _obj is CardSuitCount other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(Blanks, Redraws, Utilities, Graveyard);
        public static bool operator ==(CardSuitCount _a, CardSuitCount _b) => _a.Equals(_b);
        public static bool operator !=(CardSuitCount _a, CardSuitCount _b) => !_a.Equals(_b);
        public override string ToString() => AsString();
    }
}
