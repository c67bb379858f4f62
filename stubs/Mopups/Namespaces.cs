// Stand-in for the NuGet package Mopups (not served here); not the package itself.
// The app imports these namespaces without using a member of them; a using needs the namespace to
// hold a type, so each gets one empty internal type.
namespace Mopups
{
    internal static class NamespaceMarker { }
}

namespace Mopups.PreBuiltPopups
{
    internal static class NamespaceMarker { }
}

namespace Mopups.PreBuilt
{
    internal static class NamespaceMarker { }
}
