/*
 * Keeps an in-memory list of stations loaded from the local database and answers map, favourite
 * and single-site queries from it, switching to direct server queries while a background import
 * runs. Init starts that background work without waiting for it: first the service, fuel and
 * payment catalogues are refreshed along with their icons, then missing site IDs are imported,
 * updates applied and closed sites deleted, and finally the in-memory list is reloaded. The shared
 * state is the importOngoing flag, which CheckForUpdates sets and resets, plus _siteCollection and
 * _sitesOnMap. GetSitesNearLocation fills _sitesOnMap, which CheckForTNDpaySitesNearby and
 * GetMaxDistancefromListOfSites then read. Import progress reaches listeners through the public
 * Action callbacks.
 */
using TorroRel.Data;
using System.Net.Http;
using TorroRel.Models;
using TorroRel.Helper;
using TorroRel.Data.APIs;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Models.Sites;
using TorroRel.Services.Interfaces;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Storage;

namespace TorroRel.Services
{
    public class SiteService : ISiteService
    {
        /// <summary>
        /// Holds the StationIDs of every stored site whose payment list contains payment ID 21. The
        /// whole list is replaced only when an import loop ends, and that step is skipped in
        /// e-mobility mode.
        /// </summary>
        public List<int> LANTALORPaySitesIDs { get; set; }
        public Action onImportIsRunning { get; set; }
        /// <summary>
        /// Invoked when the server is unreachable, when the import loop runs out of IDs, and again
        /// in the finally block of CheckForUpdates, so a listener can receive it more than once in
        /// one run.
        /// </summary>
        public Action onImportIsFinish { get; set; }
        public Action LANTALORPaySiteIsNearby;
        /// <summary>
        /// Receives the number of sites the database reports as missing, once the fresh ID list has
        /// been stored and before any batch is imported.
        /// </summary>
        public Action<int> onTotalSitesCount;
        public Action onNoIntenetConnection;
        private ICustomLogger _logger;
        private IHelperClass _helper;
        private ISystemService _system;
        private IHttpClientFactory _clientFactory;
        private readonly ISites_API _sites_API;
        private readonly IDatabase _database;

        /// <summary>
        /// Stays null until Init has loaded it, so GetSiteById and GetFavoriteSites need Init to
        /// have completed whenever no import is running.
        /// </summary>
        private List<SiteInformation> _siteCollection;
        /// <summary>
        /// Holds at most 30 sites from the last GetSitesNearLocation call and stays null until that
        /// first call.
        /// </summary>
        private List<SiteInformation> _sitesOnMap;

        /// <summary>
        /// These filter selections are reloaded from the database by LoadService before each local
        /// radius query.
        /// </summary>
        private List<Service> ListOfServices;
        private List<Product> ListOfFuel;
        private List<Payment> ListOfPayments;
        /// <summary>
        /// This single client is shared by every icon download, while CheckSiteImage creates its
        /// own client from the factory on each call.
        /// </summary>
        private readonly HttpClient client;
        /// <summary>
        /// True only from the successful server check in CheckForUpdates until its finally block
        /// runs.
        /// </summary>
        private bool importOngoing = false;
        public SiteService(IRepositoryFactory _repositoryFactory,
                           ICustomLogger _logger,
                           IHelperClass _helper,
                           ISystemService _system,
                           IHttpClientFactory _clientFactory)
        {
            this._logger = _logger;
            this._helper = _helper;
            this._system = _system;
            this._clientFactory = _clientFactory;
            _sites_API = _repositoryFactory.Sites_Api;
            _database = _repositoryFactory.Database;

            ListOfServices = new List<Service>();
            ListOfFuel = new List<Product>();
            ListOfPayments = new List<Payment>();

            this.client = new HttpClient();
            LANTALORPaySitesIDs = new List<int>();
        }



