/*
 * Holds one prediction string as a settable property.
 */
namespace TorroRel.Models
{
    public class PredictionList
    {
        public string prediction { get; set; }
    }
}
