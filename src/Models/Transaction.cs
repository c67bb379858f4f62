/*
 * Plain record of one transaction: time, mileage, station, product, unit price, Value with its
 * unit text, total, and the pump, system and receipt IDs. It holds no logic of its own.
 */
namespace TorroRel.Models
{
    public class Transaction
    {
        public int ID { get; set; }

        public int Mileage { get; set; }

        public DateTime TimeOfTransaction { get; set; }

        public string StationName { get; set; }

        public string Product { get; set; }

        public double ProductPrice { get; set; }

        public double Value { get; set; }

        public string UnitDescription { get; set; }

        public double Total { get; set; }

        public int PumpID { get; set; }

        public int SystemID { get; set; }

        public int ReceiptID { get; set; }

        public string Information { get; set; }
    }
}