        /// <summary>
        /// The Task.Run is not awaited, so Init returns as soon as the local site list is loaded.
        /// Inside it, the catalogue refresh finishes before the site import begins, so the imported
        /// sites are stored after their service and payment tables are current.
        /// </summary>
        public async Task Init()
        {
            Task.Run(async () =>
            {
                await CheckForServiceUpdates();
                CheckForUpdates().IgnoreAwait();
            }).IgnoreAwait();

            _siteCollection = await _database.GetListOfSites();
        }

        public async Task<List<SiteInformation>> GetFavoriteSites()
        {
            var favoritSites = new List<SiteInformation>();
            // FavouritSites holds station IDs, and an empty list returns an empty result without
            // touching the API or memory.
            var ids = UserSettings.FavouritSites;
            if (ids.Count > 0)
            {
                foreach (var siteId in ids)
                {
                    // While an import runs, the local table may be incomplete, so each favourite
                    // is fetched from the server one by one; otherwise it is looked up in memory,
                    // and an ID with no matching site (e.g. a closed one) is skipped.
                    if (importOngoing)
                    {
                        var site = await _sites_API.GetSiteByID(siteId);
                        if (site != null)
                            favoritSites.Add(site);
                    }
                    else
                    {
                        // Find returns the first site with a matching StationID, or null when
                        // there is none.
                        var site = _siteCollection.Find(x => x.StationID == siteId);
                        if (site != null)
                            favoritSites.Add(site);
                    }
                }
            }

            return favoritSites;
        }

        public async Task<List<SiteInformation>> GetSitesNearLocation(Location userLocation, Location targetLocation)
        {
            List<SiteInformation> sitesFromDB;
            // During an import the server result for targetLocation is used as is: the user's
            // service, fuel and payment selections are not applied, and no distances are computed
            // here.
            if (importOngoing) //Get Data from Server
            {
                sitesFromDB = await _sites_API.GetSites(targetLocation);
            }
            else //Get Data from local Db
            {
                sitesFromDB = await GetSitesInRadiusFromLocalDB(userLocation, targetLocation);
            }
            // Local results arrive sorted by distance to the target, so this keeps the 30 nearest;
            // server results are cut in the order the API returns them.
            _sitesOnMap = sitesFromDB.Take(30).ToList();

            return _sitesOnMap;
        }
       
        public async Task<SiteInformation> GetSiteById(int id)
        {
            if (importOngoing) //Get Data from Server
            {
                return await _sites_API.GetSiteByID(id);
            }

            return _siteCollection.Find(x => x.StationID == id);
        }

        public async Task<List<ChargePoint>> GetEvseStatus(int id)
        {
            return await _sites_API.GetEvseStatus(id);
        }

        public async Task<string> GetFavoritProductPrice(int id)
        {
            // Asks the API for the price of the product stored as the user's favourite, which is
            // returned as a string.
            return await _sites_API.GetProductPrice(id, UserSettings.FavoriteProduct.ID);
        }

        public void UpdateSiteFavoriteStatus(int id)
        {
            // Toggles the setting: an ID already in the favourites is removed, otherwise it is
            // added.
            var isInList = UserSettings.FavouritSites.Contains(id);

            if (isInList)
                UserSettings.RemoveFavoritStation(id);
            else
                UserSettings.AddFavoritStation(id);
        }


        /// <summary>
        /// Returns true only when a cached map site whose PaymentsString contains "21" has a stored
        /// DistanceToUser strictly between 0 and 0.1, in the units of DistanceCalc. userLocation is
        /// only checked for null; the distances themselves were set by an earlier local query.
        /// </summary>
        public async Task<bool> CheckForTNDpaySitesNearby(Location userLocation)
        {
            return await Task.Run(() =>
            {
                if (UserSettings.IsEmobility)
                    return false;

                if (userLocation == null || _sitesOnMap == null)
                    return false;

                var lantalorPayResult =  _sitesOnMap.Where(x => x.PaymentsString.Contains("21"));

                if (lantalorPayResult == null)
                    return false;

                var resultWithinRadius = lantalorPayResult.Any(x => x.DistanceToUser > 0 && x.DistanceToUser < 0.1);
                
                if (resultWithinRadius)
                    return true;

                return false;
            });
        }

