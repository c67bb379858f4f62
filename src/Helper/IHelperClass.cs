/*
 * Helper operations: nearby and next stations by location, version comparison, converting service
 * lists to a string, open-state checks, removing special characters, charge-point grouping into
 * key/value pairs, and whether a filter is set.
 */
using Microsoft.Maui.Devices.Sensors;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRel.Models;
using TorroRel.Models.Sites;

namespace TorroRel.Helper
{
    public interface IHelperClass
    {
        Task<List<SiteInformation>> GetStationsNearby(Location location, List<SiteInformation> list, Location userLocation);

        Task<SiteInformation> GetNextStation(Location location);

        /// <summary>
        /// Takes both versions as strings and answers whether the live one is newer.
        /// </summary>
        bool LiveVersionIsNewer(string liveVersion, string localVersion);

        string ServiceListToString(List<BaseService> list);

        bool isOpen(List<string> StationTimes);

        /// <summary>
        /// Overload of isOpen: one takes a list of station times, the other separate shop and
        /// station time strings.
        /// </summary>
        bool isOpen(string shopTimes, string stationTimes);


        string RemoveSpecialCharacters(string str);

        Task<List<CustomKeyValuePair>> ChargePointListToDictionary(List<ChargePoint> list);

        Task<bool> FilterIsSet();
    }
}
