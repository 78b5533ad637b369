// The game's own namespaces that files name only in a using line (from other versions of the
// code): each needs one type to exist.
namespace ixbevel.data.model { internal static class NamespacePlaceholder { } }
namespace Domain { internal static class NamespacePlaceholder { } }
namespace Extensions { internal static class NamespacePlaceholder { } }
namespace shared.Data { internal static class NamespacePlaceholder { } }
namespace gputil { internal static class NamespacePlaceholder { } }
namespace BattleDataExtension { internal static class NamespacePlaceholder { } }
namespace Constant { internal static class NamespacePlaceholder { } }
namespace SheetNames { internal static class NamespacePlaceholder { } }
namespace ObjectOperation { internal static class NamespacePlaceholder { } }
namespace Football { internal static class NamespacePlaceholder { } }
namespace gu3.Context { internal static class NamespacePlaceholder { } }