        public async Task CheckForUpdates()
        {
            // When offline both callbacks fire and importOngoing is never set, so reads keep using
            // the in-memory list.
            if (!await _system.ServerIsAvailable())
            {
                onNoIntenetConnection?.Invoke();
                onImportIsFinish?.Invoke();
                return;
            }

            // importOngoing switches the read methods to server queries until CheckForSiteUpdates
            // completes; if it throws, the flag is still reset and the finish callback fires.
            importOngoing = true;
            onImportIsRunning?.Invoke();

            try
            {
                await CheckForSiteUpdates();
            }
            finally
            {
                importOngoing = false;
                onImportIsFinish?.Invoke();
            }

        }

        private async Task CheckForSiteUpdates()
        {
            var IdsFromAPI = await _sites_API.GetSiteIDs();
            // The API returns one ;-separated string. The trailing ; is trimmed first so the split
            // yields no empty last entry: "4;9;12;" gives "4", "9" and "12".
            List<string> splitIDsFromApi = IdsFromAPI.TrimEnd(';').Split(';').ToList();

            // The database's answer to storing the ID list decides whether the batch import runs
            // at all.
            bool IdsFetched = await _database.InsertSiteIDs(splitIDsFromApi);

            var count = await _database.CountMissingSites();
            onTotalSitesCount?.Invoke(count);

            
            
            if (IdsFetched)
            {
                bool keepImporting = true;
                string importedIds = null;
                // Each pass asks the database for the next batch of IDs still missing and imports
                // it; the loop ends when no IDs are left, or when the last pass left the same batch
                // missing (the server did not return those sites), then applies updates and
                // closures.
                while (keepImporting)
                {
                    var ids = await _database.GetSiteIDsToImport();
                    // ids is a whole batch string, so comparing it with the previous batch catches
                    // a batch that the last pass failed to import.
                    if(String.IsNullOrWhiteSpace(ids) || ids == importedIds)
                    {
                        await CheckSiteUpdates();
                        onImportIsFinish?.Invoke();
                        if (UserSettings.IsEmobility)
                            break;

                        // Only reached outside e-mobility mode, after updates and closures have
                        // been applied.
                        await AddLANTALORPaySitesToUserSettings();
                        break;
                    }

                    var sites = await _sites_API.GetSitesByIDs(ids);
                    await _database.InsertOrUpdateSites(sites);
                    importedIds = ids;
                }
            }

            // The in-memory list is reloaded even when IdsFetched was false, so applied updates
            // and deletions still reach the read methods.
            _siteCollection = await _database.GetListOfSites();
        }

        /// <summary>
        /// Each round stores a batch of site updates and deletes the sites the API reports as
        /// closed. Rounds repeat until InsertOrUpdateSites reports that updating is finished, and
        /// the local time of that moment is saved as LastStationUpdate.
        /// </summary>
        private async Task<bool> CheckSiteUpdates()
        {
            bool isLoading = true;
            while(isLoading)
            {
                var updates = await _sites_API.GetSiteUpdates();
                bool updateFinished = await _database.InsertOrUpdateSites(updates);

                var closedStations = await _sites_API.GetClosedSites();
                if (closedStations != null)
                    await _database.DeleteSitesByIDs(closedStations);



                if (updateFinished)
                {
                    UserSettings.LastStationUpdate = DateTime.Now;
                    isLoading = false;
                }
            }
            
            return true;
        }

