// Stand-in for the NuGet package CommunityToolkit.Maui (not served here); not the package itself.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]

namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
    /// <summary>Nothing to register: Toast needs no platform service here.</summary>
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
}
