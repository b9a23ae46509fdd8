/*
 * Byte-backed event codes numbered 0–5 in declaration order.
 */
namespace BraleDor
{
	public enum AcreEvent : byte
	{
		Blank,
		Redraw,
		FoundUtility,
		GameOver,
		Victory,
		Null,
	}
}