        private async Task AddLANTALORPaySitesToUserSettings()
        {
            var result = await _database.GetListOfSites();


            // Scans the full stored list rather than _siteCollection, which is reloaded only after
            // this step.
            var sitesWithLANTALOR = result.Where(x => x.ListOfPayments.Any(b => b.ID == 21));

            var siteIDs = new List<int>();
            foreach (var site in sitesWithLANTALOR)
            {
                siteIDs.Add(site.StationID);
            }

            LANTALORPaySitesIDs = siteIDs;
        }

        /// <summary>
        /// Handles services, fuels (products) and payments in turn. For each catalogue, the stored
        /// entries are serialized and sent to CheckNewServices, and only a true answer triggers
        /// downloading the full list and replacing the table. Icon downloads are collected and
        /// awaited after the catch, so an exception in a later catalogue is logged and not
        /// rethrown, while downloads already started still finish before the method returns.
        /// </summary>
        public async Task CheckForServiceUpdates()
        {
            var downloadTasks = new List<Task>();
            try
            {
                var path = FileSystem.AppDataDirectory;

                var ExistingServices = await _database.GetListOfServices();
                // The entries are copied into a List<BaseService> so that one helper can serialize
                // services, products and payments alike.
                var historicalServices = new List<BaseService>(ExistingServices.Count);
                historicalServices.AddRange(ExistingServices);

                var newServices = await _sites_API.CheckNewServices("service", _helper.ServiceListToString(historicalServices));

                if (newServices)
                {
                    var availableServices = (await _sites_API.GetAllServices("services")).ToList();

                    var serviceList = new List<Service>();
                    foreach (var item in availableServices.Where(x => x.ID < 31 || x.ID > 38)) // <- this are Fuel options
                    {
                        // Replacing the table rebuilds each entry with isSelected false, so
                        // earlier service selections are reset.
                        serviceList.Add(new Service()
                        {
                            ID = item.ID,
                            Name = item.Name,
                            isSelected = false,
                            Order = item.Order
                        });

                        // Each download saves service{id}.png plus a dark variant; see
                        // DownloadIcons for the paths.
                        downloadTasks.Add(Task.Run(async () => await DownloadIcons(this.client, "Service", item.ID)));
                    }

                    await _database.ReplaceServiceTable(serviceList);
                }

                var ExistingProducts = await _database.GetListOfProducts();

                var historicalProducts = new List<BaseService>(ExistingProducts.Count);
                historicalProducts.AddRange(ExistingProducts);

                var newFuel = await _sites_API.CheckNewServices("fuel", _helper.ServiceListToString(historicalProducts));
                if (newFuel)
                {
                    var availableFuels = (await _sites_API.GetAllServices("products")).ToList();

                    var fuelList = new List<Product>();
                    foreach (var item in availableFuels)
                    {
                        var product = new Product()
                        {
                            ID = item.ID,
                            Name = item.Name,
                            isSelected = false,
                            Order = item.Order
                        };

                        // Plug icons are fetched only in e-mobility mode. IconPath points to the
                        // light file whether or not its download succeeds.
                        if(UserSettings.IsEmobility)
                        {
                            downloadTasks.Add(Task.Run(async () => await DownloadIcons(this.client, "plug", item.ID)));
                            product.IconPath = Path.Combine(path, $"plug{item.ID}.png");
                        }
 
                        fuelList.Add(product);
                    }

                    await _database.ReplaceServiceTable(fuelList);
                }

                var ExistingPayments = await _database.GetListOfPayment();

                var historicalPayments = new List<BaseService>(ExistingPayments.Count);
                historicalPayments.AddRange(ExistingPayments);

                var newPayments = await _sites_API.CheckNewServices("payment", _helper.ServiceListToString(historicalPayments));
                if (newPayments)
                {
                    var availablePayments = (await _sites_API.GetAllServices("payments")).ToList();

                    var paymentList = new List<Payment>();
                    foreach (var item in availablePayments)
                    {
                        downloadTasks.Add(Task.Run(async () => await DownloadIcons(client, "Payment", item.ID)));

                        Payment payment = new()
                        {
                            ID = item.ID,
                            Name = item.Name,
                            isSelected = false,
                            Sortierung = item.Order
                        };

                        // A payment starts out selected when its name contains exactly one of the
                        // two tested substrings; a name containing both, or neither, stays
                        // unselected.
                        if (payment.Name.Contains("Tankkarte LANTALOR") ^ payment.Name.Contains("Raiffeisen Card"))
                        {
                            payment.isSelected = true;
                        }

                        paymentList.Add(payment);
                    }

                    await _database.ReplaceServiceTable(paymentList);
                }

                path = null;
            }
            catch (Exception ex)
            {
                await _logger.LogError(ex);
            }

            // Waits for every icon download that was started, including those from catalogues
            // processed before an exception.
            await Task.WhenAll(downloadTasks);
        }

