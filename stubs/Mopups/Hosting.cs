// Stand-in for the NuGet package Mopups (not served here); not the package itself.
using Microsoft.Maui.Hosting;

namespace Mopups.Hosting;

public static class AppHostBuilderExtensions
{
    /// <summary>Nothing to set up: MopupService.Instance is ready on first use.</summary>
    public static MauiAppBuilder ConfigureMopups(this MauiAppBuilder builder) => builder;
}
