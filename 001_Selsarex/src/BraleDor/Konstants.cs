/*
 * Compile-time string constants grouped by kind under nested static classes, one group for font
 * names and one for sprite names. Because they are const, the compiler inlines their values into
 * every call site, so changing a value requires rebuilding code that uses it. No logic lives here.
 */
namespace BraleDor
{
	public static class Konstants
	{
		/// <summary>
		/// Referencing this constant avoids repeating the literal at each call site.
		/// </summary>
		public static class FontNames
		{
			public const string RepetitionScrolling = "repetition-scrolling TMP_RC";
		}
		/// <summary>
		/// Each constant's value repeats its identifier, except AlphaX and the Digital entries,
		/// whose values differ from their identifiers.
		/// </summary>
		public static class SpriteNames
		{
			public const string CardBlank = "CardBlank";
			public const string CardHatchetPlus2 = "CardHatchetPlus2";
			public const string CardRedraw = "CardRedraw";
			public const string CardSkull = "CardSkull";
			public const string CardTower = "CardTower";
			public const string CardTree = "CardTree";
			public const string CardUtility = "CardUtility";
			public const string CardUtility2 = "CardUtility2";
			public const string AlphaX = "alpha_x";
			public const string CardUtilityFrontBlank = "CardUtilityFrontBlank";
			public const string CardUtilityFrontHatchet = "CardUtilityFrontHatchet";
			public const string CardUtilityFrontSpyglass = "CardUtilityFrontSpyglass";
			public const string CardUtilityFrontWater = "CardUtilityFrontWater";
			public const string CardUtilityFrontCrowbar = "CardUtilityFrontCrowbar";
			public const string CardUtilityFrontArson = "CardUtilityFrontArson";
			public const string DigitalUtility = "alpha_utility";
			public const string DigitalRedraw = "alpha_redraw";
			public const string DigitalFlame = "alpha_flame";
			public const string DigitalWatch = "alpha_watch";

		}
	}	
}
