/*
 * Carries a route's endpoints, waypoints, distance, duration and polyline text, and turns the
 * coordinates into a Google Maps directions link. The constructor creates only Waypoints, so
 * Origin and Destination must be set before GoogleMapsKey is read.
 */
namespace TorroRel.Helper
{
    using Microsoft.Maui.Devices.Sensors;

    public class CustomRoute
    {
        public List<Location> Waypoints { get; set; }

        public string Distance { get; set; }

        public string Duration { get; set; }

        public Location Origin { get; set; }

        public Location Destination { get; set; }

        public string Polylines { get; set; }

        public CustomRoute()
        {
            Waypoints = new List<Location>();
        }

        public string GoogleMapsKey
        {
            get
            {
                string? waypointsString = string.Empty;
                if (Waypoints.Count > 0)
                {
                    waypointsString = "&waypoints=";
                    foreach (Location waypoint in Waypoints)
                    {
                        // ToString follows the current culture, so a German setting yields "48,1".
                        // The comma is swapped for a dot so the link always gets "48.1".
                        waypointsString += $"{waypoint.Latitude.ToString().Replace(",", ".")},{waypoint.Longitude.ToString().Replace(",", ".")}|";
                    }
                    // Drops the separator after the last waypoint, so two stops give
                    // "&waypoints=a,b|c,d".
                    waypointsString = waypointsString.TrimEnd('|');
                }

                return $"https://www.google.com/maps/dir/?api=1&origin=" +
                       $"{Origin.Latitude.ToString().Replace(",", ".")},{Origin.Longitude.ToString().Replace(",", ".")}" +
                       $"&destination=" +
                       $"{Destination.Latitude.ToString().Replace(",", ".")},{Destination.Longitude.ToString().Replace(",", ".")}" +
                       $"{waypointsString}";
            }
        }
    }
}
