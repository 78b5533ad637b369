// Stand-in for UnityEngine.Rendering and UnityEngine.UI: the game only names them in using lines.
namespace UnityEngine.Rendering { internal static class NamespaceMarker { } }
namespace UnityEngine.UI { internal static class NamespaceMarker { } }
