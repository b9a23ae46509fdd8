/*
 * Utility kinds with explicit integers 0–11, so reordering keeps their numbers; X_None is -1.
 */
namespace BraleDor
{
	public enum UtilityType
	{
		X_BearTrap = 0,
		Hatchet = 1,
		Spyglass = 2,
		Water = 3,
		Crowbar = 4,
		Arson = 5,

		X_Key = 6,

		X_Deck = 7,


		X_FiremanMask = 8,
		X_Padlock = 9,
		X_Re_Roll = 10,
		X_FlashlightShift = 11,
		X_None = -1,

	}
}
