/*
 * Asynchronous site data: services and filters, closed sites, product prices, opening times with a
 * favourite price, routes through waypoints, site lookups and updates, and charge-point status.
 * Sites can be looked up by an int ID or a string ID, several at once through one ID string, or by
 * location.
 */
using Microsoft.Maui.Devices.Sensors;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRel.Models;
using TorroRel.Models.ApiResponses.Routing;
using TorroRel.Models.Sites;

namespace TorroRel.Data.APIs.Interfaces
{
    public interface  ISites_API
    {
        Task<bool> CheckNewServices(string type, string Content);

        Task<double> GetDistanceToStation(Location origin, Location target);

        Task<List<FilterItem>> GetAllServices(string type);

        Task<int[]> GetClosedSites();

        /// <summary>
        /// Returns a bare Task, so any result has to arrive some other way than a return value.
        /// </summary>
        Task GetDisturbances();

        Task<string> GetProductPrice(int station, int fuel);

        Task<List<ProductWithPrice>> GetProductWithPricesForStationID(int ID);

        Task<StationTimesAndFavProductPrice> GetTimesAndFavoritePrice(int StationID);

        Task<CalculatedRoute> GetRoute(Location StartPosition, Location TargetPosition, List<Location> Waypoints);

        Task<SiteInformation> GetSiteByID(int ID);

        /// <summary>
        /// A string overload beside GetSiteByID(int); the two differ only in casing and parameter
        /// type.
        /// </summary>
        Task<SiteInformation> GetSiteById(string id);

        Task<string> GetSiteIDs();

        Task<List<SiteInformation>> GetSites(Location location);

        /// <summary>
        /// Takes all IDs in one string, matching the string form returned by GetSiteIDs.
        /// </summary>
        Task<List<SiteInformation>> GetSitesByIDs(string Ids);

        Task<List<SiteInformation>> GetSiteUpdates();

        Task<List<ChargePoint>> GetEvseStatus(int id);
        /// <summary>
        /// Batch form of GetEvseStatus, taking a list of IDs.
        /// </summary>
        Task<List<ChargingSite>> GetEvseStatusForList(List<int> ids);
    }
}
