// Stand-in for the NuGet package CommunityToolkit.Maui (not served here); not the package itself.
// The app imports these namespaces without using a member of them; a using needs the namespace to
// hold a type, so each gets one empty internal type.
namespace CommunityToolkit.Maui.Core.Extensions { internal static class NamespaceMarker { } }
namespace CommunityToolkit.Maui.Core.Platform { internal static class NamespaceMarker { } }
namespace CommunityToolkit.Maui.Views { internal static class NamespaceMarker { } }
namespace CommunityToolkit.Maui.Converters { internal static class NamespaceMarker { } }
namespace CommunityToolkit.Maui.Extensions { internal static class NamespaceMarker { } }
