/*
 * Transaction request body with station, pump, product, card number, PIN and mileage as text. The
 * nested postPay block carries amount, quantity and unit price. Newtonsoft writes the lower-case
 * names as they are by default.
 */
namespace TorroRel.Models
{
    using Newtonsoft.Json;

    public class TransactionRequest
    {
        public int stationID { get; set; }

        public int pumpID { get; set; }

        public int productID { get; set; }

        public ulong cardNumber { get; set; }

        public int pin { get; set; }

        public string mileage { get; set; }

        public string additionalInformation { get; set; }

        public TransactionRestePostPayBody postPay { get; set; }
    }

    public class TransactionRestePostPayBody
    {
        public double amount { get; set; }

        public double quantity { get; set; }

        public double unitPrice { get; set; }
    }
}