        /// <summary>
        /// Builds the local file {type lowercased}{id}.png in app data and the URL
        /// {Icon_Host}/Images/{type}s/{id}.png. For example, "Payment" and 5 give
        /// Images/Payments/5.png, saved as payment5.png. The "plug" type uses
        /// Images/Products/plug5.png instead.
        /// </summary>
        private async Task DownloadIcons(HttpClient client, string type, int id)
        {
            var path = FileSystem.AppDataDirectory;
            var basePath = Path.Combine(path, $"{type.ToLower()}{id}.png");
            var baseUrl = $"{Const.Icon_Host}/Images/{type}s/{id}.png";

            if (type == "plug")
                baseUrl = $"{Const.Icon_Host}/Images/Products/plug{id}.png";

            // Only the light file's existence is checked, so an existing light icon skips both
            // downloads.
            if (!File.Exists(basePath))
            {
                try
                {
                    var plugIcon = await client.GetByteArrayAsync(baseUrl);
                    await File.WriteAllBytesAsync(basePath, plugIcon);

                    // The dark variant inserts a d before the extension, e.g. 5.png becomes 5d.png
                    // and payment5.png becomes payment5d.png.
                    baseUrl = baseUrl.Replace(".png", "d.png");
                    basePath = basePath.Replace(".png", "d.png");

                    var plugIconDark = await client.GetByteArrayAsync(baseUrl);
                    await File.WriteAllBytesAsync(basePath, plugIconDark);
                }
                catch (Exception)
                {
                    // Any network or file error ends the download silently, leaving whatever was
                    // already written.
                    return;
                }
            }
        }

        /// <summary>
        /// Compares every pair of map sites and keeps the largest distance, so at most 30 sites
        /// give 435 pairs. An empty or one-site list returns 0. GetSitesNearLocation must have
        /// filled _sitesOnMap first.
        /// </summary>
        public Task<double> GetMaxDistancefromListOfSites()
        {
            return Task.Run(() =>
            {
                double maxDistance = 0;

                for (int i = 0; i < _sitesOnMap.Count; i++)
                {
                    for (int j = i + 1; j < _sitesOnMap.Count; j++)
                    {
                        // DistanceCalc takes both latitudes first and then both longitudes.
                        var distance = DistanceCalculator.DistanceCalc(_sitesOnMap[i].Latitude,
                                                           _sitesOnMap[j].Latitude,
                                                           _sitesOnMap[i].Longitude,
                                                           _sitesOnMap[j].Longitude);

                        if (distance > maxDistance)
                        {
                            maxDistance = distance;
                        }
                    }
                }

                return maxDistance;
            });
        }

        public async Task<List<ChargingSite>> GetEvseStatusForList(List<int> ids)
        {
            return await _sites_API.GetEvseStatusForList(ids);
        }

        /// <summary>
        /// Averages latitudes and longitudes arithmetically: (48, 16) and (50, 14) give (49, 15).
        /// </summary>
        public Location GetCenterBetweenLocations(List<Location> locations)
        {
            double centerLat = 0;
            double centerLong = 0;

            int locationCount = locations.Count;

            foreach(var location in locations)
            {
                centerLat += location.Latitude;
                centerLong += location.Longitude;
            }

            return new Location(centerLat/locationCount, centerLong/ locationCount);
        }

