/*
 * View model for a popup list of stations. Setup takes the sites on the map, resets the flags and
 * runs FetchLiveData in the background. FetchLiveData adds charge-point availability (in
 * e-mobility mode) or the favourite product's price to each site, then adds it to ListOfStations
 * on the main thread. Changing IsShowingFavs switches the source between favourite sites from the
 * site service and the saved SitesOnMap. The sort commands rebuild the collection in a new order,
 * and navigation requests go out through static actions.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using TorroRel.Data;
using TorroRel.Helper;
using TorroRel.Models;
using TorroRel.Models.Sites;
using TorroRel.Services;
using TorroRel.Services.Interfaces;
namespace TorroRel.ViewModels;
public partial class StationList_VM : ObservableObject
{
    public delegate void StartNavigationHandler(object sender, Location location);
    private readonly ICustomLogger _logger;
    private readonly ISiteService _siteService;
    private readonly IPopupController _messageService;
    [ObservableProperty]
    ObservableCollection<SiteInformation> listOfStations;
    [ObservableProperty]
    bool isSortByDistance;
    [ObservableProperty]
    bool isShowingFavs;
    [ObservableProperty]
    bool noFaves;
    [ObservableProperty]
    bool noConnection;
    [ObservableProperty]
    bool noFavoriteFuelIsSet;
    [ObservableProperty]
    bool showPlugStatus;
    [ObservableProperty]
    bool isBusy;
    [ObservableProperty]
    bool showPrices;
    [ObservableProperty]
    string favoriteFuelName;
    /// <summary>
    /// These actions are static, so subscribers are shared by every instance. Invoking through ?.
    /// means nothing happens when no one is subscribed.
    /// </summary>
    public static Action<Location> onStartNavigation;
    public static Action<Location> onJumpToSite;
    /// <summary>
    /// Holds the list given to Setup, so turning favourites off can reload the map sites.
    /// </summary>
    List<SiteInformation> SitesOnMap;
    public StationList_VM(ICustomLogger _logger, ISiteService _siteService, IPopupController _messageService)
    {
        this._logger = _logger;
        this._siteService = _siteService;
        this._messageService = _messageService;
        // Prices are hidden in e-mobility mode, where plug status is shown instead.
        ShowPrices = !UserSettings.IsEmobility;
        FavoriteFuelName = UserSettings.FavoriteProduct.Name;
        SitesOnMap = new();
    }

    /// <summary>
    /// Runs before the new value is stored. The switch and ShowFavs set the flag; this handler does
    /// the favourite check and starts the data load.
    /// </summary>
    partial void OnIsShowingFavsChanging(bool value)
    {
        if (value)
        {
            _logger.LogBreadcrumb("SiteList_ShowFavs");
            // With no favourites, the list is set to null and NoFaves shows the empty state, and
            // no load starts.
            if (UserSettings.FavoritSitesCount == 0)
            {
                ListOfStations = null;
                NoFaves = true;
                return;
            }
            NoFaves = false;
            IsBusy = true;
            // Runs without being awaited, so the handler returns at once while favourites load on
            // a thread-pool thread.
            Task.Run(LoadFavorites);
        }
        else
        {
            NoFaves = false;
            // Returning from favourites reloads live data for the map sites saved by Setup.
            Task.Run(()=>FetchLiveData(SitesOnMap));
        }
    }

    [RelayCommand]
    async Task SortByDistance()
    {
        try
        {
            await _logger.LogBreadcrumb("SiteList_SortByDistance");
            // A null list (the empty favourites view) has nothing to sort.
            if (ListOfStations == null) return;
            IsBusy = true;
            IsSortByDistance = true;
            // A new collection is assigned rather than reordered in place, so the property-change
            // notification replaces the bound list.
            var sortedList = new ObservableCollection<SiteInformation>();
            foreach (var _site in ListOfStations.OrderBy(x => x.DistanceToUser))
                sortedList.Add(_site);
            ListOfStations = sortedList;
            IsBusy = false;
        }
        catch (Exception ex)
        {
            await _logger.LogError(ex);
        }
    }

    [RelayCommand]
    async Task Close()
    {
        await _logger.LogBreadcrumb("SiteList_Close");
        await this._messageService.PopLastPopup();
    }

    [RelayCommand]
    async Task ShowFavs()
    {
        try
        {
            await _logger.LogBreadcrumb("SiteList_ShowFavs");
            IsBusy = false;
            if (!IsShowingFavs)
            {
                // Setting the flag runs OnIsShowingFavsChanging, which repeats the favourite check
                // and starts the load. This command only sets the visible state.
                IsShowingFavs = true;
                if (UserSettings.FavoritSitesCount == 0)
                {
                    ListOfStations = null;
                    NoFaves = true;
                    return;
                }
                NoFaves = false;
                IsBusy = true;
            }
            else
            {
                NoFaves = false;
                IsShowingFavs = false;
            }
        }
        catch (Exception ex)
        {
            await _logger.LogError(ex);
        }
    }

    [RelayCommand]
    async Task StartNavigation(SiteInformation station)
    {
        var location = new Location(station.Latitude, station.Longitude);
        onStartNavigation?.Invoke(location);
        // The popup closes after the navigation request is raised.
        await this._messageService.PopLastPopup();
    }

    [RelayCommand]
    void JumpTo(SiteInformation site)
    {
        this._logger.TrackEvent("SiteList_JumpToSite", new()
        {
            {"SiteNumber",site.StationNumber }
        });
        onJumpToSite?.Invoke(new Location(site.Latitude, site.Longitude));
    }

    [RelayCommand]
    async Task ClickStation(SiteInformation site)
    {
        await _logger.LogBreadcrumb("SiteList_OpenSiteDetails");

        await _messageService.CallSiteInformation(site.StationID);
    }

    [RelayCommand]
    async Task SortByPrice()
    {
        try
        {
            await _logger.LogBreadcrumb("SiteList_SortByPrice");
            if (ListOfStations == null) return;
            await Task.Run(() =>
            {
                // An ID of 0 means no favourite product is set. The flag is raised and the order
                // stays as it is.
                if (UserSettings.FavoriteProduct.ID == 0)
                {
                    NoFavoriteFuelIsSet = true;
                    return;
                }
                IsBusy = true;
                IsSortByDistance = false;
                // Orders by the price string. "0.000" is treated as "999" so sites without a price
                // go last. For example, "1.659", "0.000" and "1.599" become "1.599", then "1.659",
                // then the "0.000" site.
                var sortedStations = ListOfStations.OrderBy(x => x.FavouritProductPrice == "0.000" ? "999" : x.FavouritProductPrice).ToList();
                var newCollectionOfObservableCollection = new ObservableCollection<SiteInformation>();
                foreach (var site in sortedStations)
                    newCollectionOfObservableCollection.Add(site);
                ListOfStations = newCollectionOfObservableCollection;
                IsBusy = false;
            });

        }
        catch (Exception ex)
        {
            await _logger.LogError(ex);
        }

    }

    public async Task Setup(List<SiteInformation> _list)
    {
        // With no network only the NoConnection flag is set, and loading still goes ahead.
        if (Microsoft.Maui.Networking.Connectivity.NetworkAccess == Microsoft.Maui.Networking.NetworkAccess.None)
            NoConnection = true;

        // Plug status appears only in e-mobility mode with a favourite product chosen.
        ShowPlugStatus = UserSettings.IsEmobility && UserSettings.FavoriteProduct.ID != 0;
        NoFaves = false;
        IsBusy = true;
        SitesOnMap = _list;
        // Distance is the default, so FetchLiveData does not re-sort by price at its end.
        IsSortByDistance = true;
        ListOfStations = new();
        await Task.Run(()=>FetchLiveData(_list));
    }

    async Task LoadFavorites()
    {
        var favSites = (await _siteService.GetFavoriteSites());
        IsShowingFavs = true;
        // Setting the flag to the value it already holds raises no change, so no second load
        // starts.
        await FetchLiveData(favSites);
    }

    async Task FetchLiveData(List<SiteInformation> list)
    {
        IsBusy = true;
        // Stays empty outside e-mobility mode. One batched request fetches status for all station
        // IDs.
        var evseStatus = new List<ChargingSite>();
        if (UserSettings.IsEmobility)
        {
            evseStatus = await _siteService.GetEvseStatusForList(list.Select(x => x.StationID).ToList());
        }
        var favorit = UserSettings.FavoriteProduct.ID;
        var dataDirectory = FileSystem.AppDataDirectory;
        // Icon files are named after the favourite ID. ID 3 gives plug3.png for available and
        // plug3d.png for unavailable.
        var IconAvailablePath = Path.Combine(dataDirectory, $"plug{favorit}.png");
        var IconUnavailablePath = Path.Combine(dataDirectory, $"plug{favorit}d.png");
        try
        {
            ListOfStations = new();
            // Sites are processed at the same time and added to the collection on the main thread.
            // They appear in the order they finish, not in input order.
            await Parallel.ForEachAsync(list, async (site, cancellationToken) =>
            {
                if (UserSettings.IsEmobility)
                {
                    if (evseStatus != null)
                    {
                        // Status is matched by Id against StationID. A site with no match keeps
                        // its earlier ChargePoints and status text.
                        var chargePoints = evseStatus.FirstOrDefault(x => x.Id == site.StationID)?.ChargePoints;
                        if (chargePoints != null)
                        {
                            site.ChargePoints = chargePoints;
                            // Only charge points with a plug equal to the favourite ID count. With
                            // 4 such points and 1 available, the text is "1 / 4" with the
                            // available icon. With 0 available, the unavailable icon is used.
                            var maxCountOfPoints = site.ChargePoints.Where(x => x.Plugs.Any(y => y == favorit)).Count();
                            var availableCountOfPoints = site.ChargePoints.Where(x => x.Plugs.Any(y => y == favorit)).Where(x => x.State == EvseState.available).Count();

                            site.EvseStatus = $"{availableCountOfPoints} / {maxCountOfPoints}";
                            site.PlugImageSource = IconAvailablePath;
                            if (availableCountOfPoints == 0)
                            {
                                site.PlugImageSource = IconUnavailablePath;
                            }
                        }
                    }
                }
                else
                {
                    // Outside e-mobility, each site's price comes from its own request, made in
                    // parallel.
                    site.FavouritProductPrice = await this._siteService.GetFavoritProductPrice(site.StationID);
                }
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    ListOfStations.Add(site);
                });
            });
        }
        catch (Exception ex)
        {
            // An error stops the loop. Sites already added stay in the list, and the busy flag is
            // still cleared below.
            await _logger.LogError(ex);
        }
        IsBusy = false;
        // Keeps a price sort the user chose earlier once the new data has arrived.
        if (!IsSortByDistance)
            await SortByPrice();
    }
}
