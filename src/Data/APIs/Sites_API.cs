/*
 * Wraps the backend's site, gas-station, service and routing endpoints behind ISites_API, turning
 * query strings built from UserSettings and locally stored filter selections into HTTP GETs and
 * their JSON replies into model objects. Each call creates its own HttpClient from the injected
 * factory and, in every method except GetSiteById, adds the APIKey header from Const.
 * UserSettings.IsEmobility selects the structure filter in most requests (2 for e-mobility, 1
 * otherwise), and GetSites and GetRoute both read the isSelected flags of the service, payment and
 * product lists kept in the database. Failures mostly come back as values (an empty list or
 * object, null, "0.000" or true, depending on the method), though methods without a try block let
 * network and parsing exceptions reach the caller.
 */
using Microsoft.Maui.Devices.Sensors;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Helper;
using TorroRel.Models;
using TorroRel.Models.ApiResponses.Routing;
using TorroRel.Models.ApiResponses.Sites;
using TorroRel.Models.Sites;
using TorroRel.Services.Interfaces;

namespace TorroRel.Data.APIs;

public class Sites_API : ISites_API
{
    /// <summary>
    /// Injected dependencies. The database is read only by GetSites and GetRoute to find the
    /// selected filter items, and the logger only records caught exceptions.
    /// </summary>
    private IDatabase database;
    private ICustomLogger logger;
    private ISystemService system;
    private IHttpClientFactory clientFactory;

    /// <summary>
    /// The route prefixes below are built once, when the type is initialised, from this base
    /// address.
    /// </summary>
    private static readonly string baseAPI = Const.Release_API;

    private static readonly string sitesAPI = $"{baseAPI}/Sites";

    private static readonly string gasStationAPI = $"{baseAPI}/GasStation";

    private static readonly string serviceAPI = $"{baseAPI}/Service";

    private static readonly string routingAPI = $"{baseAPI}/Routing";

    /// <summary>
    /// Static, so one subscriber list is shared by every instance of this class.
    /// </summary>
    public static Action OnStationAdded;

    public Sites_API(IDatabase _database, ICustomLogger _logger, ISystemService _system, IHttpClientFactory _clientFactory)
    {
        database = _database;
        logger = _logger;
        system = _system;
        clientFactory = _clientFactory;
    }

    /// <summary>
    /// Gives back the raw response text without parsing it. The result is an empty string when the
    /// server check fails, the status is not a success, or the body is blank.
    /// </summary>
    public async Task<string> GetSiteIDs()
    {
        if (!(await system.ServerIsAvailable()))
        {
            return string.Empty;
        }
        string result = "";
        string url = sitesAPI + "/GetSiteIDs?structureFilter=";
        // For example, with IsEmobility set the URL ends in "structureFilter=2".
        url = ((!UserSettings.IsEmobility) ? (url + 1.ToString()) : (url + 2.ToString()));
        using HttpClient httpClient = clientFactory.CreateClient();
        httpClient.DefaultRequestHeaders.Add("APIKey", Const.API_Key);
        HttpResponseMessage response = await httpClient.GetAsync(new Uri(url));
        if (response.IsSuccessStatusCode)
        {
            string responseAsString = response.Content.ReadAsStringAsync().Result;
            if (!string.IsNullOrWhiteSpace(responseAsString))
            {
                result = responseAsString;
            }
        }

        return result;
    }
    /// <summary>
    /// An empty list comes back on any exception, a failed status or a response whose Success flag
    /// is false.
    /// </summary>
    public async Task<List<SiteInformation>?> GetSitesByIDs(string Ids)
    {
        var result = new List<SiteInformation>();

        int structureFilter = 1;
        if (UserSettings.IsEmobility)
            structureFilter = 2;

        // Ids goes into the query verbatim, without encoding, so the caller must pass it already
        // in the form the endpoint expects.
        string url = $"{sitesAPI}/GetSitesByIDs?structureFilter={structureFilter}&ids={Ids}";

        using HttpClient httpClient = clientFactory.CreateClient();
        httpClient.DefaultRequestHeaders.Add("APIKey", Const.API_Key);
        try
        {
            HttpResponseMessage response = httpClient.GetAsync(url).Result;
            if (response.IsSuccessStatusCode)
            {
                // A body that deserializes to null makes the next line throw, and the catch below
                // turns that into an empty list.
                var APIResult = JsonConvert.DeserializeObject<GetSites_Response>(await response.Content.ReadAsStringAsync());
                if (APIResult.Success)
                {
                    result = APIResult.Result.Sites;
                }
            }

        }
        catch (Exception ex)
        {

        }

        return result;
    }

