/*
 * Decides whether any user filter is active, narrows a site list by the selected services,
 * products, payment methods and charging power, ranks what lies near a target point, and finds the
 * single closest site. Filter state comes from the database through LoadServices, which
 * FilterIsSet and GetStationsNearby both call first so the three cached lists hold current
 * selections. Opening-hour checks read per-weekday strings, with Monday as index 0. Other helpers
 * compare version strings and summarize charge-point plugs for display, and a XAML markup
 * extension loads embedded images from this assembly.
 */
using TorroRel.Data;
using TorroRel.Models;
using TorroRel.Models.Sites;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System.Reflection;
using System.Text;
using System.Text.Json;
using TorroRel.Services.Interfaces;

namespace TorroRel.Helper
{
    public class HelperClass : IHelperClass
    {
        /// <summary>
        /// The three lists are null until LoadServices runs and are refilled on every call of
        /// FilterIsSet or GetStationsNearby, so the latest database selection always wins.
        /// </summary>
        private List<Service> ListOfServices = null;
        private List<Product> ListOfFuel = null;
        private List<Payment> ListOfPayments = null;
        
        private readonly IDatabase _database;
        private readonly ICustomLogger _logger;

        public HelperClass(IDatabase database, ICustomLogger logger)
        {
            _database = database;
            _logger = logger;
        }
        /// <summary>
        /// Joins the IDs in ascending order with no separator, so IDs 12 and 3 give "312". Sorting
        /// makes the result independent of input order. Reassigning the parameter leaves the
        /// caller's list untouched.
        /// </summary>
        public string ServiceListToString(List<BaseService> list)
        {
            string result = "";
            list = list.OrderBy(x => x.ID).ToList();

            foreach (var item in list)
            {
                result += item.ID.ToString();
            }

            return result;
        }

        public async Task<bool> FilterIsSet()
        {
            #region Load Data

            // Must run before the loops below, which would fail on the null lists otherwise.
            await LoadServices();

            #endregion

            //gibt es einen selektierten Service?
            foreach (var item in ListOfServices)
            {
                if (item.isSelected)
                {
                    return true;
                }
            }

            //gibt es einen selektierten Kraftstoff
            foreach (var item in ListOfFuel)
            {
                if (item.isSelected)
                {
                    return true;
                }
            }

            //oder eine andere Zahlart?
            foreach (var item in ListOfPayments)
            {
                // A selected payment counts only when its name contains both of the two quoted
                // card names or neither of them. A name containing exactly one of them makes the
                // exclusive-or false, so that selection does not mark the filter as set.
                if ((item.Name.Contains("Tankkarte LANTALOR") ^ !item.Name.Contains("Raiffeisen Card")) && item.isSelected)
                {
                    return true;
                }
            }

            // Charging power only counts as a filter when e-mobility is on and the favourite power
            // is above 11. A value of 11 or less reports no filter.
            if (UserSettings.IsEmobility && UserSettings.FavoriteCharingPower > 11)
            {
                return true;
            }

            return false;
        }

        private async Task LoadServices()
        {
            ListOfServices = await _database.GetListOfServices();
            ListOfFuel = await _database.GetListOfProducts();
            ListOfPayments = await _database.GetListOfPayment();
        }

