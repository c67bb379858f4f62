namespace TorroRel.Helper
{
    /// <summary>
    /// Great-circle distance in kilometres between two points given as latitude 1, latitude 2,
    /// longitude 1, longitude 2.
    /// </summary>
    public static class DistanceCalculator
    {
        const double EarthRadiusKm = 6371.0;

        /// <summary>
        /// Arguments are both latitudes, then both longitudes, all in degrees. One degree of
        /// latitude along a meridian comes to about 111.19 km.
        /// </summary>
        public static double DistanceCalc(double lat1, double lat2, double lon1, double lon2)
        {
            double dLat = ToRadians(lat2 - lat1);
            double dLon = ToRadians(lon2 - lon1);
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(ToRadians(lat1)) * Math.Cos(ToRadians(lat2)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return EarthRadiusKm * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        static double ToRadians(double degrees) => degrees * Math.PI / 180;
    }
}
