// Stand-ins for two Unity namespaces that 001_Selsarex files import but take nothing from
// (UnityEngine.Pool in DebugConsole.cs, UnityEngine.Scripting.APIUpdating in UINotification.cs): the
// namespaces only have to exist, so each holds an internal marker.
namespace UnityEngine.Pool { internal static class NamespaceMarker { } }
namespace UnityEngine.Scripting.APIUpdating { internal static class NamespaceMarker { } }
