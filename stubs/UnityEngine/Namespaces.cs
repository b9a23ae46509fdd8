// Stand-ins for Unity namespaces that project files import but take nothing from (UnityEngine.Pool in
// DebugConsole.cs, UnityEngine.Scripting.APIUpdating in UINotification.cs, UnityEngine.Serialization in four
// files of 002 and 003): the namespaces only have to exist, so each holds an internal marker.
namespace UnityEngine.Pool { internal static class NamespaceMarker { } }
namespace UnityEngine.Scripting.APIUpdating { internal static class NamespaceMarker { } }
namespace UnityEngine.Serialization { internal static class NamespaceMarker { } }
