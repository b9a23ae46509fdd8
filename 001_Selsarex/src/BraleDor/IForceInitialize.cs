/*
 * Contract for objects exposing an init method, an initialized state and a force flag.
 */
namespace BraleDor
{
	public interface IForceInitialize
	{
		bool ForceInitialize { get; }
		bool Initialized { get; set; }
		void Init();
	}
}
