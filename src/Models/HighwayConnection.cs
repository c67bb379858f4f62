/*
 * One highway connection parsed from a station's delimited string; all four fields stay text,
 * including Distance.
 */
namespace TorroRel.Models
{
    public class HighwayConnection
    {
        public string HighwayNumber { get; set; }
        public string Distance { get; set; }
        
        public string ConnectionNumber { get; set; }
        public string ConnectionName { get; set; }
    }
}
