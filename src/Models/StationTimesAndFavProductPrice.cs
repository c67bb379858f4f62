/*
 * Pairs a product price string with a list of opening-time strings.
 */
namespace TorroRel.Models
{
    using Newtonsoft.Json;

    public class StationTimesAndFavProductPrice
    {
        public string ProductPrice { get; set; }

        public List<string> OpeningTimes { get; set; }
    }
}
