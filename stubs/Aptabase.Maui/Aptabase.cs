// Stand-in for the NuGet package Aptabase.Maui (not served here); not the package itself.
// Analytics is an outside service: this client sends nothing anywhere.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

namespace Aptabase.Maui;

public interface IAptabaseClient
{
    Task TrackEvent(string eventName, Dictionary<string, object>? props = null);
}

/// <summary>Accepts every event and drops it.</summary>
public class AptabaseClient : IAptabaseClient
{
    public Task TrackEvent(string eventName, Dictionary<string, object>? props = null) => Task.CompletedTask;
}

public static class AptabaseExtensions
{
    /// <summary>Registers the IAptabaseClient singleton. The app key is accepted and not used.</summary>
    public static MauiAppBuilder UseAptabase(this MauiAppBuilder builder, string appKey)
    {
        builder.Services.AddSingleton<IAptabaseClient, AptabaseClient>();
        return builder;
    }
}
