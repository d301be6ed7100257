// Stand-in for third-party assets the game names only in a `using` and never calls:
// each namespace gets one internal marker type, so that the namespace exists in this assembly.
namespace WorldMapStrategyKit { internal static class NamespaceMarker { } }
namespace WorldMapStrategyKit.GUI.ComboBox { internal static class NamespaceMarker { } }
namespace MoreMountains.Feedbacks { internal static class NamespaceMarker { } }
namespace DarkTonic.MasterAudio { internal static class NamespaceMarker { } }
namespace Coffee.UIExtensions { internal static class NamespaceMarker { } }
namespace Leguar.TotalJSON { internal static class NamespaceMarker { } }
namespace JelloPoly2Tri { internal static class NamespaceMarker { } }
namespace NoodleUtilities { internal static class NamespaceMarker { } }
namespace EasyLocalization { internal static class NamespaceMarker { } }
namespace ES2Types { internal static class NamespaceMarker { } }
namespace Pathfinding.Util { internal static class NamespaceMarker { } }
namespace Pathfinding.Serialization.JsonFx { internal static class NamespaceMarker { } }
namespace Pathfinding.Ionic.Zip { internal static class NamespaceMarker { } }
namespace Arawn { internal static class NamespaceMarker { } }
// The namespace the game's debug console initializer imports for the console asset (whose types are global).
namespace TIO.Plugins { internal static class NamespaceMarker { } }
// Namespaces of outside code that game files import and never call.
namespace HexBoardDemo { internal static class NamespaceMarker { } }
namespace PlayerTurnEvents { internal static class NamespaceMarker { } }
namespace CharacterAnimation { internal static class NamespaceMarker { } }
namespace Base.Input { internal static class NamespaceMarker { } }
namespace Data.Core { internal static class NamespaceMarker { } }
namespace Data.Core.Action { internal static class NamespaceMarker { } }
namespace Data.Core.Battle { internal static class NamespaceMarker { } }
