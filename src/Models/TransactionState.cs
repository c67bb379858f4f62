/*
 * Snapshot of a transaction: status and error codes with a description, station, pump and fuel
 * IDs, value, amount, price per liter, mileage and last update time. Mileage is an int here but a
 * string in TransactionRequest.
 */
namespace TorroRel.Models
{
    using Newtonsoft.Json;

    public class TransactionState
    {
        public string transactionID { get; set; }

        public ulong cardNumber { get; set; }

        public int statusCode { get; set; }

        public int errorCode { get; set; }

        public string errorDescription { get; set; }

        public int stationID { get; set; }

        public int pumpID { get; set; }

        public int fuelID { get; set; }

        public double value { get; set; }

        public double amount { get; set; }

        public double pricePerLiter { get; set; }

        public int mileage { get; set; }

        public string additionalInformation { get; set; }

        public DateTime lastUpdate { get; set; }
    }
}
