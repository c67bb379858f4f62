/*
 * Compact station model used both as a SQLite row keyed by StationID and as a bindable object.
 * Besides address and coordinates it holds distance, favourite and price state, and it parses
 * HighwayConnectionsString into structured entries on demand. Setting FavouritProductPrice fills
 * PriceRaw and PriceDetailed, whose setters signal their own changes before the price itself is
 * signalled.
 */
namespace TorroRel.Models
{
    using Microsoft.Maui.Devices.Sensors;
    using Newtonsoft.Json;
    using SQLite;
    using TorroRel.Helper;
    using TorroRel.ViewModels;

    public class SiteSmall : BaseViewModel
    {
        private bool _isFav = false;

        [JsonIgnore]
        [Ignore]
        public Location position
        {
            // Built fresh from Latitude and Longitude on each read. The two attributes keep it out
            // of JSON and out of the SQLite columns.
            get => new Location(Latitude, Longitude);
        }

        [PrimaryKey]
        public int StationID { get; set; }

        public string Information { get; set; }

        public int CompanyID { get; set; }

        public string Name { get; set; }

        public string Street { get; set; }

        public string City { get; set; }

        public string ZIP { get; set; }

        public string CityWithZIP => this.ZIP + " " + this.City;

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        /// <summary>
        /// Built from Data.Const.Logo_Host and the company ID, so all sites of one company share
        /// one logo path.
        /// </summary>
        public string LogoPath => $"{Data.Const.Logo_Host}/Images/Companys/{this.CompanyID}/logo.png";

        public bool isOpen { get; set; }

        public double Distance { get; set; }

        public double RawDistance { get; set; }

        public bool IsCheepest { get; set; }

        /// <summary>
        /// This setter and the price setters below signal on every assignment, even when the value
        /// is unchanged.
        /// </summary>
        public bool isFav
        {
            get => _isFav;
            set
            {
                _isFav = value;
                OnPropertyChanged(nameof(isFav));
            }
        }

        public DateTime LastUpdate { get; set; }

        public string HighwayConnectionsString { get; set; } = "";

        [JsonIgnore]
        private string _FavouritProductPrice;

        [JsonIgnore]
        private string _PriceRaw;

        [JsonIgnore]
        private string _PriceDetailed;

        [JsonIgnore]
        private bool _fetchedPrices = false;

        /// <summary>
        /// Parsed from HighwayConnectionsString on every read. Entries are separated by '#' and
        /// fields by ';', in the order highway, distance, connection number and name. Leading and
        /// trailing '#' are trimmed first. An empty or whitespace string gives an empty list. An
        /// entry with fewer than four fields throws IndexOutOfRangeException.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public List<HighwayConnection> HighwayConnections
        {
            get
            {
                List<HighwayConnection> list = new List<HighwayConnection>();
                if (!string.IsNullOrWhiteSpace(this.HighwayConnectionsString))
                {
                    // Split keeps empty entries, so an inner "##" produces an empty entry.
                    // Example: "#A1;3;12;North#A2;5;7;South#" trims to two entries and gives two
                    // connections.
                    string[] connections = this.HighwayConnectionsString.Trim('#').Split('#', StringSplitOptions.None);
                    for (int i = 0; i < connections.Length; i++)
                    {
                        string[] values = connections[i].Split(';');
                        HighwayConnection highwayConnection = new HighwayConnection();
                        highwayConnection.HighwayNumber = values[0];
                        highwayConnection.Distance = values[1];
                        highwayConnection.ConnectionNumber = values[2];
                        highwayConnection.ConnectionName = values[3];
                        list.Add(highwayConnection);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Parses the whole string on every read just to count the entries.
        /// </summary>
        public bool hasHighwayConnection => HighwayConnections.Count > 0;

        [JsonIgnore]
        public string FavouritProductPrice
        {
            get => _FavouritProductPrice;
            set
            {
                _FavouritProductPrice = value;
                // Both sides of the non-short-circuit | are evaluated, and comparing a null value
                // with "0.000" is still allowed. An empty or whitespace value, or exactly "0.000",
                // shows as "0.00" and "0".
                if (string.IsNullOrWhiteSpace(value) | value == "0.000")
                {
                    this.PriceRaw = "0.00";
                    this.PriceDetailed = "0";
                }
                else
                {
                    // Otherwise the first four characters and the fifth are taken: "1.789" gives
                    // "1.78" and "9". Any other price therefore needs at least five characters.
                    this.PriceRaw = FavouritProductPrice.Substring(0, 4);
                    this.PriceDetailed = FavouritProductPrice.Substring(4, 1);
                }

                // Raised after PriceRaw and PriceDetailed, whose setters have already signalled
                // their own changes.
                OnPropertyChanged("FavouritProductPrice");
            }
        }

        [JsonIgnore]
        public string PriceRaw
        {
            get => _PriceRaw;
            set
            {
                _PriceRaw = value;
                OnPropertyChanged(nameof(PriceRaw));
            }
        }

        [JsonIgnore]
        public string PriceDetailed
        {
            get => _PriceDetailed;
            set
            {
                _PriceDetailed = value;
                OnPropertyChanged(nameof(PriceDetailed));
            }
        }

        [JsonIgnore]
        public bool fetchedPrices
        {
            get => _fetchedPrices;
            set
            {
                _fetchedPrices = value;
                OnPropertyChanged(nameof(fetchedPrices));
            }
        }
    }
}