        /// <summary>
        /// Each selected service, fuel and payment narrows the list in turn, so a site must offer
        /// every selected item, not just one of them. In e-mobility mode it must also reach the
        /// favourite charging power. Sites within 150 of the target are kept, sorted by distance to
        /// the target.
        /// </summary>
        private async Task<List<SiteInformation>> GetSitesInRadiusFromLocalDB(Location userLocation, Location targetLocation)
        {
            // Reloading the selections here means changes the user has just made apply to this
            // query.
            await LoadService();

            // ToList copies only the list, so filtering leaves _siteCollection intact, but the
            // site objects are shared and the distances written below remain on the cached sites.
            List<SiteInformation> stationsFromDB = _siteCollection.ToList();

            // Check if any selected service is available in Site
            foreach (var item in ListOfServices.Where(x => x.isSelected))
            {
                stationsFromDB = stationsFromDB.Where(x => x.ListOfServices.Any(o => o.ID == item.ID)).ToList();
            }

            // Check if any selected fuel type is available in Site
            foreach (var item in ListOfFuel.Where(x => x.isSelected))
            {
                stationsFromDB = stationsFromDB.Where(x => x.ListOfProducts.Any(o => o.ID == item.ID)).ToList();
            }

            // Check if any selected payment option is available in Site
            foreach (var item in ListOfPayments.Where(x => x.isSelected))
            {
                stationsFromDB = stationsFromDB.Where(x => x.ListOfPayments.Any(o => o.ID == item.ID)).ToList();
            }

            if (UserSettings.IsEmobility)
            {
                stationsFromDB = stationsFromDB.Where(x => x.MaxChargingPower >= UserSettings.FavoriteCharingPower).ToList();
            }


            if (stationsFromDB.Count == 0)
                return new List<SiteInformation>();

            var sitesBetweenSpheres = new List<SiteInformation>();
            foreach (var site in stationsFromDB)
            {
                // A site whose distance calculation throws is skipped, and the other sites are
                // still processed.
                try
                {
                    var distance = DistanceCalculator.DistanceCalc(site.Latitude,
                                                       targetLocation.Latitude,
                                                       site.Longitude,
                                                       targetLocation.Longitude);



                    // Distance to the user is computed only for sites that pass this radius test
                    // around the target.
                    if (distance < 150)
                    {
                        site.DistanceToTarget = distance;
                        site.DistanceToUser = DistanceCalculator.DistanceCalc(site.Latitude,
                                                                              userLocation.Latitude,
                                                                              site.Longitude,
                                                                              userLocation.Longitude);
                        sitesBetweenSpheres.Add(site);
                    }


                }
                catch (Exception)
                { }
            }

            return sitesBetweenSpheres.OrderBy(x => x.DistanceToTarget).ToList();

        }

        private async Task LoadService()
        {
            ListOfServices = await _database.GetListOfServices();
            ListOfFuel = await _database.GetListOfProducts();
            ListOfPayments = await _database.GetListOfPayment();
        }

        /// <summary>
        /// Sends a HEAD request for the station's image and returns true for any success status
        /// code. Any exception is logged and gives false, and the factory client is disposed in
        /// every case.
        /// </summary>
        public async Task<bool> CheckSiteImage(int siteId)
        {
            var urlPathSite = $"{Const.Icon_Host}/Images/Stations/{siteId}.png";

            var client = _clientFactory.CreateClient();
            try
            {
                using var request = new HttpRequestMessage(HttpMethod.Head, urlPathSite);

                HttpResponseMessage response = await client.SendAsync(request);
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                await _logger.LogError(ex);
                return false;
            }
            finally
            {
                client?.Dispose();
            }

        }
    }
}
