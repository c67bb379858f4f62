/*
 * Request body for stations within a radius of a coordinate for a given card. structureFilter
 * defaults to 1.
 */
namespace TorroRel.Models
{
    using Newtonsoft.Json;

    public class StationsNearbyRequest
    {
        public ulong cardNumber { get; set; }

        public double latitude { get; set; }

        public double longitude { get; set; }

        public int radius { get; set; }

        public int structureFilter { get; set; } = 1;
    }
}