    /// <summary>
    /// A failed status gives an empty StationTimesAndFavProductPrice, while any exception,
    /// including a null FavoriteProduct, gives null.
    /// </summary>
    public async Task<StationTimesAndFavProductPrice>? GetTimesAndFavoritePrice(int StationID)
    {
        try
        {
            StationTimesAndFavProductPrice result = new();
            using HttpClient httpClient = clientFactory.CreateClient();
            httpClient.DefaultRequestHeaders.Add("APIKey", Const.API_Key);
            // The price asked for is that of the user's favorite product at the given station.
            string url = $"{gasStationAPI}/GetOpeningAndPrice?StationID={StationID}&ProductID={UserSettings.FavoriteProduct.ID}";
            HttpResponseMessage response = await httpClient.GetAsync(new Uri(url));
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<StationTimesAndFavProductPrice>(await response.Content.ReadAsStringAsync());
            }

            return result;
        }
        catch (Exception ex)
        {
            return null;
        }
    }

    /// <summary>
    /// Every failure path, including exceptions, yields an empty list, so callers cannot tell an
    /// error from a station with no products.
    /// </summary>
    public async Task<List<ProductWithPrice>?> GetProductWithPricesForStationID(int ID)
    {
        try
        {

            using HttpClient httpClient = clientFactory.CreateClient();
            {
                httpClient.DefaultRequestHeaders.Add("APIKey", Const.API_Key);
                string url = $"{gasStationAPI}/GetProductWithPricesForIDV2?ID={ID}";
                HttpResponseMessage response = await httpClient.GetAsync(new Uri(url));
                if (response.IsSuccessStatusCode)
                {
                    var returnString = await response.Content.ReadAsStringAsync();
                    if (!string.IsNullOrWhiteSpace(returnString))
                    {
                        return JsonConvert.DeserializeObject<List<ProductWithPrice>>(returnString);
                    }
                }

                return new();
            }
        }
        catch (Exception ex)
        {
            return new();
        }
    }

    /// <summary>
    /// Asks only for sites changed since UserSettings.LastStationUpdate. There is no try block, so
    /// request and parsing errors reach the caller.
    /// </summary>
    public async Task<List<SiteInformation>> GetSiteUpdates()
    {
        var Result = new List<SiteInformation>();
        string url;
        var structureFilter = 1;
        if (UserSettings.IsEmobility)
            structureFilter = 2;

        // The date is formatted with the current culture right after this. In the custom format
        // the '.' is literal, but ':' is the culture's time separator.
        CultureInfo.CurrentCulture.ClearCachedData();
        // The date uses two-digit day, month, hour and minute fields and a four-digit year, and it
        // is not URL-encoded.
        url = $"{sitesAPI}/GetSites?structureFilter={structureFilter}&lastUpdate={UserSettings.LastStationUpdate:dd.MM.yyyy HH:mm}";

        using var httpClient = clientFactory.CreateClient();
        httpClient.DefaultRequestHeaders.Add("APIKey", Const.API_Key);
        HttpResponseMessage response = await httpClient.GetAsync(new Uri(url));
        // The status code is not checked here, so any non-blank body, error bodies included, is
        // parsed as GetSites_Response.
        string responseAsString = response.Content.ReadAsStringAsync().Result;
        if (!string.IsNullOrWhiteSpace(responseAsString))
        {
            GetSites_Response APIResult = JsonConvert.DeserializeObject<GetSites_Response>(responseAsString);
            if (APIResult.Success)
            {
                Result = APIResult.Result.Sites;
            }
        }

        return Result;
    }

    /// <summary>
    /// A null location returns an empty list without a request. The three database reads happen
    /// before the try, so their exceptions propagate.
    /// </summary>
    public async Task<List<SiteInformation>> GetSites(Location location)
    {
        List<SiteInformation> Result = new();
        if (location == null)
        {
            return Result;
        }

        string requestPath = sitesAPI + "/GetSites?structureFilter=";

        if (UserSettings.IsEmobility)
        {
            requestPath += 2.ToString();
        }
        else
        {
            requestPath += 1.ToString();
        }

        // ToString uses the current culture, and the replacement turns a decimal comma into a dot.
        // For example, "48,137" becomes "48.137".
        requestPath = requestPath + "&latitude=" + location.Latitude.ToString().Replace(',', '.') + "&longitude=" + location.Longitude.ToString().Replace(',', '.');
        List<Service> services = await this.database.GetListOfServices();
        List<Payment> payments = await this.database.GetListOfPayment();
        List<Product> products = await this.database.GetListOfProducts();
        string Servicerequest = "&serviceFilter=";
        string Productrequest = "&productFilter=";
        string Paymentrequest = "&paymentFilter=";
        try
        {
            // The selected IDs of each list are joined with ';', and the trailing separator is
            // trimmed before appending. For example, selected services 3 and 7 give
            // "&serviceFilter=3;7".
            List<Service> selectedServices = services.Where((Service x) => x.isSelected == true).ToList();
            List<Product> selectedProducts = products.Where((Product x) => x.isSelected == true).ToList();
            List<Payment> selectedPayments = payments.Where((Payment x) => x.isSelected == true).ToList();

            foreach (var item in selectedServices)
            {
                Servicerequest += $"{item.ID};";
            }

            foreach (var item in selectedProducts)
            {
                Productrequest += $"{item.ID};";
            }

            foreach (var item in selectedPayments)
            {
                Paymentrequest += $"{item.ID};";
            }

            // A filter whose text is still bare, because nothing was selected, is left out
            // entirely rather than sent empty.
            if (Productrequest != "&productFilter=")
            {
                requestPath = requestPath + Productrequest.Trim(';');
            }

            if (Servicerequest != "&serviceFilter=")
            {
                requestPath = requestPath + Servicerequest.Trim(';');
            }

            if (Paymentrequest != "&paymentFilter=")
            {
                requestPath = requestPath + Paymentrequest.Trim(';');
            }

            // Charging power is sent only in e-mobility mode and only when a positive favorite is
            // set.
            if (UserSettings.IsEmobility && UserSettings.FavoriteCharingPower > 0)
                requestPath += $"&chargingPower={UserSettings.FavoriteCharingPower}";

            using var httpClient = clientFactory.CreateClient();

            httpClient.DefaultRequestHeaders.Add("APIKey", Const.API_Key);
            HttpResponseMessage response = httpClient.GetAsync(new Uri(requestPath)).Result;
            string responseAsString = response.Content.ReadAsStringAsync().Result;
            if (!string.IsNullOrWhiteSpace(responseAsString))
            {
                GetSites_Response APIResult = JsonConvert.DeserializeObject<GetSites_Response>(responseAsString);
                if (APIResult.Success)
                {
                    Result = APIResult.Result.Sites;
                }
            }
        }
        catch (Exception ex)
        {
            // The exception is logged and the caller gets whatever Result held, normally the empty
            // list from the start.
            await logger.LogError(ex);
        }

        return Result;
    }

    /// <summary>
    /// This string overload sends no APIKey header. GetStringAsync throws on a failed status, and
    /// with no try block here that exception reaches the caller.
    /// </summary>
    public async Task<SiteInformation> GetSiteById(string id)
    {
        SiteInformation Result = new();
        string url = sitesAPI + "/GetSiteByID?id=" + id;

        using var httpClient = clientFactory.CreateClient();

        string responseAsString = await httpClient.GetStringAsync(url);

        if (!string.IsNullOrWhiteSpace(responseAsString))
        {
            var APIResult = JsonConvert.DeserializeObject<GetSiteByID_Response>(responseAsString);
            // When Success is false, the empty SiteInformation created above is returned.
            if (APIResult.Success)
            {
                Result = APIResult.Result.Site;
            }
        }

        return Result;
    }

    /// <summary>
    /// A failed status yields an empty SiteInformation, while exceptions show a message to the user
    /// and yield null. Unlike the string overload, the Success flag is not consulted, and
    /// Result.Site is taken as it is.
    /// </summary>
    public async Task<SiteInformation> GetSiteByID(int ID)
    {
        var station = new SiteInformation();
        using var httpClient = clientFactory.CreateClient();
        httpClient.DefaultRequestHeaders.Add("APIKey", Const.API_Key);
        try
        {
            HttpResponseMessage response = httpClient.GetAsync($"{sitesAPI}/GetSiteByID?id={ID}").Result;
            if (response.IsSuccessStatusCode)
            {
                GetSiteByID_Response APIResult = JsonConvert.DeserializeObject<GetSiteByID_Response>(await response.Content.ReadAsStringAsync());
                station = APIResult.Result.Site;
            }
        }
        catch (WebException)
        {
            await Messages.NoConnectionToInternet();
            return null;
        }
        catch (Exception exc)
        {
            Messages.UnknownError();
            await logger.LogError(exc);
            return null;
        }

        return station;
    }

    /// <summary>
    /// Type and Content are inserted into the query unencoded. The body is read as a JSON boolean.
    /// </summary>
    public async Task<bool> CheckNewServices(string type, string Content)
    {
        using var httpClient = clientFactory.CreateClient();

        httpClient.DefaultRequestHeaders.Add("APIKey", Const.API_Key);
        string url = $"{serviceAPI}/CheckNewServices?CurrentServices={Content}&KindOfService={type}";
        HttpResponseMessage response = httpClient.GetAsync(new Uri(url)).Result;
        // A failed request reports true, so callers act as though new services exist whenever the
        // check itself fails.
        if (!response.IsSuccessStatusCode)
        {
            return true;
        }

        bool ResponseValue = JsonConvert.DeserializeObject<bool>(await response.Content.ReadAsStringAsync());
        return ResponseValue;
    }

    /// <summary>
    /// The structure parameter is added only in e-mobility mode, and it is left out otherwise. A
    /// failed status gives an empty list.
    /// </summary>
    public async Task<List<FilterItem>> GetAllServices(string type)
    {
        var Result = new List<FilterItem>();
        using var httpClient = clientFactory.CreateClient();
        string url = serviceAPI + "/GetAssets?type=" + type;
        if (UserSettings.IsEmobility)
        {
            url += "&structure=2";
        }

        httpClient.DefaultRequestHeaders.Add("APIKey", Const.API_Key);
        HttpResponseMessage response = httpClient.GetAsync(new Uri(url)).Result;
        if (response.IsSuccessStatusCode)
        {
            return JsonConvert.DeserializeObject<List<FilterItem>>(await response.Content.ReadAsStringAsync());
        }

        return Result;
    }

    /// <summary>
    /// Gives null when the request fails, times out or reports no success (errors inside the task
    /// are swallowed), or when something outside the task throws.
    /// </summary>
    public async Task<CalculatedRoute?> GetRoute(Location StartPosition, Location TargetPosition,
        List<Location>? Waypoints)
    {
        // The database reads and coordinate formatting before the try run unguarded. A null start
        // or target position throws here, before any request.
        CalculatedRoute calculatedRoute = null;
        List<Service> LocalServices = await database.GetListOfServices();
        List<Payment> LocalPayments = await database.GetListOfPayment();

        List<Product> LocalProducts = await database.GetListOfProducts();

        string StartLatitude = StartPosition.Latitude.ToString().Replace(',', '.');
        string StartLongitude = StartPosition.Longitude.ToString().Replace(',', '.');
        string EndLatitude = TargetPosition.Latitude.ToString().Replace(',', '.');
        string EndLongitude = TargetPosition.Longitude.ToString().Replace(',', '.');
        string additionalWaypoints = string.Empty;

        // Each waypoint adds its own "&waypoints=lat_lon" pair. For example, 48.1 and 11.5 become
        // "&waypoints=48.1_11.5".
        if (Waypoints != null)
        {
            foreach (Location item in Waypoints)
            {
                additionalWaypoints = additionalWaypoints + "&waypoints=" + item.Latitude.ToString().Replace(',', '.') +
                    "_" + item.Longitude.ToString().Replace(',', '.');
            }
        }

        // Origin and destination each repeat their key, latitude first and longitude second, as in
        // "origin=48.1&origin=11.5".
        string APIstring = $"{routingAPI}/CalculateRoute?origin={StartLatitude}&origin={StartLongitude}&destination={EndLatitude}&destination={EndLongitude}{additionalWaypoints}&favfuel={UserSettings.FavoriteFuel.ID}&radius={UserSettings.DistanceFromRoute}";

        if (UserSettings.IsEmobility)
        {
            APIstring += "&structure=2";
        }

        // A filter is sent only when at least one item is unselected. If all are selected, the
        // parameter is omitted. If none are, it is sent with an empty value. For example, products
        // 1, 2 and 3 with only 2 selected give "&products=2".
        if (LocalProducts.Any((Product x) => x.isSelected == false))
        {
            string products = "";
            foreach (Product product in LocalProducts.Where((Product x) => x.isSelected == true))
            {
                products = products + product.ID + ";";
            }

            products = products.Trim(';');
            APIstring = APIstring + "&products=" + products;
        }

        if (LocalServices.Any((Service x) => x.isSelected == false))
        {
            string services = "";
            foreach (Service service in LocalServices.Where((Service x) => x.isSelected == true))
            {
                services = services + service.ID + ";";
            }

            services = services.Trim(';');
            APIstring = APIstring + "&services=" + services;
        }

        if (LocalPayments.Any((Payment x) => x.isSelected == false))
        {
            string payments = "";
            foreach (Payment payment in LocalPayments.Where((Payment x) => x.isSelected == true))
            {
                payments = payments + payment.ID + ";";
            }

            payments = payments.Trim(';');
            APIstring = APIstring + "&payments=" + payments;
        }

        try
        {
            // The lambda below writes this captured local, and it is read only after the awaited
            // task completes.
            calculatedRoute = null;

            // The request runs on the thread pool. Because of ConfigureAwait(false), the code
            // after the await may continue off the caller's synchronization context.
            await Task.Run(async delegate
            {
                try
                {
                    using var httpClient = clientFactory.CreateClient();
                    httpClient.DefaultRequestHeaders.Add("APIKey", Const.API_Key);
                    // Routing gets 30 seconds. A timeout surfaces as TaskCanceledException and
                    // leaves the route null.
                    httpClient.Timeout = TimeSpan.FromSeconds(30.0);
                    HttpResponseMessage response = await httpClient.GetAsync(new Uri(APIstring));
                    if (response.IsSuccessStatusCode)
                    {
                        // A body that deserializes to null throws here and is absorbed by the
                        // catch below, leaving the route null.
                        CalculateRoute_Response APIResult = JsonConvert.DeserializeObject<CalculateRoute_Response>(await response.Content.ReadAsStringAsync());
                        if (APIResult.Success)
                        {
                            calculatedRoute = APIResult.Result;
                        }
                    }
                }
                catch (TaskCanceledException)
                {
                    // never mind
                }
                catch (Exception ex)
                {
                    // surpress exception
                }
            }).ConfigureAwait(continueOnCapturedContext: false);

            return calculatedRoute;
        }
        catch (Exception ex)
        {

        }

        return null;
    }

    /// <summary>
    /// Makes no request. It computes the distance on the thread pool, passing both latitudes first
    /// and then both longitudes to DistanceCalc.
    /// </summary>
    public async Task<double> GetDistanceToStation(Location origin, Location target)
    {
        double distance = 0.0;
        await Task.Run(delegate
        {
            distance = DistanceCalculator.DistanceCalc(origin.Latitude, target.Latitude, origin.Longitude, target.Longitude);
        });
        return distance;
    }

    /// <summary>
    /// Returns the price as text. "0.000" stands for every failure, and exceptions also show an
    /// error message and are logged.
    /// </summary>
    public async Task<string> GetProductPrice(int station, int fuel)
    {
        try
        {
            using HttpClient httpClient = clientFactory.CreateClient();
            httpClient.DefaultRequestHeaders.Add("APIKey", Const.API_Key);
            using HttpResponseMessage response =
                httpClient.GetAsync(new Uri($"{gasStationAPI}/PriceForProductV2?station={station:0}&fuel={fuel:0}")).Result;
            if (response.IsSuccessStatusCode)
            {
                var resultString = await response.Content.ReadAsStringAsync();

                if (string.IsNullOrWhiteSpace(resultString))
                    return "0.000";

                // Commas are replaced throughout the raw JSON before it is read as a string. For
                // example, "\"1,789\"" gives "1.789".
                return JsonConvert.DeserializeObject<string>(resultString.Replace(',', '.'));
            }

            return "0.000";
        }
        catch (Exception ex)
        {
            Messages.UnknownError();
            await logger.LogError(ex);
            return "0.000";
        }
    }

    /// <summary>
    /// Replaces UserSettings.ErrorStations with the station IDs from the response. A failed status
    /// leaves the setting unchanged.
    /// </summary>
    public async Task GetDisturbances()
    {
        var stationIDs = new List<int>();
        using var httpClient = clientFactory.CreateClient();

        httpClient.DefaultRequestHeaders.Add("APIKey", Const.API_Key);
        try
        {

            HttpResponseMessage response = await httpClient.GetAsync(gasStationAPI + "/GetListOfDisturbance");
            if (response.IsSuccessStatusCode)
            {
                string idstring = await response.Content.ReadAsStringAsync();
                if (!string.IsNullOrWhiteSpace(idstring))
                {
                    // The body is a ';'-separated list. For example, "12;34;" is trimmed to
                    // "12;34" and split into 12 and 34, and empty entries are skipped.
                    string[] ids = idstring.TrimEnd(';').Split(';');
                    foreach (string value in ids)
                    {
                        if (!string.IsNullOrWhiteSpace(value))
                        {
                            // A non-numeric entry throws, and the catch shows the no-connection
                            // message without updating ErrorStations.
                            stationIDs.Add(int.Parse(value));
                        }
                    }
                }

                // A successful but blank response clears the setting to an empty list.
                UserSettings.ErrorStations = stationIDs;
            }
        }
        catch (Exception)
        {
            await Messages.NoConnectionToInternet();
        }
    }

    /// <summary>
    /// Returns the closed site IDs as a JSON int array. A failed status, blank body or exception
    /// gives null, and exceptions also show the no-connection message.
    /// </summary>
    public async Task<int[]?> GetClosedSites()
    {
        using var httpClient = clientFactory.CreateClient();
        {

            httpClient.DefaultRequestHeaders.Add("APIKey", Const.API_Key);
            try
            {
                int StationFilter = 1;
                if (UserSettings.IsEmobility)
                    StationFilter = 2;

                HttpResponseMessage response = await httpClient.GetAsync($"{sitesAPI}/GetClosedSites?structureFilter={StationFilter}");
                if (response.IsSuccessStatusCode)
                {
                    var idString = await response.Content.ReadAsStringAsync();

                    if (!string.IsNullOrWhiteSpace(idString))
                        return JsonConvert.DeserializeObject<int[]>(idString);
                }
            }
            catch (Exception ex)
            {
                await Messages.NoConnectionToInternet();
            }

            return null;
        }
    }

    /// <summary>
    /// The body is read as one ChargingSite and only its ChargePoints are returned. Failures give
    /// null, and exceptions show an error message but are not logged.
    /// </summary>
    public async Task<List<ChargePoint>?> GetEvseStatus(int id)
    {
        using HttpClient httpClient = clientFactory.CreateClient();

        httpClient.DefaultRequestHeaders.Add("APIKey", Const.API_Key);
        try
        {
            HttpResponseMessage response = await httpClient.GetAsync($"{sitesAPI}/GetChargePointState?id={id}");
            if (response.IsSuccessStatusCode)
            {
                string resultString = await response.Content.ReadAsStringAsync();

                if (!string.IsNullOrWhiteSpace(resultString))
                {
                    var chargingSite = JsonConvert.DeserializeObject<ChargingSite>(resultString);

                    return chargingSite.ChargePoints;
                }
            }
        }
        catch (Exception ex)
        {
            Messages.UnknownError();
        }

        return null;
    }

    /// <summary>
    /// The IDs are joined with commas. For example, [5, 9] becomes "sites=5,9", and an empty list
    /// sends an empty value. A null list throws inside the try and yields null after the error
    /// message.
    /// </summary>
    public async Task<List<ChargingSite>?> GetEvseStatusForList(List<int> ids)
    {
        using var httpClient = clientFactory.CreateClient();
        {

            httpClient.DefaultRequestHeaders.Add("APIKey", Const.API_Key);
            try
            {
                string idString = "";
                foreach (int item in ids)
                {
                    idString += item.ToString() + ",";
                }

                idString = idString.Trim(',');

                HttpResponseMessage response = await httpClient.GetAsync(sitesAPI + "/GetChargePointsStates?sites=" + idString);
                if (response.IsSuccessStatusCode)
                {
                    string resultString = await response.Content.ReadAsStringAsync();

                    if (!string.IsNullOrWhiteSpace(resultString))
                        return JsonConvert.DeserializeObject<List<ChargingSite>>(resultString);
                }
            }
            catch (Exception ex)
            {
                Messages.UnknownError();
            }

            return null;
        }
    }
}
