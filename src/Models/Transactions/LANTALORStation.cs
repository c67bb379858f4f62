/*
 * Station data nested as station, then pumps, then fuels and transaction details, along with
 * address, coordinates and charge points. Station and pump ToString return only their IDs. None of
 * the list properties is created here, so pumps, fuels and chargePoints stay null until assigned.
 * GeoCoordinates is also used by CalculatedRoute for its endpoints and waypoints.
 */
namespace TorroRel.Models.Transactions
{
    public class LANTALORStation
    {
        public int stationID { get; set; }
        public double distance { get; set; }
        public string name { get; set; }
        public Adress adress { get; set; }
        public GeoCoordinates geoCoordinates { get; set; }
        public List<LANTALORPump> pumps { get; set; }
        public List<ChargePoint> chargePoints { get; set; }
        public TerminalType terminalType { get; set; }
        public bool needPrePIN { get; set; }
        public string VUNR { get; set; }

        public bool isLocked { get;set; }

        public override string ToString()
        {
            return stationID.ToString();
        }

        /// <summary>
        /// A plain settable property here, unlike the computed LogoPath in the site models.
        /// </summary>
        public string LogoPath { get; set; }
    }

    public class LANTALORPump
    {
        public int pumpID { get; set; }

        public List<Fuel> fuels { get; set; }

        /// <summary>
        /// Fueling result with an end timestamp, hose and process index as text, plus goods group,
        /// amount, currency, quantity, unit and unit price.
        /// </summary>
        public TransactionDetails transactionDetails { get; set; }

        /// <summary>
        /// Free text. No set of allowed values is fixed in this code.
        /// </summary>
        public string mode { get; set; }  

        public override string ToString()
        {
            return pumpID.ToString();
        }
    }

    public class Fuel
    {
        public bool isValid { get; set; }

        public int fuelID { get; set; }

        public string name { get; set; }

        public double lastKnownPrice { get; set; }

        public DateTime lastPriceUpdate { get; set; }
    }

    public class Adress
    {
        public string city { get; set; }

        public int zip { get; set; }

        public string street { get; set; }
    }

    public class GeoCoordinates
    {
        public double latitude { get; set; }

        public double longitude { get; set; }
    }

    public class TransactionDetails
    {
        public string timestampEndOfFueling { get; set; }

        public string hoseNumber { get; set; }

        public string indexOfFuelingProcess { get; set; }

        public string goodsGroupClearText { get; set; }

        public int goodsGroupCode { get; set; }

        public double amount { get; set; }

        public string currency { get; set; }

        public double quantity { get; set; }

        public string unitOfMeasure { get; set; }

        public double unitPrice { get; set; }
    }
}
