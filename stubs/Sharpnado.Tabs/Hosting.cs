// Stand-in for the NuGet package Sharpnado.Tabs (not served here); not the package itself.
using Microsoft.Maui.Hosting;

namespace Sharpnado.Tabs;

public static class MauiAppBuilderExtensions
{
    /// <summary>Nothing to register: the tab views need no handlers of their own here.</summary>
    public static MauiAppBuilder UseSharpnadoTabs(this MauiAppBuilder builder, bool loggerEnable = false) => builder;
}
