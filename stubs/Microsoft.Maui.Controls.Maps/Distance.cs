// Stand-in for the NuGet package Microsoft.Maui.Controls.Maps (not served here); not the package itself.
using Microsoft.Maui.Devices.Sensors;

namespace Microsoft.Maui.Maps;

/// <summary>A length on the ground.</summary>
public readonly struct Distance
{
    public Distance(double meters) => Meters = meters;

    public double Meters { get; }

    public double Kilometers => Meters / 1000;

    public static Distance FromKilometers(double kilometers) => new(kilometers * 1000);

    /// <summary>The great-circle distance between two points (Essentials' haversine formula).</summary>
    public static Distance BetweenPositions(Location position1, Location position2) =>
        FromKilometers(Location.CalculateDistance(position1, position2, DistanceUnits.Kilometers));
}
