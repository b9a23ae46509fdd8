/*
 * Maps utility and acre-event enum values to rich-text sprite tags that StrOps.RttSprite builds at
 * a requested size, and exposes the utility types whose names lack the X_ prefix. The legal list
 * is built on first read and reused after that.
 */
using UnityEngine;
using XtraOps;
using System.Linq;

namespace BraleDor
{
    public static class SharedUtility
    {
        /// <summary>
        /// Every X_ type and any value not listed share the blank card front.
        /// </summary>
        public static string UtilityCardSprite(UtilityType _utilityType, int _size)
        {
            switch(_utilityType)
            {
                case UtilityType.X_BearTrap:
                    return StrOps.RttSprite("CardUtilityFrontBlank", _size);
                case UtilityType.Hatchet:
                    return StrOps.RttSprite("CardUtilityFrontHatchet", _size);
                case UtilityType.Spyglass:
                    return StrOps.RttSprite("CardUtilityFrontSpyglass", _size);
                case UtilityType.Water:
                    return StrOps.RttSprite("CardUtilityFrontWater", _size);
                case UtilityType.Crowbar:
                    return StrOps.RttSprite("CardUtilityFrontCrowbar", _size);
                case UtilityType.Arson:
                    return StrOps.RttSprite("CardUtilityFrontArson", _size);
                case UtilityType.X_Key:
                    return StrOps.RttSprite("CardUtilityFrontBlank", _size);
                case UtilityType.X_Deck:
                    return StrOps.RttSprite("CardUtilityFrontBlank", _size);
                case UtilityType.X_FiremanMask:
                    return StrOps.RttSprite("CardUtilityFrontBlank", _size);
                case UtilityType.X_Padlock:
                    return StrOps.RttSprite("CardUtilityFrontBlank", _size);
                default:
                    return StrOps.RttSprite("CardUtilityFrontBlank", _size);
            }
        }

        /// <summary>
        /// Null until LegalUtilityTypes is first read.
        /// </summary>
        private static UtilityType[] legalUtilityTypes;

        public static UtilityType[] LegalUtilityTypes
        {
            get 
            {
                if (legalUtilityTypes == null)
                {
                    // Legality follows the enum value's name, so renaming a value to add or drop
                    // the X_ prefix changes this list.
                    legalUtilityTypes = EnumOps.GetAllValues<UtilityType>().Where(ut => !ut.ToString().BeginsWith("X_")).ToArray();
                }
                return legalUtilityTypes;
            }
        }

        /// <summary>
        /// Because of these Conditional attributes, calls to this empty method are dropped from
        /// builds that define neither UNITY_EDITOR nor DEVELOPMENT_BUILD.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR"),System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
        public static void Tag_UtilityTypes()
        {
        }
    }





    public static class SH_AcreCard
    {
        /// <summary>
        /// GameOver and Victory share the skull sprite, Null gets the tree, and any value not
        /// listed yields an empty string instead of a tag.
        /// </summary>
        public static string GetTextGlyphFromCardType(AcreEvent _cardType, int _size)
        {
            switch(_cardType)
            {
                case AcreEvent.Blank:
                    return StrOps.RttSprite("CardBlank", _size);
                case AcreEvent.Redraw:
                    return StrOps.RttSprite("CardRedraw", _size);
                case AcreEvent.FoundUtility:
                    return StrOps.RttSprite("CardUtility", _size);
                case AcreEvent.GameOver:
                    return StrOps.RttSprite("CardSkull", _size);
                case AcreEvent.Victory:
                    return StrOps.RttSprite("CardSkull", _size);
                case AcreEvent.Null:
                    return StrOps.RttSprite("CardTree", _size);
                default: return "";
            }
        }
    }
}
