// Stand-in for namespaces that the game's files name in a `using` but take nothing from (their libraries are not
// available here). A namespace reaches another assembly only through a type in it, hence one empty internal class each.
namespace FairyGUI { internal static class NamespaceAnchor { } }
namespace DG.Tweening { internal static class NamespaceAnchor { } }
namespace SimpleJson { internal static class NamespaceAnchor { } }
namespace UNet { internal static class NamespaceAnchor { } }
namespace XMLConfigEditor { internal static class NamespaceAnchor { } }
namespace SOTS_Util { internal static class NamespaceAnchor { } }
namespace serverproto { internal static class NamespaceAnchor { } }
namespace Table { internal static class NamespaceAnchor { } }
namespace Setting { internal static class NamespaceAnchor { } }
namespace Scripts.cloud.protocol { internal static class NamespaceAnchor { } }
namespace Diadiem.Telcos { internal static class NamespaceAnchor { } }
namespace Google.Hessian { internal static class NamespaceAnchor { } }
namespace Cross { internal static class NamespaceAnchor { } }
namespace Resource { internal static class NamespaceAnchor { } }
namespace RS.GameAssets { internal static class NamespaceAnchor { } }
namespace UnityEngine.SocialPlatforms { internal static class NamespaceAnchor { } }
namespace UnityEngine.Experimental.Director { internal static class NamespaceAnchor { } }
