/*
 * A station entry that serves at once as a SQLite row keyed by StationID, a JSON model and a
 * bindable view model. Location, the ZIP-plus-city line and the logo URL are derived from stored
 * fields. The favourite product price string is split into a main part and a final digit for
 * display. Highway connections are parsed from one delimited string each time they are read.
 */
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Devices.Sensors;
using Newtonsoft.Json;
using SQLite;
using TorroRel.ViewModels;

namespace TorroRel.Models;

public class GasStationSmall : BaseViewModel
{
    bool _isFav;

    [JsonIgnore]
    string _FavouritProductPrice,
        _PriceRaw,
        _PriceDetailed;

    [JsonIgnore]
    bool _fetchedPrices;

    [PrimaryKey] public int StationID { get; set; }

    public string Information { get; set; }
    public int CompanyID { get; set; }
    public string Name { get; set; }
    public string Street { get; set; }
    public string City { get; set; }
    public string ZIP { get; set; }
    /// <summary>
    /// ZIP and City separated by one space, for example 12345 Town; a null part becomes empty and
    /// leaves a lone space.
    /// </summary>
    public string CityWithZIP { get { return ZIP + " " + City; } }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public string LogoPath { get { return $"https://www.fuelcard-portal.example/Images/Companys/{CompanyID}/logo.png"; } }
    public bool isOpen { get; set; }
    public double Distance { get; set; }
    public double RawDistance { get; set; }
    public bool IsCheepest { get; set; }
    public bool isFav { get { return _isFav; } set { _isFav = value; OnPropertyChanged("isFav"); } }


    public DateTime LastUpdate { get; set; }

    [JsonIgnore]
    public string FavouritProductPrice
    {
        get { return _FavouritProductPrice; }
        // Null, whitespace or "0.000" sets PriceRaw to 0.00 and PriceDetailed to 0. Otherwise the
        // first four characters go to PriceRaw and the fifth to PriceDetailed, so 1.789 gives 1.78
        // and 9. A non-empty value shorter than five characters makes Substring throw.
        set
        {
            _FavouritProductPrice = value;
            if (string.IsNullOrWhiteSpace(value) | value == "0.000")
            {
                PriceRaw = "0.00";
                PriceDetailed = "0";
            }
            else
            {
                PriceRaw = FavouritProductPrice.Substring(0, 4);
                PriceDetailed = FavouritProductPrice.Substring(4, 1);

            }
            OnPropertyChanged("FavouritProductPrice");
        }
    }

    /// <summary>
    /// Entries are separated by # and each holds four ;-separated fields: highway number, distance,
    /// connection number and connection name.
    /// </summary>
    [JsonIgnore]
    public string HighwayConnectionsString{ get; set; } = "";

    [JsonIgnore]
    public string PriceRaw { get { return _PriceRaw; } set { _PriceRaw = value; OnPropertyChanged("PriceRaw"); } }
    [JsonIgnore]
    public string PriceDetailed { get { return _PriceDetailed; } set { _PriceDetailed = value; OnPropertyChanged("PriceDetailed"); } }

    [JsonIgnore]
    public bool fetchedPrices { get { return _fetchedPrices; } set { _fetchedPrices = value; OnPropertyChanged("fetchedPrices"); } }

    /// <summary>
    /// A new Location is built on each read; Ignore keeps it out of the SQLite table.
    /// </summary>
    [Ignore]
    [JsonIgnore]
    public Location position { get { return new(Latitude, Longitude); } }

    [Ignore]
    [JsonIgnore]
    public List<HighwayConnection> HighwayConnections 
    {
        // Outer # marks are trimmed before the split, so #A1;2 km;5;North# gives one connection
        // with A1, 2 km, 5 and North. An entry with fewer than four fields throws
        // IndexOutOfRangeException.
        get {

            List<HighwayConnection> result = new List<HighwayConnection>();
            if (!string.IsNullOrWhiteSpace(HighwayConnectionsString))
            {
                string[] connections = HighwayConnectionsString.Trim('#').Split(['#']);
                foreach (var c in connections)
                {
                    var values = c.Split(';');
                    var connection = new HighwayConnection{HighwayNumber = values[0], Distance=values[1], ConnectionNumber=values[2], ConnectionName=values[3] };
                    result.Add(connection);
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Parses the whole string on each read just to count the entries, so the same parse rules
    /// apply here.
    /// </summary>
    public bool hasHighwayConnection { get { return HighwayConnections.Count > 0; } }



}   
