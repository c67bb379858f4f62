/*
 * Drives a map screen that shows stations around the map centre, searches places by geocoding, and
 * computes and draws routes with optional waypoints. The constructor creates the map and
 * subscribes to static events from popups, other view models and the map handler. It then starts
 * an endless polling loop for nearby TNDpay sites and blocks until the site service and Initiate
 * have finished, after which it queues FindUser. Camera movement reaches OnCameraIdle, which
 * reloads sites through LoadAndDrawSites and DrawPins unless a route is set. Routes come from the
 * sites API and are drawn by DrawRoute; ClearRoute removes them again. Fields such as
 * UserLocation, CenterMap, ListOfWaypoints and AutoZoom are written both from UI callbacks and
 * from Task.Run threads.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Maps;
using TorroRel.Controls;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Helper;
using TorroRel.Models.ApiResponses.Routing;
using TorroRel.Models.Sites;
using TorroRel.Platforms.Android;
using TorroRel.Services.Interfaces;
using TorroRel.Views;
using Mopups.Services;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using TorroRel.Data;
using TorroRel.Models;
using static TorroRel.Helper.Messages;
using static TorroRel.Helper.Converter.Converter;

namespace TorroRel.ViewModels;

public partial class Maps_VM : ObservableObject
{
    private readonly ISites_API _sites_API;
    private readonly ICustomLogger _logger;
    private readonly IGoogle_API _google_API;
    private readonly IPopupController _messageService;
    private readonly IHelperClass _helper;
    private readonly ISiteService _siteService;

    /// <summary>
    /// Static actions connect this view model with views and other classes, and each is invoked
    /// with ?. so a null action simply means nobody listens. This class subscribes itself to
    /// onCameraIdle in the constructor and to onStationClicked in SetEventsAndProperties. Because
    /// the actions are static, every new Maps_VM adds one more handler.
    /// </summary>
    public static Action ClearMap;
    public static Action ClearWaypoints;
    public static Action HightlightBin;
    public static Action TNDpayStationNearby;
    public static Action onHideKeyboard;
    public static Action onSearchTextFocus;
    public static Action onTargetTextFocus;
    public static Action<string> onStationClicked;
    public static Action<double, double> onCameraIdle;
    public static Action onMapIsLoaded;
    public static Action onJumpedToSite;

    [ObservableProperty]
    CustomMap currentMap;

    [ObservableProperty]
    View currentView;

    /// <summary>
    /// Text lengths decide the side effects of the setter. For example, "Ber" (3 characters) shows
    /// the delete button but no suggestions, while "Berl" opens the list and starts a fetch.
    /// Setting ShowAutocomplete to true also closes the target list.
    /// </summary>
    public string SearchText
    {
        get => _SearchText;
        set
    {
        _SearchText = value;
        ShowAutocomplete = value.Length > 3;
        ShowDeleteSearchText = value.Length > 1;
        OnPropertyChanged();
            if (ShowAutocomplete)
        {
            // Fire-and-forget. GetAutoComplete later replaces ListOfPrediction from a thread-pool
            // thread.
            Task.Run(async () => await GetAutoComplete(value, false));
            return;
        }
        // Reached only when ShowAutocomplete is already false; assigning it again runs its setter
        // and empties ListOfPrediction once more.
        ShowAutocomplete = false;
    }
}
    string _SearchText;

    /// <summary>
    /// DrawRoute sets this to true whenever a route is shown, and showing it hides the routing bar.
    /// Search, MapClick, OpenRoutingBar and FindUser all check this flag to block or redirect
    /// actions while a route is on screen.
    /// </summary>
    public bool NavBarIsVisible
    {
        get => _NavBarIsVisible;
        set
        {
            _NavBarIsVisible = value;
            if (value)
            {
                RoutingIsVisible = false;
            }
            OnPropertyChanged();
        }
    }
    bool _NavBarIsVisible;

    /// <summary>
    /// ShowAutocomplete and ShowAutocompleteTarget exclude each other: turning one on sets the
    /// other to false, and turning one off empties its prediction list. The recursion stops there
    /// because setting the other flag to false does not touch this one.
    /// </summary>
    public bool ShowAutocomplete
    {
        get => _ShowAutocomplete;
        set
        {
            _ShowAutocomplete = value;
            if (!value)
            {
                ListOfPrediction = [];
            }
            else
            {
                ShowAutocompleteTarget = false;
            }
            OnPropertyChanged();
        }
    }
    bool _ShowAutocomplete;

    public bool ShowAutocompleteTarget
    {
        get => _ShowAutocompleteTarget;
        set
        {
            _ShowAutocompleteTarget = value;
            if (!value)
            {
                ListOfPredictionTarget = [];
            }
            else
            {
                ShowAutocomplete = false;
            }
            OnPropertyChanged();
        }
    }
    bool _ShowAutocompleteTarget;

    /// <summary>
    /// Picking a suggestion writes it into SearchText, which queues a new autocomplete fetch when
    /// it is longer than 3 characters, then runs Search and closes the list. Search assigns null
    /// back to this property, which only raises the change notification. Search is async void, so
    /// this setter goes on as soon as Search reaches its first await.
    /// </summary>
    public string SelectedPrediction
    {
        get => _SelectedPrediction;
        set
        {
            _SelectedPrediction = value;
            if (value != null)
            {
                SearchText = value;
                Search();
                ShowAutocomplete = false;
            }
            OnPropertyChanged();
        }
    }
    string _SelectedPrediction;

    /// <summary>
    /// Works like SelectedPrediction but for the destination field. StartRouting itself resets this
    /// property to null at its start.
    /// </summary>
    public string SelectedTargetPrediction
    {
        get => _SelectedTargetPrediction;
        set
        {
            _SelectedTargetPrediction = value;
            if (value != null)
            {
                TargetText = value;
                StartRouting();
                ShowAutocompleteTarget = false;
            }
            OnPropertyChanged();
        }
    }
    string _SelectedTargetPrediction;

    /// <summary>
    /// With the routing bar open, the search field is the start of the route. A blank start means
    /// the current location, because StartRouting then takes the GPS position, so the placeholder
    /// switches to match.
    /// </summary>
    public bool RoutingIsVisible
    {
        get => _RoutingIsVisible;
        set
        {
            _RoutingIsVisible = value;
            if (value)
            {
                SearchTextPlaceholder = "aktueller Standort";
            }
            else
            {
                SearchTextPlaceholder = "Tankstelle finden";
            }
            OnPropertyChanged();
        }
    }
    bool _RoutingIsVisible;

    /// <summary>
    /// Uses the same length thresholds as SearchText: suggestions from 4 characters, the delete
    /// button from 2. The results fill ListOfPredictionTarget.
    /// </summary>
    public string TargetText
    {
        get => _TargetText;
        set
        {
            _TargetText = value;
            ShowAutocompleteTarget = value.Length > 3;
            ShowDeleteTargetText = value.Length > 1;
            OnPropertyChanged();
            if (ShowAutocompleteTarget)
            {
                Task.Run(async () => await GetAutoComplete(value, true));
                return;
            }
            ShowAutocomplete = false;
        }
    }
    string _TargetText;

    /// <summary>
    /// Each get of these properties creates a new Command instance.
    /// </summary>
    public ICommand cmdSearch => new Command(Search);
    public ICommand cmdOpenSearchBar => new Command(() => IsSearchbarVisible = !IsSearchbarVisible);
    public ICommand cmdOpenFilterBar => new Command(async () => await _messageService.GetSetFilterPopup());
    public ICommand cmdOpenList => new Command(OpenList);
    public ICommand cmdSOSclick => new Command(async () => await _messageService.GetSOSPopup());
    public ICommand cmdClearRoute => new Command(ClearRoute);
    public ICommand cmdStartNavigation => new Command(SendNavigatinToMaps);
    /// <summary>
    /// FindUser runs on the thread pool with AutoZoom forced on, so the iOS auto zoom in
    /// OnCameraIdle applies again.
    /// </summary>
    public ICommand cmdFindUser => new Command(async () => await Task.Run(async () =>
    {
        AutoZoom = true;
        await FindUser();
    }));
    public ICommand cmdRouting => new Command(OpenRoutingBar);
    public ICommand cmdStartRouting => new Command(StartRouting);
    public ICommand cmdHideWaypointHint => new Command(HideWaypointHint);
    /// <summary>
    /// Dropping SearchedLocation means a later search starts without the old point. Focus goes back
    /// to the search field through the view's action.
    /// </summary>
    public ICommand cmdDeleteSearchText => new Command(() =>
    {
        SearchText = "";
        onSearchTextFocus?.Invoke();
        SearchedLocation = null;
    });
    public ICommand cmdDeleteTargetText => new Command(() =>
    {
        TargetText = "";
        onTargetTextFocus?.Invoke();
    });

    [ObservableProperty]
    ObservableCollection<SiteInformation> listOfStations;

    [ObservableProperty]
    bool isSearchbarVisible;

    [ObservableProperty]
    string searchTextPlaceholder;

    [ObservableProperty]
    int viewRadius;

    [ObservableProperty]
    string currentDistance;

    [ObservableProperty]
    string currentDuration;

    [ObservableProperty]
    int stationsAtRoute;

    [ObservableProperty]
    SiteInformation selectedStation;

    [ObservableProperty]
    bool filterIsSet;

    [ObservableProperty]
    ObservableCollection<string> listOfPrediction;

    [ObservableProperty]
    ObservableCollection<string> listOfPredictionTarget;

    [ObservableProperty]
    bool showWaypointHint;

    [ObservableProperty]
    bool showDeleteSearchText;

    [ObservableProperty]
    bool showDeleteTargetText;

    [ObservableProperty]
    bool isFetchingPosition;

    [ObservableProperty]
    bool mapSectionTooLarge = false;

    [ObservableProperty]
    bool listIsLoading = false;

    /// <summary>
    /// Waypoints are kept in the order they were added and passed to GetRoute. Stations are matched
    /// to waypoints by exact equality of latitude and longitude.
    /// </summary>
    List<Location> ListOfWaypoints = [];
    /// <summary>
    /// A non-null value puts the screen in route mode: camera moves stop reloading sites, and
    /// several handlers redraw this route.
    /// </summary>
    CalculatedRoute CurrentRoute;
    /// <summary>
    /// Centre for which sites were last loaded. OnCameraIdle compares against it to skip a repeat
    /// load, and a null value forces the next load.
    /// </summary>
    Location CenterMap;
    /// <summary>
    /// Geocoded point of the last search, used for the search pin in DrawPins.
    /// </summary>
    Location SearchedLocation;
    /// <summary>
    /// Last device position read. It stays null until FindUser, StartRouting or StartNavigation
    /// obtains one.
    /// </summary>
    Location UserLocation;
    /// <summary>
    /// Destination of the last route, reused when StartNavigation is called with null.
    /// </summary>
    Location CurrentTargetLocation;
    /// <summary>
    /// One-shot flag: HandleWaypoints sets it so that StartNavigation keeps ListOfWaypoints, and
    /// StartNavigation resets it on every call.
    /// </summary>
    bool keepWaypoints;
    /// <summary>
    /// Set and cleared by the small station popup. While it is true, the next map tap only clears
    /// it instead of moving the camera.
    /// </summary>
    bool StationInformationIsOpen;
    /// <summary>
    /// Enables the iOS zoom-to-sites in OnCameraIdle. Pinching or opening a station turns it off;
    /// finding the user, tapping the map and searching turn it on again.
    /// </summary>
    bool AutoZoom = true;
    /// <summary>
    /// Set by JumpToSite and consumed in OnCameraIdle once sites around the new position are drawn.
    /// </summary>
    bool jumpedToSite;
    /// <summary>
    /// Charging status from the last DrawPins run in e-mobility mode, reused by
    /// OpenStationInformation without a new request.
    /// </summary>
    List<ChargingSite> evseStatus = new();

    /// <summary>
    /// The order of steps matters. OpenMap must create CurrentMap before anything else touches it,
    /// and the PropertyChanged hook is attached only after initialisation. The Wait blocks the
    /// constructing thread until the site service Init and Initiate complete. FindUser is only
    /// queued, not awaited.
    /// </summary>
    public Maps_VM(ICustomLogger logger, IRepositoryFactory _repositoryFactory, IPopupController messageService, IHelperClass helper, ISiteService siteService)
    {
        _logger = logger;
        _messageService = messageService;
        _sites_API = _repositoryFactory.Sites_Api;
        _google_API = _repositoryFactory.Google_Api;
        _helper = helper;
        _siteService = siteService;

        _logger.LogBreadcrumb("Map_Created");
        OpenMap();
        SetEventsAndProperties();
        // Endless loop, discarded on purpose by assigning to _; it polls for as long as the
        // process runs.
        _ = Task.Run(async () => await CheckForTNDpayStations());
        onCameraIdle += OnCameraIdle;

        Task.Run(async () =>
        {
            await _siteService.Init();
            if (await Initiate())
            {
                Task.Run(async () => await FindUser()).IgnoreAwait();
            };
        }).Wait();
        CurrentMap.PropertyChanged += MapPropertyChanged;
    }

    /// <summary>
    /// The map's own user marker is turned off; DrawPins adds a "Du" pin with a custom image
    /// instead. When called from the constructor CurrentRoute is still null, so the redraw branch
    /// is skipped there.
    /// </summary>
    private async void OpenMap()
    {
        CurrentMap = new()
        {
            IsShowingUser = false
        };
        CurrentView = CurrentMap;
        CurrentMap.MapClicked += MapClick;

        if (CurrentRoute!=null)
        {
            await DrawRoute(CurrentRoute);
        }
    }

    /// <summary>
    /// The handlers attached here to static events of other classes are never detached, so they
    /// stay alive for the lifetime of this instance.
    /// </summary>
    private void SetEventsAndProperties()
    {
        SearchTextPlaceholder = "Tankstelle finden";
        CustomMapHandler.onSiteClicked += OpenStationWindow;
        CustomMapHandler.onMapPinched += () => AutoZoom = false;

        popStationInfoSmall_VM.OnHandleWaypoint += HandleWaypoints;
        popSetFilter_VM.OnFilterSet += SetFilter;
        popSelectFavoriteProduct_VM.FavoriteChanged += SetFilter;
        popStationInfo_VM.StartNavigation += StartNavigation;
        StationList_VM.onStartNavigation += StartNavigation;
        // JumpToSite is wrapped in an async lambda so it can be attached to the Action<Location>
        // event.
        StationList_VM.onJumpToSite += async (Location s)=> await JumpToSite(s);
        popStationInfoSmall_VM.onRouteClicked += StartNavigation;

        popStationInfoSmall.onStationInformationIsOpend += () => StationInformationIsOpen = true;
        popStationInfoSmall.onStationInformationIsClosed += () => StationInformationIsOpen = false;

        Settings_VM.onReset += async () => await Reset();

        popSelectType_VM.onReset += async () => await LoadAndDrawSites();

        onStationClicked += OpenStationWindow;

        ListOfPrediction = [];
    }

    /// <summary>
    /// Disturbances are fetched only when the device reports internet access. The 1 second
    /// Thread.Sleep blocks the thread-pool thread the constructor runs this on. The method returns
    /// true whenever it completes, so the constructor's FindUser branch runs after every successful
    /// pass.
    /// </summary>
    async Task<bool> Initiate()
    {
        AutoZoom = true;
        bool status = Connectivity.NetworkAccess == NetworkAccess.Internet;
        if (status)
        {
            await _sites_API.GetDisturbances();
        }
        try
        {
            Thread.Sleep(1000);
        }
        catch (Exception ex)
        {
            await _logger.LogError(ex);
        }

        onMapIsLoaded?.Invoke();
        return true;
    }

    /// <summary>
    /// Handles camera changes on non-Android platforms. On Android it returns at once, so site
    /// reloading there depends on onCameraIdle being invoked. In route mode it also returns, so the
    /// shown sites stay fixed to the route.
    /// </summary>
    private void MapPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            return;
        }
        if (CurrentRoute !=null)
        {
            return;
        }
        if(e.PropertyName == "VisibleRegion")
        {
            _logger.LogBreadcrumb("Map_Moved");
            // Truncates to 10 decimal places, the same rounding OnCameraIdle applies to CenterMap.
            // For example, 48.123456789012 becomes 48.1234567890.
            double latitude = Math.Truncate(CurrentMap.VisibleRegion.Center.Latitude * 1e10) / 1e10;
            double longitude = Math.Truncate(CurrentMap.VisibleRegion.Center.Longitude * 1e10) / 1e10;
            OnCameraIdle(latitude, longitude);
        }
    }

    /// <summary>
    /// Skips all work when the new centre equals CenterMap after truncation. Otherwise it closes
    /// both suggestion lists, stops in route mode, and reloads sites around the new centre. On iOS
    /// with AutoZoom on, it then zooms to the site service's maximum site distance.
    /// </summary>
    private async void OnCameraIdle(double latitude, double longitude)
    {
        try
        {
            await _logger.LogBreadcrumb("Map_CameraIdle");
            if (CenterMap != null)
            {
                var CenterLatitude = Math.Truncate(CenterMap.Latitude * 1e10) / 1e10;
                var CenterLongitude = Math.Truncate(CenterMap.Longitude * 1e10) / 1e10;

                // Both sides are built the same way, a "lat|lon" string from ToString, so equal
                // truncated coordinates produce equal strings.
                string LocationData = latitude.ToString() + "|" + longitude.ToString();
                string CenterMapData = CenterLatitude.ToString() + "|" + CenterLongitude.ToString();
                if (LocationData == CenterMapData)
                {
                    return;
                }
            }
        }
        catch (Exception ex)
        {
            await _logger.LogError(ex);
        }
        ShowAutocomplete = false;
        ShowAutocompleteTarget = false;
        //Map is moved
        if (CurrentRoute != null)
        {
            return;
        }

        // CenterMap must be set before LoadAndDrawSites, which queries sites around this value.
        CenterMap = new(latitude, longitude);
        await LoadAndDrawSites();

        // GetMaxDistancefromListOfSites gives a distance in kilometres. It is used only as the iOS
        // zoom radius below, while the centre stays unchanged.
        double KMradius = await _siteService.GetMaxDistancefromListOfSites();

        if (AutoZoom && DeviceInfo.Platform == DevicePlatform.iOS)
        {
            //AUTO ZOOM
            CurrentMap.CancelAnimations();
            CurrentMap.MoveToRegion(MapSpan.FromCenterAndRadius(CurrentMap.VisibleRegion.Center, Distance.FromKilometers(KMradius)));
        }
        // The jump listener runs only after the sites around the jumped-to place have been drawn,
        // and only once per jump.
        if (jumpedToSite)
        {
            onJumpedToSite?.Invoke();
            jumpedToSite = false;
        }
    }

    /// <summary>
    /// Closes every popup first, then centres on the location while keeping the current zoom
    /// radius. The resulting camera idle clears jumpedToSite and raises onJumpedToSite.
    /// </summary>
    private async Task JumpToSite(Location location)
    {
        await _messageService.PopAll();
        jumpedToSite = true;
        await Task.Run(() => MainThread.InvokeOnMainThreadAsync(()=> CurrentMap.MoveToRegion(MapSpan.FromCenterAndRadius(location, CurrentMap.VisibleRegion.Radius)))); 
    }

    /// <summary>
    /// Ignores ids that are not numeric and id "0"; the user and search pins built in DrawPins set
    /// no StationID. The station is looked up in ListOfStations and centred without changing zoom.
    /// The popup is told whether the station is already a waypoint by exact coordinate match.
    /// </summary>
    private async void OpenStationWindow(string id)
    {
        try
        {
            AutoZoom = false;
            if (!int.TryParse(id, out int numericID)) return;
            if (id == "0") return;

            var station = ListOfStations.FirstOrDefault(x => x.StationID == int.Parse(id));

            if (station== null)
            {
                Messages.UnknownError();
                return;
            }
            CurrentMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Location(station.Latitude, station.Longitude), CurrentMap.VisibleRegion.Radius));
            await _messageService.CallSmallSiteInformation(station, UserLocation, NavBarIsVisible, ListOfWaypoints.Any(x => x.Latitude == station.Latitude && x.Longitude == station.Longitude));

            try
            {
                SelectedStation = station;
            }
            catch (Exception)
            {
                SelectedStation = null;
            }
        }
        catch (Exception ex)
        {
            await _logger.LogError(ex);
        }
    }

    /// <summary>
    /// Toggles the station as a waypoint: an existing coordinate match is removed (first match),
    /// otherwise it is appended. keepWaypoints then lets StartNavigation(null) recompute the route
    /// to CurrentTargetLocation with the updated list. For example, adding station A to an empty
    /// list gives [A]; toggling A again gives [].
    /// </summary>
    private async void HandleWaypoints(object sender, SiteInformation e)
    {
        if (ListOfWaypoints.Exists(x => x.Latitude == e.Latitude && x.Longitude == e.Longitude))
        {
            await Waypoint(e.Name + " entfernt");
            await _logger.TrackEvent("WaypointRemoved");

            ListOfWaypoints.Remove(ListOfWaypoints.First(x => x.Latitude == e.Latitude && x.Longitude == e.Longitude));
        }
        else
        {
            ListOfWaypoints.Add(new Location(e.Latitude, e.Longitude));
            await _logger.TrackEvent("WaypointAdded");

            await Waypoint(e.Name + " als Wegpunkt hinzugefügt");
        }
        keepWaypoints = true;
        StartNavigation(null);
    }

    /// <summary>
    /// Reads CurrentRoute for the tracking data and for the URL built by
    /// CalculatedRouteToGoogleMapsKey. If the launcher fails, a generic error is shown and the
    /// exception is logged.
    /// </summary>
    private async void SendNavigatinToMaps()
    {
        await _logger.TrackEvent("OpenGoogleMaps",new Dictionary<string, string> { { "Route:", $"{CurrentRoute.Origin.latitude}:{CurrentRoute.Origin.longitude} -> {CurrentRoute.Destination.latitude}:{CurrentRoute.Destination.longitude}" } });
        string url = CalculatedRouteToGoogleMapsKey(CurrentRoute);
        try
        {
            await Launcher.OpenAsync(new Uri(url));
        }
        catch (Exception ex)
        {
            UnknownError();
            await _logger.LogError(ex);
        }
    }

    /// <summary>
    /// While a route is shown the routing bar does not toggle; HightlightBin is invoked instead.
    /// </summary>
    private void OpenRoutingBar()
    {
        if (NavBarIsVisible)
        {
            HightlightBin?.Invoke();
            return;
        }
        RoutingIsVisible = !RoutingIsVisible;
    }

    /// <summary>
    /// A blank SearchText means the start is the GPS position; otherwise the start is the first
    /// geocoding hit for SearchText. The destination is the first hit for TargetText. The route
    /// includes the current waypoints and is drawn only when the API returns one. Any exception in
    /// the outer try shows the no-connection message, whatever its cause.
    /// </summary>
    private async void StartRouting()
    {
        onHideKeyboard?.Invoke();
        // Resetting the selection lets the same suggestion fire the setter again next time; the
        // null branch of that setter only raises the change notification.
        SelectedTargetPrediction = null;
        if (TargetText != null)
        {
            try
            {
                Location StartLocation = null;

                if (String.IsNullOrWhiteSpace(SearchText))
                {
                    // Records a location failure so NoGPS can be awaited after the catch block,
                    // followed by an early return.
                    int exceptionHit = 0;
                    try
                    {
                        UserLocation = await Geolocation.GetLocationAsync();
                        StartLocation = new Location(UserLocation.Latitude, UserLocation.Longitude);
                    }
                    catch (Exception)
                    {
                        exceptionHit = 1;
                    }
                    if (exceptionHit == 1)
                    {
                        await NoGPS();
                        return;
                    }
                }
                else
                {
                    var locations = await Geocoding.Default.GetLocationsAsync(SearchText);

                    if (!locations.Any())
                    {
                        await StartNotFound();
                        return;
                    }
                    StartLocation = locations.FirstOrDefault();
                }
                var Targetlocations = await Geocoding.Default.GetLocationsAsync(TargetText);
                if (!Targetlocations.Any())
                {
                    await DestinationNotFound();
                    return;
                }
                var localTargetLocation = Targetlocations.FirstOrDefault();
                var TargetLocation = new Location(localTargetLocation.Latitude, localTargetLocation.Longitude);
                await _logger.TrackEvent("StartRoutingViaTextfield");

                // CurrentRoute is replaced even when the API returns null.
                CurrentRoute = await _sites_API.GetRoute(StartLocation, localTargetLocation, ListOfWaypoints);
                if (CurrentRoute != null)
                {
                    await DrawRoute(CurrentRoute);
                }
                CurrentTargetLocation = new(TargetLocation.Latitude, TargetLocation.Longitude);

                var start = new Location(StartLocation.Latitude, StartLocation.Longitude);
                var target = new Location(TargetLocation.Latitude, TargetLocation.Longitude);
                // The camera is centred by GetCenterBetweenLocations with a radius equal to the
                // full start–target distance; for example, points 100 km apart get a 100 km
                // radius. Marshalled with BeginInvoke because this code may resume off the UI
                // thread.
                MainThread.BeginInvokeOnMainThread(()=> CurrentMap.MoveToRegion(MapSpan.FromCenterAndRadius(_siteService.GetCenterBetweenLocations(new() { start, target }), Distance.BetweenPositions(start, target))));
            }
            catch (Exception)
            {
                await NoConnectionToInternet();
            }
        }
    }

    /// <summary>
    /// Clearing both texts also closes both suggestion lists through their setters. In route mode
    /// it calls ClearRoute and returns false. ClearRoute hides the nav bar and then calls FindUser
    /// again, so that second call runs the full path.
    /// </summary>
    private async Task<bool> FindUser()
    {
        IsFetchingPosition = true;
        AutoZoom = true;
        SearchText = "";
        TargetText = "";
        if (NavBarIsVisible)
        {
            ClearRoute();
            return false;
        }
        try
        {
            // With permission denied, the permission popup is pushed and the method returns false.
            if (await CurrentMap.CheckAndRequestLocationPermission() == PermissionStatus.Denied)
            {
                await MopupService.Instance.PushAsync(new popPermissionNeeded(), true);
                IsFetchingPosition = false;
                return false;
            }
            // Uses the cached last known position, which can be null. In that case the camera is
            // not moved, but CenterMap is still updated below.
            UserLocation = await Geolocation.GetLastKnownLocationAsync();

            if (UserLocation != null)
            {
                try
                {
                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        CurrentMap.customPins.Clear();
                        CurrentMap.Pins.Clear();
                    });

                    // Polls IsLoaded on the main thread once a second, so the camera move is
                    // issued only once the map can take it.
                    bool mapIsLoaded = false;
                    while (!mapIsLoaded)
                    {
                        await Task.Delay(1000);
                       
                        await MainThread.InvokeOnMainThreadAsync(()=> mapIsLoaded = CurrentMap.IsLoaded);
                    }

                    // new Distance(20000) is in metres, giving a 20 km radius around the user.
                    MainThread.BeginInvokeOnMainThread(() => CurrentMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Location(UserLocation.Latitude, UserLocation.Longitude), new Distance(20000))));
                }
                catch (Exception ex)
                {
                }
            }
            // Exceptions from clearing pins or moving the camera are swallowed above, so this
            // update of CenterMap still runs and the method returns true.
            if (CurrentMap != null && CurrentMap.VisibleRegion != null && CurrentMap.VisibleRegion.Center != null)
            {
                CenterMap = CurrentMap.VisibleRegion.Center;
            }
        }
        catch (Exception ex)
        {
            IsFetchingPosition = false;
            await NoGPS();
            return false;
        }
        IsFetchingPosition = false;
        return true;
    }

    /// <summary>
    /// A null location reuses CurrentTargetLocation, as waypoint toggles and filter changes do.
    /// Waypoints are dropped unless keepWaypoints was set, and the flag is reset on every call. Any
    /// failure getting the position, the target or the route is reported as NoGPS.
    /// </summary>
    private async void StartNavigation(Location location)
    {
        ShowWaypointHint = UserSettings.ShowWaypointHint;
        if (!keepWaypoints) ListOfWaypoints = [];
        keepWaypoints = false;

        try
        {
            UserLocation = await Geolocation.GetLastKnownLocationAsync();
            if (location != null)
            {
                CurrentTargetLocation = location;
            }
            var route = await _sites_API.GetRoute(new(UserLocation.Latitude, UserLocation.Longitude), new(CurrentTargetLocation.Latitude, CurrentTargetLocation.Longitude), ListOfWaypoints);
            await DrawRoute(route);
            await _logger.TrackEvent("CalculateNavigation");
        }
        catch (Exception ex)
        {
            await NoGPS();
            return;
        }
        var start = new Location(UserLocation.Latitude, UserLocation.Longitude);
        var target = new Location(CurrentTargetLocation.Latitude, CurrentTargetLocation.Longitude);
        bool mapIsLoaded = false;
        // Waits in 1 second steps until the map reports loaded, then frames the route like
        // StartRouting does.
        while (!mapIsLoaded)
        {
            await Task.Delay(1000);

            mapIsLoaded = CurrentMap.IsLoaded;
        }
        MainThread.BeginInvokeOnMainThread(()=> CurrentMap.MoveToRegion(MapSpan.FromCenterAndRadius(_siteService.GetCenterBetweenLocations(new() { start, target }), Distance.BetweenPositions(start,target))));
    }

    /// <summary>
    /// Removing the map elements removes the polyline on the UI thread. Nulling CenterMap keeps the
    /// next camera idle from being skipped as a repeat. FindUser then re-centres on the user.
    /// </summary>
    private async void ClearRoute()
    {
        await MainThread.InvokeOnMainThreadAsync(() => CurrentMap.MapElements.Clear());
        CurrentRoute = null;
        CenterMap = null;
        ListOfWaypoints = [];
        NavBarIsVisible = false;
        SearchText = "";
        TargetText = "";
        await FindUser();
    }

    /// <summary>
    /// Returns the number of stations looped over, including those skipped for latitude 0 or for
    /// failing. For example, 5 stations with one at latitude 0 still return 5.
    /// </summary>
    private async Task<int> DrawPins()
    {
        if (ListOfStations == null || ListOfStations.Count == 0)
        {
            return 0;
        }
        var tmpList = ListOfStations;

        int counter = 0;

        // In e-mobility mode the charging status for all listed station IDs is fetched once per
        // call and kept in evseStatus.
        if (UserSettings.IsEmobility)
        {
            var IDList = tmpList.Select(x => x.StationID).ToList();

            evseStatus = await _siteService.GetEvseStatusForList(IDList);
        }

        int favorit = UserSettings.FavoriteProduct.ID;
        string FilePath = FileSystem.AppDataDirectory;

        // Icon files are named after the favourite product ID, such as plug{ID}.png for available
        // and plug{ID}d.png for none available, inside the app data folder.
        string IconAvailablePath = Path.Combine(FilePath, "plug" + favorit + ".png");

        string IconUnavailablePath = Path.Combine(FilePath, "plug" + favorit + "d.png");

        foreach (var station in tmpList)
        {
            counter++;
            try
            {
                //It is better to leave out stations that are at position 0
                if (station.Latitude != 0)
                {
                    if (UserSettings.IsEmobility && evseStatus != null)
                    {
                        var evse = evseStatus.FirstOrDefault(x => x.Id == station.StationID);
                        if (evse != null)
                        {
                            station.ChargePoints = evse.ChargePoints;
                            // Counts charge points carrying the favourite plug, then how many of
                            // those are available. For example, 3 matching points with 1 available
                            // give "1 / 3" and the available icon; 0 available switches to the "d"
                            // icon.
                            var SameType = station.ChargePoints.Where(x => x.Plugs.Any(y => (y == favorit))).Count();
                            var Available = station.ChargePoints.Where(x => x.Plugs.Any(y => (y == favorit))).Where(x => x.State == EvseState.available).Count();
                            station.EvseStatus = $"{Available} / {SameType}";
                            station.PlugImageSource = IconAvailablePath;
                            if (Available== 0)
                            {
                                station.PlugImageSource = IconUnavailablePath;
                            }
                        }
                    }

                    var pin = await ConvertSiteToPin(station);
                    // Only on Android are pin taps routed through MarkerClicked to
                    // OpenStationInformation. OpenStationWindow is reached through
                    // CustomMapHandler.onSiteClicked and onStationClicked instead.
                    if (Microsoft.Maui.Devices.DeviceInfo.Current.Platform == DevicePlatform.Android)
                        pin.MarkerClicked += OpenStationInformation;

                    pin.ImageSource = "pin";

                    if (UserSettings.IsEmobility)
                    {
                        // The e-mobility image is chosen by the pin's EvseStatus, with "gray" and
                        // "red" getting their own images and anything else "epin".
                        pin.ImageSource = pin.EvseStatus switch
                        {
                            "gray" => "epin_gray",
                            "red" => "epin_red",
                            _ => "epin",
                        };
                    }
                    // Matches whole ';'-separated tokens only, so "21;5" matches but "121;5" does
                    // not. A match overrides any earlier image.
                    if (station.PaymentsString.Split(';').Any(x => x == "21")) pin.ImageSource = "pinpay";

                    // Station pins are queued on the UI thread, whereas the user and search pins
                    // below are added directly on the current thread.
                    MainThread.BeginInvokeOnMainThread(() => CurrentMap.Pins.Add(pin));
                }
            }
            catch (Exception ex)
            {
                await _logger.LogError(ex);
            }
        }

        try
        {
            // The search pin is added only together with a known user position and a non-blank
            // SearchText. Any exception in this block, such as from a null SearchedLocation, is
            // ignored and the counter is still returned.
            if (UserLocation != null)
            {
                var userPin = new CustomPin()
                {
                    Location = new Location(UserLocation.Latitude, UserLocation.Longitude),
                    Type = PinType.Place,
                    Label = "Du",
                    ImageSource = "user.png"
                };
                CurrentMap.Pins.Add(userPin);

                if (!String.IsNullOrWhiteSpace(SearchText))
                {
                    var searchPin = new CustomPin()
                    {
                        Location = new Location(SearchedLocation.Latitude, SearchedLocation.Longitude),
                        Type = PinType.Place,
                        Label = "Target",
                        ImageSource = "target"
                    };
                    CurrentMap.Pins.Add(searchPin);
                }
            }
        }
        catch (Exception ex)
        {}
        return counter;
    }

    /// <summary>
    /// Route stations are stored in UserSettings.RouteStations only when there are some, while
    /// StationsAtRoute becomes 0 for a null list. Setting NavBarIsVisible puts the UI into route
    /// mode before the map is cleared. The encoded polyline is decoded once and used both for
    /// CurrentMap.Positions and for the drawn line. The station list is rebuilt from
    /// CurrentMap.stations, the pins are drawn, and the polyline is added last.
    /// </summary>
    private async Task DrawRoute(CalculatedRoute route)
    {
        try
        {
            if (route.Sites != null && route.Sites.Count > 0)
            {
                UserSettings.RouteStations = route.Sites.ToList();
            }
            StationsAtRoute = route.Sites?.Count ?? 0;
            NavBarIsVisible = true;
            ClearMap?.Invoke();

            CurrentMap.Positions = [];
            CurrentMap.Pins.Clear();
            CurrentMap.customPins.Clear();
            CurrentMap.MapElements.Clear();

            CurrentRoute = route;

            CurrentDuration = CurrentRoute.Duration;
            CurrentDistance = CurrentRoute.Distance;

            var polyline = new Polyline
            {
                StrokeWidth = 10,
                StrokeColor = Colors.CornflowerBlue
            };

            var polyPoints = DecodePolyline.DecodePolylinePoints(route.Polylines).ToList();
            CurrentMap.Positions.AddRange(polyPoints);
            foreach (var position in polyPoints)
            {
                polyline.Geopath.Add(position);
            }
            if (CurrentRoute.Sites != null)
            {
                CurrentMap.stations = CurrentRoute.Sites.ToList();
            }
            ObservableCollection<SiteInformation> TMPStationsList = new ObservableCollection<SiteInformation>();
            foreach (var item in CurrentMap.stations)
            {
                TMPStationsList.Add(item);
            }
            ListOfStations = TMPStationsList;
            await DrawPins();
            CurrentMap.MapElements.Add(polyline);
        }
        catch (Exception ex)
        {
            await _logger.LogError(ex);
        }
    }

    /// <summary>
    /// Refreshes FilterIsSet first. In route mode the route to the same target is recomputed so the
    /// route stations follow the filter; since keepWaypoints is false at that point, the waypoints
    /// are cleared. Without a route it reloads the sites around CenterMap.
    /// </summary>
    private async void SetFilter()
    {
        FilterIsSet = await _helper.FilterIsSet();
        try
        {
            if (NavBarIsVisible)
            {
                StartNavigation(CurrentTargetLocation);
                return;
            }
            await LoadAndDrawSites();
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// A tap while the station popup is open only resets the flag. In route mode the tap flashes
    /// the bin and does nothing else. Otherwise it waits for the map to load, centres on the tapped
    /// point keeping the zoom radius, and redraws CurrentRoute if one is set.
    /// </summary>
    private async void MapClick(object sender, MapClickedEventArgs e)
    {
        onHideKeyboard?.Invoke();
        if (StationInformationIsOpen)
        {
            StationInformationIsOpen = false;
            return;
        }
        ShowAutocomplete = false;
        if (NavBarIsVisible)
        {
            MainThread.BeginInvokeOnMainThread(() => HightlightBin?.Invoke());
            return;
        }
        AutoZoom = true;
        bool mapInitialized = false;
        while (!mapInitialized)
        {
            await Task.Delay(1000);

            mapInitialized = CurrentMap.IsLoaded;
        }
        CurrentMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Location(e.Location.Latitude,e.Location.Longitude), CurrentMap.VisibleRegion.Radius));
        if (CurrentRoute!=null)
        {
            await DrawRoute(CurrentRoute);
        }
    }

    /// <summary>
    /// Closes both lists and resets SelectedPrediction, and is blocked in route mode. A blank text
    /// only drops SearchedLocation. Otherwise the first geocoding hit becomes SearchedLocation and
    /// the camera centres on it with a 20 km radius. Any exception shows the no-connection message.
    /// </summary>
    private async void Search()
    {
        ShowAutocomplete = false;
        ShowAutocompleteTarget = false;
        SelectedPrediction = null;
        if (NavBarIsVisible)
        {
            HightlightBin?.Invoke();
            return;
        }
        if (String.IsNullOrWhiteSpace(SearchText))
        {
            if (SearchedLocation != null)
            {
                SearchedLocation = null;
            }
            return;
        }

        onHideKeyboard?.Invoke();
        await _logger.TrackEvent("SearchForPoint");
        try
        {
            // Parentheses become spaces before geocoding; for example, "Berlin (Mitte)" becomes
            // "Berlin  Mitte ". Assigning through the property runs the SearchText setter again,
            // so a text longer than three characters queues another autocomplete request.
            SearchText = SearchText.Replace('(', ' ').Replace(')', ' ');
            var locations = await Geocoding.Default.GetLocationsAsync(SearchText);
            if (locations == null)
            {
                await NoPlaceFound();
                return;
            }
            var foundLocation = locations.FirstOrDefault();
            if (!locations.Any())
            {
                await NoPlaceFound();
                return;
            }
            SearchedLocation = new(foundLocation.Latitude, foundLocation.Longitude);

            CurrentMap.Pins.Clear();
            ClearMap?.Invoke();

            AutoZoom = true;
            if (CurrentRoute != null)
            {
                await DrawRoute(CurrentRoute);
            }
            bool mapIsLoaded = false;
            while (!mapIsLoaded)
            {
                await Task.Delay(1000);

                mapIsLoaded = CurrentMap.IsLoaded;
            }
            CurrentMap.MoveToRegion(MapSpan.FromCenterAndRadius(new(SearchedLocation.Latitude, SearchedLocation.Longitude), Distance.FromKilometers(20)));
        }
        catch (Exception ex)
        {
            await NoConnectionToInternet();
        }
    }

    /// <summary>
    /// Passes a copy of ListOfStations sorted by ascending DistanceToUser to the list popup,
    /// together with UserLocation. With no stations, an error message is shown instead.
    /// ListIsLoading is true while this runs.
    /// </summary>
    private async void OpenList()
    {
        await _logger.TrackEvent("ListOpend");
        ListIsLoading = true;
        if (ListOfStations != null && ListOfStations.Count > 0)
        {
            List<SiteInformation> tmpList = new List<SiteInformation>(ListOfStations.OrderBy(x => x.DistanceToUser));
            if (tmpList.Count > 0)
            {
                await _messageService.CallSiteList(tmpList, UserLocation);
            }
        }
        else
        {
            await CustomError("Keine Tankstellen für Listenansicht vorhanden");
        }
        ListIsLoading = false;
    }

    /// <summary>
    /// Pins and stations are cleared on the UI thread before anything else. If VisibleRegion is
    /// still null, it stops with an empty map. Sites are fetched around CenterMap, passed as both
    /// arguments. An empty result shows the no-stations message and skips DrawPins.
    /// </summary>
    async Task LoadAndDrawSites()
    {
        ClearMap?.Invoke();
        try
        {
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                CurrentMap.customPins.Clear();
                CurrentMap.Pins.Clear();
                CurrentMap.stations.Clear();
            });
        }
        catch (Exception ex)
        {
            await _logger.LogError(ex);
        }
        if (CurrentMap.VisibleRegion == null)
            return;

        ObservableCollection<SiteInformation> TMPStationsList = new ObservableCollection<SiteInformation>();

        foreach (var item in await _siteService.GetSitesNearLocation(CenterMap, CenterMap))
        {
            TMPStationsList.Add(item);
        }

        ListOfStations = TMPStationsList;
        if (ListOfStations.Count == 0)
        {
            await NoStationsFound();
            return;
        }
        await DrawPins();
    }

    /// <summary>
    /// Android pin-tap handler. Pins with StationID 0, the user and search pins, are ignored.
    /// HideInfoWindow suppresses the native info bubble, and the camera centres on the pin keeping
    /// the zoom radius. The charging status comes from evseStatus cached by the last DrawPins, and
    /// exceptions from the popup call are swallowed.
    /// </summary>
    private async void OpenStationInformation(object sender, PinClickedEventArgs e)
    {
        AutoZoom = false;
        if (((CustomPin)sender).StationID == 0)
        {
            return;
        }

        e.HideInfoWindow = true;
        CurrentMap.MoveToRegion(MapSpan.FromCenterAndRadius(
            new Location(((CustomPin)sender).Location.Latitude, ((CustomPin)sender).Location.Longitude),
            CurrentMap.VisibleRegion.Radius));

        try
        {
            SelectedStation = ListOfStations.FirstOrDefault(x => x.StationID == ((CustomPin)sender).StationID);
        }
        catch (Exception)
        {
            SelectedStation = null;
        }

        try
        {
            bool isOnRoute = false;
            if (ListOfWaypoints.Any(x => x.Latitude == SelectedStation.Latitude && x.Longitude == SelectedStation.Longitude))
            {
                isOnRoute = true;
            }
            ChargingSite? evse = null;
            if (UserSettings.IsEmobility)
            {
                evse = evseStatus.FirstOrDefault(x => x.Id == SelectedStation.StationID);
            }
            await _messageService.CallSmallSiteInformation(SelectedStation, UserLocation, NavBarIsVisible, isOnRoute, evse);
        }
        catch (Exception ex)
        {
        }

    }

    /// <summary>
    /// Both branches send the same query; isTarget only selects which prediction list is replaced.
    /// Each call replaces the whole list, so with several requests in flight the list shows
    /// whichever completes last. Failures are logged and leave the list unchanged.
    /// </summary>
    public async Task GetAutoComplete(string query, bool isTarget)
    {
        if (isTarget)
        {
            try
            {
                var suggestions = await _google_API.GetAutocomplete(query);
                ObservableCollection<string> tmpList = [];
                foreach (string item in suggestions)
                {
                    tmpList.Add(item);
                }
                ListOfPredictionTarget = tmpList;
            }
            catch (Exception ex)
            {
                await _logger.LogError(ex);
            }
        }
        else
        {
            try
            {
                var suggestions = await _google_API.GetAutocomplete(query);
                ObservableCollection<string> tmpList = [];
                foreach (string item in suggestions)
                {
                    tmpList.Add(item);
                }
                ListOfPrediction = tmpList;
            }
            catch (Exception ex)
            {
                await _logger.LogError(ex);
            }
        }
    }

    /// <summary>
    /// Also stores false in UserSettings, which StartNavigation reads to decide whether to show the
    /// hint again.
    /// </summary>
    private void HideWaypointHint()
    {
        ShowWaypointHint = false;
        UserSettings.ShowWaypointHint = false;
    }

    /// <summary>
    /// Polls every 100000 ms (100 s) with the current UserLocation, which may still be null, and
    /// raises TNDpayStationNearby whenever the site service reports a hit. The loop has no exit
    /// condition.
    /// </summary>
    private async Task CheckForTNDpayStations()
    {
        while (true)
        {
            if (await _siteService.CheckForTNDpaySitesNearby(UserLocation))
            {
                TNDpayStationNearby?.Invoke();
            }
            await Task.Delay(100000);
        }
    }

    /// <summary>
    /// Runs on Settings_VM.onReset. FindUser clears any route and re-centres, then sites are
    /// reloaded around CenterMap.
    /// </summary>
    private async Task Reset()
    {
        await FindUser();
        await LoadAndDrawSites();
    }
}
