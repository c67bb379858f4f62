/*
 * Pump number and machine ID with its products and in-use and availability flags. The constructor
 * starts Products as an empty list.
 */
namespace TorroRel.Models
{
    public class PumpInfo
    {
        public int Number { get; set; }

        public int AutomatID { get; set; }

        public List<FuelInfo> Products { get; set; }

        public bool inUse { get; set; }

        public bool isAvailable { get; set; }

        public PumpInfo()
        {
            Products = new List<FuelInfo>();
        }
    }
}
