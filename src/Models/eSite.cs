/*
 * Site ID with its latitude and longitude kept as strings rather than numbers.
 */
namespace TorroRel.Models
{
    public class eSite
    {
        public string Id { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
    }
}
