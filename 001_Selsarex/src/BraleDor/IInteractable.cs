/*
 * Byte-backed use states numbered 0–6 in order, plus an interface for usable, inspectable objects.
 */
namespace BraleDor
{
	public enum UseState : byte
	{
		Ready,
		Inactive,
		Busy,
		Hold,
		TransitMain,
		Unused,
		Requesting
	}

	public interface IInteractable
	{
		UseState State { get; set; }
		string Desc { get; }
		bool ReportMissingTranslation { get; }
		void Use();
		string Inspect();
	}
}
