// Stand-in for plug-in namespaces the game names in `using` lines but takes nothing from.
namespace TMPro { internal static class EmptyNamespaceMarker { } }
namespace GoogleMobileAds.Api { internal static class EmptyNamespaceMarker { } }
namespace DigitalRuby.SoundManagerNamespace { internal static class EmptyNamespaceMarker { } }
namespace ArabicSupport { internal static class EmptyNamespaceMarker { } }
namespace GGCore { internal static class EmptyNamespaceMarker { } }
namespace Norterix { internal static class EmptyNamespaceMarker { } }
namespace Assets.Sources.Common { internal static class EmptyNamespaceMarker { } }
namespace RALTADEX.Utility { internal static class EmptyNamespaceMarker { } }
namespace UnityEngine.SceneManagement { internal static class EmptyNamespaceMarker { } }
namespace UnityEngine.U2D { internal static class EmptyNamespaceMarker { } }
namespace UnityEngine.Rendering { internal static class EmptyNamespaceMarker { } }

// `using Network;` needs a global namespace Network, which hides UnityEngine.Network for `Network.player.ipAddress`
// in the game's files; its `player` answers as UnityEngine.Network.player does.
namespace Network
{
    public static class player
    {
        public static string ipAddress => UnityEngine.Network.player.ipAddress;
    }
}
