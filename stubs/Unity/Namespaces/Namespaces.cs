// Stand-in for libraries the game names only in using lines (JsonFx, DOTween, SmoothMoves, socket.io's Eio, Unity's UI and Rendering): each namespace needs one type to exist.
namespace JsonFx.Json { internal static class NamespacePlaceholder { } }
namespace DG.Tweening { internal static class NamespacePlaceholder { } }
namespace SmoothMoves { internal static class NamespacePlaceholder { } }
namespace SocketIOClient.Eio { internal static class NamespacePlaceholder { } }
namespace UnityEngine.UI { internal static class NamespacePlaceholder { } }
namespace UnityEngine.Rendering { internal static class NamespacePlaceholder { } }