        /// <summary>
        /// Filters combine with AND: a site must offer every selected service, product and payment
        /// ID. With e-mobility on, its maximum charging power must also reach the favourite value.
        /// Survivors under 150 distance units from location are kept, and their distance to
        /// userLocation is recorded too.
        /// </summary>
        public async Task<List<TorroRel.Models.Sites.SiteInformation>> GetStationsNearby(Location location, List<SiteInformation> list, Location userLocation)
        {
            await LoadServices();
            // Each filter below replaces this list with a narrowed copy, leaving the caller's list
            // unchanged.
            var defaultResult = list.ToList();

            #region Analyse Services

            //see, if Services are in range
            foreach (var item in ListOfServices.Where(x => x.isSelected))
            {
                defaultResult = defaultResult.Where(x => x.ListOfServices.Any(o => o.ID == item.ID)).ToList();
            }
            foreach (var item in ListOfFuel.Where(x => x.isSelected))
            {
                defaultResult = defaultResult.Where(x => x.ListOfProducts.Any(o => o.ID == item.ID)).ToList();
            }
            foreach (var item in ListOfPayments.Where(x => x.isSelected))
            {
                defaultResult = defaultResult.Where(x => x.ListOfPayments.Any(o => o.ID == item.ID)).ToList();
            }

            if (UserSettings.IsEmobility)
            {
                //SHOW STATIONS WITH EMOBILITY GREATER THAN SELECTED
                defaultResult = defaultResult.Where(x => x.MaxChargingPower >= UserSettings.FavoriteCharingPower).ToList();
            }
            #endregion

            //Display them in a List
            if (defaultResult.Count == 0)
                return new List<SiteInformation>(); ;

            List<SiteInformation> defaultResultWithDistanceToTarget = new List<SiteInformation>();
            foreach (var station in defaultResult)
            {
                // A station whose distance calculation throws is skipped silently rather than
                // failing the whole search.
                try
                {
                    var distanceToTarget = DistanceCalculator.DistanceCalc(station.Latitude, location.Latitude, station.Longitude, location.Longitude);

                    if (distanceToTarget < 150)
                    {
                        station.DistanceToTarget = distanceToTarget;
                        station.DistanceToUser = DistanceCalculator.DistanceCalc(station.Latitude, userLocation.Latitude, station.Longitude, userLocation.Longitude);
                        defaultResultWithDistanceToTarget.Add(station);
                    }
                }
                catch (Exception) { }
            }

            // Nearest to the target first, capped at 30 entries.
            return defaultResultWithDistanceToTarget.OrderBy(x => x.DistanceToTarget).Take(30).ToList();

        }
        /// <summary>
        /// Sets DistanceToUser on every stored site and returns the closest one. An empty site list
        /// makes First throw.
        /// </summary>
        public async Task<SiteInformation> GetNextStation(Location location)
        {
            var stationsListWithoutCharge = await _database.GetListOfSites();

            foreach (var station in stationsListWithoutCharge)
            {
                station.DistanceToUser = DistanceCalculator.DistanceCalc(station.Latitude, location.Latitude, station.Longitude, location.Longitude);
            }

            return stationsListWithoutCharge.OrderBy(x => x.DistanceToUser).First();
        }
        /// <summary>
        /// Each argument holds entries such as "0#06:00-22:00" joined by '§', where the leading
        /// number is the weekday index. Days with no entry stay closed. A malformed entry stops
        /// parsing for that string, but days already read are kept.
        /// </summary>
        public bool isOpen(string shopTimes, string stationTimes)
        {
            List<string> shopTimesList = new List<string>(7) { "geschlossen", "geschlossen", "geschlossen", "geschlossen", "geschlossen", "geschlossen", "geschlossen" };
            List<string> stationTimesList = new List<string>(7) { "geschlossen", "geschlossen", "geschlossen", "geschlossen", "geschlossen", "geschlossen", "geschlossen" };
            if (!string.IsNullOrWhiteSpace(stationTimes))
            {
                try
                {
                    string[] timesByDay = stationTimes.Trim('§').Split('§');
                    for (int day = 0; day < timesByDay.Length; day++)
                    {
                        string[] parts = timesByDay[day].Split('#');
                        int i = int.Parse(parts[0]);
                        stationTimesList[i] = parts[1];
                    }
                }
                catch (Exception)
                {
                }
            }
            if (!string.IsNullOrWhiteSpace(shopTimes))
            {
                try
                {
                    string[] timesByDay = shopTimes.Trim('§').Split('§');
                    for (int day = 0; day < timesByDay.Length; day++)
                    {
                        string[] parts = timesByDay[day].Split('#');
                        int i = int.Parse(parts[0]);
                        shopTimesList[i] = parts[1];
                    }
                }
                catch (Exception)
                {

                }
            }
            // DayOfWeek counts Sunday as 0, so subtracting 1 maps Monday to 0 and Sunday to -1.
            // Sunday is then moved to 6.
            var today = (int)DateTime.Now.DayOfWeek - 1;
            if (today == -1)
            {
                today = 6;
            }

            var times = "";
            // When the station times are closed on all seven days, the shop times decide instead.
            if (StationhasNoFuel(stationTimesList))
            {
                times = shopTimesList[today];

            }
            else
            {
                times = stationTimesList[today];
            }

            if (times.Equals("geschlossen", StringComparison.OrdinalIgnoreCase)) { return false; }
            try
            {
                // A part that fails TryParse stays at zero. A string without '-' makes the [1]
                // index throw, which is logged and gives false.
                TimeSpan.TryParse(times.Split('-')[0].Trim(), out TimeSpan startOpenTime);
                TimeSpan.TryParse(times.Split('-')[1].Trim(), out TimeSpan endOpenTime);

                // "00:00-00:00" counts as open around the clock.
                if (endOpenTime == new TimeSpan(0, 0, 0) && startOpenTime == new TimeSpan(0, 0, 0))
                {
                    return true;
                }

                var now = DateTime.Now.TimeOfDay;
                // Strict comparisons: exactly at the opening or closing minute counts as closed.
                // Hours spanning midnight, such as "22:00-06:00", are open after the start or
                // before the end.
                if (now > startOpenTime)
                {
                    // An end of 00:00 means open until midnight, so "06:00-00:00" is open at
                    // 23:30.
                    if (endOpenTime == new TimeSpan(0, 0, 0))
                    {
                        endOpenTime = new TimeSpan(24, 0, 0);
                    }
                    if (now < endOpenTime || endOpenTime < startOpenTime)
                    {
                        return true;
                    }
                }
                return endOpenTime < startOpenTime && now < endOpenTime;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> exData = new Dictionary<string, string>();
                exData.Add("shopTimes", shopTimes);
                exData.Add("stationTimes", stationTimes);
                _logger.LogError(ex, exData);
            }
            return false;
        }
        /// <summary>
        /// Expects seven entries, Monday first, each either the closed marker or a "start-end"
        /// range. Any parse or index error is logged and reported as open.
        /// </summary>
        public bool isOpen(List<string> StationTimes)
        {
            try
            {
                var day = (int)DateTime.Now.DayOfWeek - 1;
                if (day == -1)
                {
                    day = 6;
                }

                var times = StationTimes[day];

                if (times.Equals("geschlossen", StringComparison.OrdinalIgnoreCase)) { return false; }

                TimeSpan startOpenTime = TimeSpan.Parse(times.Split('-')[0].Trim());
                TimeSpan endOpenTime = TimeSpan.Parse(times.Split('-')[1].Trim());

                var now = DateTime.Now.TimeOfDay;
                // An end not after the start spans midnight ("22:00-06:00", "06:00-00:00", and
                // "00:00-00:00" around the clock): open after the start or before the end.
                if (now > startOpenTime)
                {
                    if (now < endOpenTime || endOpenTime <= startOpenTime)
                    {
                        return true;
                    }
                }
                return endOpenTime <= startOpenTime && now < endOpenTime;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, null);
                return true;
            }
        }
        /// <summary>
        /// A null list, or one where every entry equals the closed marker, counts as no fuel hours.
        /// The comparison is case-sensitive, unlike the checks in isOpen.
        /// </summary>
        private bool StationhasNoFuel(List<string> times)
        {
            if (times != null)
            {
                foreach (var item in times)
                {
                    if (item != "geschlossen")
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Only '.' is removed, so "1.234.5" becomes "12345". Every other character is kept.
        /// </summary>
        public string RemoveSpecialCharacters(string str)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char ch in str)
            {
                if (ch == '.')
                {
                    continue;
                }
                sb.Append(ch);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Groups plugs across all charge points by plug ID and counts how many exist and how many
        /// sit on an available point. A plug ID listed on three points, one of them available,
        /// yields "1 / 3". The work runs on a thread-pool task, and the result is filled once that
        /// task completes.
        /// </summary>
        public async Task<List<CustomKeyValuePair>> ChargePointListToDictionary(List<ChargePoint> list)
        {
            List<CustomKeyValuePair> result = new List<CustomKeyValuePair>();

            await Task.Run(() =>
            {
                List<PlugStatus> plugList = new List<PlugStatus>();
                object plugListLockObject = new object();

                foreach (var chargePoint in list)
                {
                    foreach (var plugId in chargePoint.Plugs)
                    {
                        PlugStatus plug;

                        lock (plugListLockObject)
                        {
                            // Reuses the counter of a plug ID seen earlier, so each ID has one
                            // PlugStatus however many charge points list it.
                            plug = plugList.FirstOrDefault(x => x.plugId == plugId);

                            if (plug == null)
                            {
                                plug = new PlugStatus(plugId);
                                plugList.Add(plug);
                            }
                        }

                        if (chargePoint.State == EvseState.available)
                        {
                            lock (plugListLockObject)
                            {
                                plug.available++;
                            }
                        }

                        lock (plugListLockObject)
                        {
                            plug.total++;
                        }
                    }
                }

                foreach (var item in plugList)
                {
                    string imgSrc = $"{Data.Const.Icon_Host}/Images/Products/plug{item.plugId}.png";

                    if (item.available == 0)
                    {
                        // With no available plug, the icon switches to the variant ending in
                        // "d.png".
                        imgSrc = imgSrc.Replace(".png", "d.png");
                    }

                    string text = $"{item.available} / {item.total}";

                    // If two entries ever share an image path, the later one replaces the earlier.
                    if (result.Any(x => x.Key == imgSrc))
                    {
                        result.RemoveAll(x => x.Key == imgSrc);
                    }

                    result.Add(new CustomKeyValuePair()
                    {
                        Key = imgSrc,
                        Value = text
                    });
                }
            });

            return result;
        }


        /// <summary>
        /// Compares numerically part by part, so "1.10" is newer than "1.9". Extra trailing parts
        /// count only when not zero: "1.2.1" against "1.2" gives true, "1.2.0" false. Non-numeric
        /// parts throw.
        /// </summary>
        public bool LiveVersionIsNewer(string liveVersion, string localVersion)
        {
            int[] liveVersionParts = Array.ConvertAll(liveVersion.Split('.'), int.Parse);
            int[] localVersionParts = Array.ConvertAll(localVersion.Split('.'), int.Parse);

            for (int i = 0; i < Math.Min(liveVersionParts.Length, localVersionParts.Length); i++)
            {
                if (liveVersionParts[i] > localVersionParts[i])
                {
                    return true;
                }
                else if (liveVersionParts[i] < localVersionParts[i])
                {
                    return false;
                }
            }

            // Reached only when the shared parts are equal. A live version shorter than the local
            // one skips past its own end, so "1.2" against "1.2.1" gives false.
            return liveVersionParts.Skip(localVersionParts.Length).Any(x => x > 0);
        }
    }

    // You exclude the 'Extension' suffix when using in Xaml markup
    [ContentProperty(nameof(Source))]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        /// <summary>
        /// Source is a manifest resource name looked up in the assembly that defines this class.
        /// With no Source set, the extension yields null instead of an image.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Source == null)
                return null;

            return ImageSource.FromResource(Source, typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }
    }
}
