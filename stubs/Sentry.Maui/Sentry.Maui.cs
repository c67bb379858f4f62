// Stand-in for the NuGet package Sentry.Maui (not served here); not the package itself.
// Crash reporting is an outside service: nothing is set up or sent. The served Sentry package's
// SentrySdk calls stay harmless no-ops while the SDK is not initialised.
using Microsoft.Maui.Hosting;

namespace Sentry.Maui;

public class SentryMauiOptions : SentryOptions
{
}

public static class SentryMauiAppBuilderExtensions
{
    /// <summary>Runs <paramref name="configureOptions"/> on a fresh options object and returns the builder.</summary>
    public static MauiAppBuilder UseSentry(this MauiAppBuilder builder, Action<SentryMauiOptions>? configureOptions = null)
    {
        configureOptions?.Invoke(new SentryMauiOptions());
        return builder;
    }
}
