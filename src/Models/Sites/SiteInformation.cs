/*
 * Stored in SQLite with StationID as a unique primary key. The list and computed properties marked
 * Ignore stay out of the table. HighwayConnections is rebuilt from HighwayConnectionsString on
 * every read.
 */
namespace TorroRel.Models.Sites
{
    using SQLite;

    /// <summary>
    /// Beschreibt eine Tankstelle/Ladestation mit allen verfügbaren Informationen.
    /// </summary>
    public class SiteInformation
    {
        [PrimaryKey, Unique]
        public int StationID { get; set; } = 0;

        public string StationNumber { get; set; } = string.Empty;

        public int CompanyID { get; set; } = 0;

        public string Information { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        public string Street { get; set; } = string.Empty;

        public string Zip { get; set; } = string.Empty;

        public string City { get; set; } = string.Empty;

        public string Country { get; set; } = string.Empty;

        /// <summary>
        /// Joins Zip and City with a space, so an empty part leaves a leading or trailing space.
        /// </summary>
        public string CityWithZIP => Zip + " " + City;

        public string PhoneNumber { get; set; } = string.Empty;

        public string Website { get; set; } = string.Empty;

        public string HighwayConnectionsString { get; set; } = string.Empty;

        [Ignore]
        public List<HighwayConnection>? HighwayConnections
        {
            get
            {
                List<HighwayConnection> listOfHighwayConnections = new List<HighwayConnection>();

                // Unlike SiteSmall, an empty or whitespace string gives null here, not an empty
                // list, so callers must check for null.
                if (string.IsNullOrWhiteSpace(HighwayConnectionsString))
                {
                    return null;
                }

                // Leading and trailing '#' are trimmed before splitting, so
                // "A1;3;12;North#A2;5;7;South" gives two entries.
                string[] connectionSplits = HighwayConnectionsString.Trim('#').Split('#');
                
                foreach (string possibleHighwayConnection in connectionSplits)
                {
                    // An entry with fewer than four ';' fields throws inside the try and is
                    // skipped, so "A1;3#A2;5;7;South" gives one connection. Fields after the
                    // fourth are ignored.
                    try
                    {
                        listOfHighwayConnections.Add(new HighwayConnection()
                        {
                            HighwayNumber = possibleHighwayConnection.Split(';')[0],
                            Distance = possibleHighwayConnection.Split(';')[1],
                            ConnectionNumber = possibleHighwayConnection.Split(';')[2],
                            ConnectionName = possibleHighwayConnection.Split(';')[3],
                        });
                    }
                    catch (Exception)
                    {
                    }
                }

                return listOfHighwayConnections;
            }
        }

        /// <summary>
        /// Opening times are single strings here, unlike the string lists in Site.
        /// </summary>
        public string ShopTimes { get; set; } = string.Empty;

        public string StationTimes { get; set; } = string.Empty;

        public string ServicesString { get; set; } = string.Empty;

        /// <summary>
        /// These list properties are nullable but start as empty lists. Ignore keeps them out of
        /// the table.
        /// </summary>
        [Ignore]
        public List<Product>? ListOfProducts { get; set; } = new List<Product>();

        public string ProductsString { get; set; } = string.Empty;

        [Ignore]
        public List<Service>? ListOfServices { get; set; } = new List<Service>();

        [Ignore]
        public List<Payment>? ListOfPayments { get; set; } = new List<Payment>();

        public string PaymentsString { get; set; } = string.Empty;

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        /// <summary>
        /// Uses the same logo path scheme as SiteSmall: Data.Const.Logo_Host, then a folder named
        /// by the company ID.
        /// </summary>
        public string LogoPath => $"{Data.Const.Logo_Host}/Images/Companys/{CompanyID}/logo.png";

        [Ignore]
        public List<ChargePoint>? ChargePoints { get; set; } = new List<ChargePoint>();

        /// <summary>
        ///  Beschreibt das Maximale Übertragungslimit in kW.
        /// </summary>
        public int MaxChargingPower { get; set; }

        /// <summary>
        /// Held as text here, unlike the DateTime LastUpdate in SiteSmall.
        /// </summary>
        public string LastUpdate { get; set; }

        [Ignore]
        public string FavouritProductPrice { get; set; }

        [Ignore]
        public string PlugImageSource { get; set; }

        [Ignore]
        public string EvseStatus { get; set; }

        public bool IsOpen
        {
            get => CheckIfOpen();
        }

        /// <summary>
        /// Die Distanz von der aktuellen Position des nutzers zu dieser Station.
        /// </summary>
        public double DistanceToUser { get; set; }

        /// <summary>
        /// Die Distanz zur geplanten Station. 
        /// </summary>
        public double DistanceToTarget { get; set; }

        private bool CheckIfOpen()
        {
            return true;
        }

        public override string ToString()
        {
            // Shows the name and station number, for example "Main Road (1234)".
            return $"{Name} ({StationNumber})";
        }
    }
}
