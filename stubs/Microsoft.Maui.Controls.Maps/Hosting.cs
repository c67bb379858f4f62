// Stand-in for the NuGet package Microsoft.Maui.Controls.Maps (not served here); not the package itself.
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui.Controls.Hosting;

public static class MapsAppHostBuilderExtensions
{
    /// <summary>Nothing to register: there is no native map here.</summary>
    public static MauiAppBuilder UseMauiMaps(this MauiAppBuilder builder) => builder;
}
