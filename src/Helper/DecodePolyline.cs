using Microsoft.Maui.Devices.Sensors;

namespace TorroRel.Helper
{
    /// <summary>
    /// Decodes a route's Google-encoded polyline into its points.
    /// </summary>
    public static class DecodePolyline
    {
        /// <summary>
        /// Lazy; null or empty input yields no points.
        /// </summary>
        public static IEnumerable<Location> DecodePolylinePoints(string encodedPoints)
        {
            if (string.IsNullOrEmpty(encodedPoints))
                yield break;

            int index = 0, lat = 0, lng = 0;
            while (index < encodedPoints.Length)
            {
                lat += NextValue(encodedPoints, ref index);
                lng += NextValue(encodedPoints, ref index);
                // lat and lng are running sums of deltas in units of 1e-5 degrees; a sum of
                // 3850000 gives 38.5.
                yield return new Location(lat / 1E5, lng / 1E5);
            }
        }

        static int NextValue(string encoded, ref int index)
        {
            int result = 0, shift = 0, b;
            do
            {
                b = encoded[index++] - 63;
                result |= (b & 0x1f) << shift;
                shift += 5;
            } while (b >= 0x20 && index < encoded.Length);
            // The low bit is the sign: a result of 3 gives -2, and 4 gives 2.
            return (result & 1) != 0 ? ~(result >> 1) : result >> 1;
        }
    }
}
