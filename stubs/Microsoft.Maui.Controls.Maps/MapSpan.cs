// Stand-in for the NuGet package Microsoft.Maui.Controls.Maps (not served here); not the package itself.
using Microsoft.Maui.Devices.Sensors;

namespace Microsoft.Maui.Maps;

/// <summary>
/// A region of the map: a centre and its height and width in degrees. The radius is half the
/// smaller side, measured on the ground.
/// </summary>
public sealed class MapSpan
{
    const double KilometersPerDegree = 111.32; // along a meridian (and along the equator)

    public MapSpan(Location center, double latitudeDegrees, double longitudeDegrees)
    {
        Center = center ?? throw new ArgumentNullException(nameof(center));
        LatitudeDegrees = Math.Min(Math.Max(latitudeDegrees, 0), 180);
        LongitudeDegrees = Math.Min(Math.Max(longitudeDegrees, 0), 360);
    }

    public Location Center { get; }

    public double LatitudeDegrees { get; }

    public double LongitudeDegrees { get; }

    public Distance Radius
    {
        get
        {
            double heightKm = LatitudeDegrees * KilometersPerDegree;
            double widthKm = LongitudeDegrees * KilometersPerDegree * Math.Cos(Center.Latitude * Math.PI / 180);
            return Distance.FromKilometers(Math.Min(heightKm, widthKm) / 2);
        }
    }

    /// <summary>The square region around <paramref name="center"/> whose sides are twice <paramref name="radius"/>.</summary>
    public static MapSpan FromCenterAndRadius(Location center, Distance radius)
    {
        ArgumentNullException.ThrowIfNull(center);
        double latitudeDegrees = 2 * radius.Kilometers / KilometersPerDegree;
        double cos = Math.Cos(center.Latitude * Math.PI / 180);
        double longitudeDegrees = cos > 1e-9 ? latitudeDegrees / cos : 360;
        return new MapSpan(center, latitudeDegrees, longitudeDegrees);
    }
}
