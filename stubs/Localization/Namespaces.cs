// Stand-in for the Unity Localization namespaces that the project imports without using a member of
// them (the package is not available here): one marker type each, so the imports resolve.
namespace UnityEngine.Localization.Metadata
{
    public interface IMetadata { }
}

namespace UnityEngine.Localization.PropertyVariants
{
    public class GameObjectLocalizer : MonoBehaviour { }
}

namespace UnityEngine.Localization.PropertyVariants.TrackedProperties
{
    public interface ITrackedProperty { }
}
