/*
 * Drives the map tab the way a user would, through the map view model's commands, the popups they
 * open and the controls on the map page. Results are read from the pin labels, the visible region,
 * the window rendered as text lines and the host's log of dial, mail, open, share and toast
 * actions. Before each test, InitializeAsync waits out any position fetch and closes popups. It
 * then sets Super E5 as the favourite product and centres the map on Munich until pin 101 appears.
 * DisposeAsync clears any route left drawn and restores the favourite. UI reads go through
 * AppFixture.OnUi, and effects are awaited with AppFixture.Until.
 */
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Maps;
using Mopups.Services;
using TorroRel.Data;
using TorroRel.Host;
using TorroRel.Models;
using TorroRel.Models.Sites;
using TorroRel.Services.Interfaces;
using TorroRel.ViewModels;
using TorroRel.Views;

namespace TorroRel.Tests;

/// <summary>The map tab's jobs (issue #5) as a user does them, through the app's map view model and popups.</summary>
[Collection("app")]
public class MapTabTests(AppFixture app) : IAsyncLifetime
{
    /// <summary>
    /// The tests expect a map moved here to load sites 201 and 203 in place of the Munich ones.
    /// </summary>
    static readonly Location Berlin = new(52.5219, 13.4132);
    /// <summary>
    /// The favourite product swapped in for every test, so pin filtering and list prices are judged
    /// by product ID 1.
    /// </summary>
    static readonly Product SuperE5 = new() { ID = 1, Name = "Super E5" };

    readonly Maps_VM vm = app.Get<Maps_VM>();
    /// <summary>
    /// The user's favourite before the test, put back in DisposeAsync.
    /// </summary>
    Product favourite;

    public async Task InitializeAsync()
    {
        // The starting region is set only after any running position fetch has finished.
        await AppFixture.Until(() => !vm.IsFetchingPosition);
        await AppFixture.CloseAllPopups();
        favourite = UserSettings.FavoriteProduct;
        UserSettings.FavoriteProduct = SuperE5;
        await ShowRegion(AppFixture.Munich, "101");
    }

    public async Task DisposeAsync()
    {
        await AppFixture.CloseAllPopups();
        // Only a test that left a route drawn needs this. The wait then confirms the normal pins,
        // including 101, are back.
        if (AppFixture.OnUi(() => vm.NavBarIsVisible))
        {
            AppFixture.Tap(vm.cmdClearRoute);
            await AppFixture.Until(() => !vm.NavBarIsVisible && Pins().Contains("101"));
        }
        UserSettings.FavoriteProduct = favourite;
    }

    /// <summary>
    /// Labels in the map's pin order. The user's own position pin is labelled "Du", as J1 shows.
    /// </summary>
    List<string> Pins() => AppFixture.OnUi(() => vm.CurrentMap.Pins.Select(p => p.Label).ToList());

    Location Centre() => AppFixture.OnUi(() => vm.CurrentMap.VisibleRegion.Center);

    /// <summary>
    /// A tolerance of 1e-3 degrees, about 111 m of latitude, absorbs rounding in the region centre
    /// the map reports.
    /// </summary>
    static bool Near(Location a, Location b) => Math.Abs(a.Latitude - b.Latitude) < 1e-3 && Math.Abs(a.Longitude - b.Longitude) < 1e-3;

    /// <summary>Moves the map as a swipe does (off Android the region change is the camera-idle signal) and waits for a pin.</summary>
    async Task ShowRegion(Location centre, string pin)
    {
        // The lambda returns 0 only because OnUi takes a function with a result.
        AppFixture.OnUi(() => { vm.CurrentMap.MoveToRegion(MapSpan.FromCenterAndRadius(centre, Distance.FromKilometers(20))); return 0; });
        await AppFixture.Until(() => vm.CurrentMap.Pins.Any(p => p.Label == pin));
    }

    /// <summary>
    /// Renders the window as lines such as text "…" and button "…", which the assertions search as
    /// plain strings.
    /// </summary>
    string Screen() => new Screen(app.Window).Render();

    /// <summary>
    /// Looks up a named control in the map page on the UI thread.
    /// </summary>
    T MapView<T>(string name) where T : Element => AppFixture.OnUi(() => app.Get<Views.Map>().FindByName<T>(name));

    [Fact]
    public async Task J1_Browse_LoadsTheSitesAroundTheRegionAsPins_AndMovingTheMapReloadsThem()
    {
        // The Munich start region holds three sites plus the user's pin.
        Assert.Equal(["101", "103", "102", "Du"], Pins());

        await ShowRegion(Berlin, "201");

        Assert.Contains("203", Pins());
        Assert.DoesNotContain("101", Pins());
        // After the reload, the view model's station list holds Berlin sites, with 201 within one
        // degree of Berlin's latitude.
        Assert.Equal(Berlin.Latitude, AppFixture.OnUi(() => vm.ListOfStations.Single(s => s.StationID == 201).Latitude), 1);
    }

    [Fact]
    public async Task J2_LocateMe_CentresOnTheHostsLocationAndLoadsItsSites()
    {
        await ShowRegion(Berlin, "201");

        AppFixture.Tap(vm.cmdFindUser);

        // The locate command recentres on the host's position, Munich, with a 20 km radius, and
        // reloads its pins.
        await AppFixture.Until(() => Near(vm.CurrentMap.VisibleRegion.Center, AppFixture.Munich) && vm.CurrentMap.Pins.Any(p => p.Label == "101"));
        Assert.Equal(20, AppFixture.OnUi(() => vm.CurrentMap.VisibleRegion.Radius.Kilometers), 1);
        Assert.False(AppFixture.OnUi(() => vm.IsFetchingPosition));
    }

    [Fact]
    public async Task J3_Search_ListsPlacesSuggestions_AndChoosingOneMovesThereAndLoadsItsSites()
    {
        var search = MapView<Entry>("txtSearch");
        AppFixture.OnUi(() => search.Text = "Münch");
        // Typing alone fills the suggestions. The test waits for all five before picking one.
        await AppFixture.Until(() => vm.ShowAutocomplete && vm.ListOfPrediction.Count == 5);
        var pasing = AppFixture.OnUi(() => vm.ListOfPrediction.Single(p => p.StartsWith("Pasing")));

        // Setting the selection by itself moves the map, places a "Target" pin at Pasing and hides
        // the suggestions.
        AppFixture.OnUi(() => vm.SelectedPrediction = pasing);

        await AppFixture.Until(() => Near(vm.CurrentMap.VisibleRegion.Center, new Location(48.1495, 11.4616)) && vm.CurrentMap.Pins.Any(p => p.Label == "Target"));
        Assert.Contains("103", Pins());
        Assert.False(AppFixture.OnUi(() => vm.ShowAutocomplete));
        // Clears the search text so it does not carry into later tests.
        AppFixture.Tap(vm.cmdDeleteSearchText);
    }

    [Fact]
    public async Task J4_Filter_ShowsProductsServicesAndPayments_AndTogglingOneChangesThePins()
    {
        AppFixture.Tap(vm.cmdOpenFilterBar);
        var popup = AppFixture.TopPopup<popSetFilter>();
        var filter = (popSetFilter_VM)popup.BindingContext;
        // The filter lists load asynchronously, and ListOfPayments stays null until then, hence
        // the null-conditional check.
        await AppFixture.Until(() => filter.ListOfPayments?.Count == 6 && filter.ListOfServices.Count == 8);
        var screen = Screen();
        Assert.Contains("button \"Super E5\"", screen);
        Assert.Contains("text \"Waschanlage\"", screen);

        // The service tile's tap, as its template binds it.
        var wash = AppFixture.OnUi(() => popup.GetVisualTreeDescendants().OfType<Label>().Single(l => l.Text == "Waschanlage"));
        var tap = AppFixture.OnUi(() => ((View)wash.Parent).GestureRecognizers.OfType<TapGestureRecognizer>().Single());
        AppFixture.Tap(tap.Command, AppFixture.OnUi(() => tap.CommandParameter));
        Assert.Equal("Ein Service ausgewählt", filter.ServiceText);
        AppFixture.Tap(filter.CloseCommand);

        // With the car wash service required, 102 disappears and 103 stays.
        await AppFixture.Until(() => vm.FilterIsSet && !vm.CurrentMap.Pins.Any(p => p.Label == "102") && vm.CurrentMap.Pins.Any(p => p.Label == "103"));

        AppFixture.Tap(vm.cmdOpenFilterBar);
        filter = (popSetFilter_VM)AppFixture.TopPopup<popSetFilter>().BindingContext;
        // The reopened popup keeps the chosen service. Reset then Close brings 102 back.
        await AppFixture.Until(() => filter.ServiceText == "Ein Service ausgewählt");
        AppFixture.Tap(filter.ResetCommand);
        AppFixture.Tap(filter.CloseCommand);
        await AppFixture.Until(() => !vm.FilterIsSet && vm.CurrentMap.Pins.Any(p => p.Label == "102"));
    }

    [Fact]
    public async Task J4_FavouriteProduct_ChosenFromTheFilterThroughSettings_FiltersThePinsByIt()
    {
        AppFixture.Tap(vm.cmdOpenFilterBar);
        AppFixture.Tap(((popSetFilter_VM)AppFixture.TopPopup<popSetFilter>().BindingContext).ChangeFavoritCommand);
        // The favourite link closes the filter and switches the home view to tab index 3.
        await AppFixture.Until(() => app.Get<Home_VM>().SelectedIndex == 3 && MopupService.Instance.PopupStack.Count == 0);

        AppFixture.Tap(app.Get<Settings_VM>().SetFavoriteProductCommand);
        var choose = (popSelectFavoriteProduct_VM)AppFixture.TopPopup<popSelectFavoriteProduct>().BindingContext;
        await AppFixture.Until(() => choose.ListOfProducts?.Count == 7);
        // Super E10 is the product with ID 2, as the assertion below confirms.
        AppFixture.Tap(choose.SelectCommand, AppFixture.OnUi(() => choose.ListOfProducts.Single(p => p.Name == "Super E10")));

        // Pasing (103) sells no Super E10.
        await AppFixture.Until(() => !vm.CurrentMap.Pins.Any(p => p.Label == "103") && vm.CurrentMap.Pins.Any(p => p.Label == "102"));
        Assert.Equal(2, UserSettings.FavoriteProduct.ID);

        AppFixture.Tap(app.Get<Settings_VM>().SetFavoriteProductCommand);
        // Clearing the favourite drops the product filter, so 103 returns.
        AppFixture.Tap(((popSelectFavoriteProduct_VM)AppFixture.TopPopup<popSelectFavoriteProduct>().BindingContext).ClearCommand);
        await AppFixture.Until(() => vm.CurrentMap.Pins.Any(p => p.Label == "103"));
        // Back to tab 0 so later tests start on the map.
        AppFixture.OnUi(() => app.Get<Home_VM>().SelectedIndex = 0);
    }

    [Fact]
    public async Task J5_StationList_ListsTheSitesInViewWithPrices_SortsThem_AndItsCommandsWork()
    {
        AppFixture.Tap(vm.cmdOpenList);
        var list = (StationList_VM)AppFixture.TopPopup<StationList>().BindingContext;
        // Three sites lie in the Munich region, and the list fills only once loading ends.
        await AppFixture.Until(() => !list.IsBusy && list.ListOfStations.Count == 3);
        List<int> Order() => AppFixture.OnUi(() => list.ListOfStations.Select(s => s.StationID).ToList());

        AppFixture.Tap(list.SortByDistanceCommand);
        // Sorted by distance: 101, 103, 102.
        Assert.Equal([101, 103, 102], Order());
        AppFixture.Tap(list.SortByPriceCommand);
        await AppFixture.Until(() => !list.IsBusy && !list.IsSortByDistance);
        Assert.Equal([103, 101, 102], Order());   // 1.769, 1.789, no Super E5 last
        var screen = Screen();
        Assert.Contains("text \"LANTALOR München Mitte\"", screen);
        Assert.Contains("text \"1.78\"", screen);
        // A price with a single decimal keeps its full text in the main converter, and the tenth
        // converter yields an empty string for it.
        Assert.Equal(("1.8", ""), (new Helper.PriceConverter().Convert("1.8", null, null, null), new Helper.PriceConverterTenth().Convert("1.8", null, null, null)));
        Assert.Contains("text \"A9\"", screen);   // highway item of the Autohof

        // The favourites command shows each saved favourite once, and switched off each site in view once.
        var favs = UserSettings.FavouritSites;
        UserSettings.FavouritSites = [101, 103];
        // The first tap shows only the saved favourites, 101 and 103. The second tap switches back
        // to every site in view. Order() is sorted so only membership is compared.
        foreach (var expected in new List<int>[] { [101, 103], [101, 102, 103] })
        {
            AppFixture.Tap(list.ShowFavsCommand);
            // The delay gives the command time to set IsBusy, so the wait does not pass at once on
            // the stale false.
            await Task.Delay(1000);
            await AppFixture.Until(() => !list.IsBusy);
            Assert.Equal(expected, Order().Order());
        }
        // Restores the user's favourites before the remaining steps.
        UserSettings.FavouritSites = favs;

        var mitte = AppFixture.OnUi(() => list.ListOfStations.Single(s => s.StationID == 101));
        // Clicking a list entry opens the full details popup, which is closed again at once.
        AppFixture.Tap(list.ClickStationCommand, mitte);
        await AppFixture.Until(() => MopupService.Instance.PopupStack.LastOrDefault() is popStationInfo);
        AppFixture.Tap(((popStationInfo_VM)AppFixture.TopPopup<popStationInfo>().BindingContext).CloseCommand);

        var autohof = AppFixture.OnUi(() => list.ListOfStations.Single(s => s.StationID == 102));
        AppFixture.Tap(list.JumpToCommand, autohof);
        // Jumping to 102 closes the list and centres the map on that site's coordinates.
        await AppFixture.Until(() => MopupService.Instance.PopupStack.Count == 0 && Near(vm.CurrentMap.VisibleRegion.Center, new Location(48.212, 11.617)));

        AppFixture.Tap(vm.cmdOpenList);
        list = (StationList_VM)AppFixture.TopPopup<StationList>().BindingContext;
        await AppFixture.Until(() => !list.IsBusy && list.ListOfStations.Count > 0);
        app.ForgetCatalogue();  // the route reads the catalogue first; the UI thread must not wait for it
        AppFixture.TapWithin(15, list.StartNavigationCommand, AppFixture.OnUi(() => list.ListOfStations.Single(s => s.StationID == 102)));
        // Starting navigation from the list closes it and draws a single route line.
        await AppFixture.Until(() => vm.NavBarIsVisible && vm.CurrentMap.MapElements.Count == 1 && MopupService.Instance.PopupStack.Count == 0);

        var favourites = UserSettings.FavouritSites;
        UserSettings.FavouritSites = [101, 9003];   // 9003 was closed and deleted since
        // Ids missing from the store are skipped. The finally block restores the favourites even
        // if the assertion fails.
        try { Assert.Equal([101], (await app.Get<ISiteService>().GetFavoriteSites()).Select(s => s.StationID)); }
        finally { UserSettings.FavouritSites = favourites; }
    }

    [Fact]
    public async Task J6_TappingAPin_OpensTheQuickInfoWithNameAddressOpeningDistanceAndPrice()
    {
        // Simulates a tap on pin 101.
        AppFixture.OnUi(() => vm.CurrentMap.Pins.Single(p => p.Label == "101").SendMarkerClick());

        await AppFixture.Until(() => MopupService.Instance.PopupStack.LastOrDefault() is popStationInfoSmall);
        var info = (popStationInfoSmall_VM)AppFixture.TopPopup<popStationInfoSmall>().BindingContext;
        await AppFixture.Until(() => !info.IsLoading);
        // The distance from the user to 101 is 0.77 km, to two decimals.
        Assert.Equal(0.77, info.Distance, 2);
        var screen = Screen();
        foreach (var text in new[] { "LANTALOR München Mitte", "Sonnenstraße 12", "80331 München", "JETZT GEÖFFNET", "Super E5", "1.789 €" })
            Assert.Contains($"text \"{text}\"", screen);
        Assert.Contains("button \"STATIONSINFO\"", screen);
        // Opening hours of 00:00-00:00 on all seven days count as open.
        Assert.True(app.Get<Helper.IHelperClass>().isOpen(Enumerable.Repeat("00:00-00:00", 7).ToList())); // around the clock

        // A tap outside (the host's "tap 0") closes it and tells the map that it closed.
        int told = 0;
        Action tell = () => told++;
        // The event is static, so the handler is removed right after the tap to keep it from
        // counting in later tests.
        popStationInfoSmall.onStationInformationIsClosed += tell;
        var host = new Screen(app.Window);
        host.Render();
        host.Do("tap 0");
        popStationInfoSmall.onStationInformationIsClosed -= tell;
        await AppFixture.Until(() => MopupService.Instance.PopupStack.Count == 0);
        Assert.Equal(1, told);

        // Opened again, it shows the price once.
        AppFixture.OnUi(() => vm.CurrentMap.Pins.Single(p => p.Label == "101").SendMarkerClick());
        await AppFixture.Until(() => AppFixture.TopPopup<popStationInfoSmall>() != null && !info.IsLoading);
        // After reopening, exactly one screen line carries the price, so it is not shown twice.
        Assert.Single(Screen().Split('\n'), l => l.EndsWith("text \"1.789 €\""));
    }

    [Fact]
    public async Task J7_StationDetails_ShowTimesProductsServicesPaymentsNews_AndItsActionsWork()
    {
        // The log length before the test, so Shown(since) sees only this test's entries.
        int since = HostPlatform.Log.Count;
        await AppFixture.OnUi(() => app.Get<IPopupController>().CallSiteInformation(101));
        var details = (popStationInfo_VM)AppFixture.TopPopup<popStationInfo>().BindingContext;
        var screen = Screen();
        foreach (var text in new[] { "LANTALOR München Mitte", "Sonnenstraße 12", "Montag", "06:00-22:00", "Shop", "Waschanlage", "Super E5", "1.789 €", "TNDpay" })
            Assert.Contains($"text \"{text}\"", screen);

        // Each action lands in the host log as a dial, mail or open line, checked together after
        // the feedback toast.
        AppFixture.Tap(details.CallStationCommand, details.Station.PhoneNumber);
        AppFixture.Tap(details.WriteMailCommand, "tankstellen@fuelservice.example");
        AppFixture.Tap(details.OpenWebsiteCommand, details.Station.Website);
        AppFixture.Tap(details.RateStationCommand);
        var rate = (popRateStation_VM)AppFixture.TopPopup<popRateStation>().BindingContext;
        // Rates with four stars and a message, then sends.
        AppFixture.Tap(rate.StarClickedCommand, "4");
        AppFixture.OnUi(() => rate.Message = "Sauber");
        AppFixture.Tap(rate.SendFeedbackCommand);
        await AppFixture.Until(() => AppFixture.Shown(since).Contains("[toast] Vielen Dank für Dein Feeback!"));
        var shown = AppFixture.Shown(since);
        Assert.Contains("[dial] 089 5550101", shown);
        Assert.Contains(shown, l => l.StartsWith("[mail] to tankstellen@fuelservice.example: Tankstellenfeedback"));
        Assert.Contains("[open] https://www.lantalor.example/101", shown);
        // The details popup is still on top after the rating popup has gone.
        Assert.IsType<popStationInfo>(AppFixture.TopPopup<popStationInfo>());
        Assert.Equal("placeholder.jpg", details.StationImageLocation);  // 101 has no photo

        await AppFixture.CloseAllPopups();
        await AppFixture.OnUi(() => app.Get<IPopupController>().CallSiteInformation(104));
        // Site 104 has a photo and news. The header argument "1" shows the news headline.
        AppFixture.Tap(details.ChangeHeaderTemplateCommand, "1");
        await AppFixture.Until(() => Screen().Contains("text \"Neue Schnelllader in Schwabing\""));
        await AppFixture.Until(() => details.StationImageLocation.EndsWith("/Images/Stations/104.png"));

        var mode = UserSettings.IsEmobility;
        // The mode is restored right after the tap, and only the last share line is checked.
        UserSettings.IsEmobility = true;  // in charging mode the shared link asks for the charging site
        AppFixture.Tap(details.ShareStationCommand);
        UserSettings.IsEmobility = mode;
        Assert.EndsWith("| https://www.fuelinfo.example/Site/104?structure=2", AppFixture.Shown(since).Last(l => l.StartsWith("[share]")));
    }

    [Fact]
    public async Task J8_Route_FromTheTargetEntry_DrawsTheLineWithItsSites_TakesWaypoints_HandsOffAndClears()
    {
        int since = HostPlatform.Log.Count;
        AppFixture.Tap(vm.cmdRouting);
        var target = MapView<Entry>("txtTarget");
        AppFixture.OnUi(() => target.Text = "Flughafen München");
        await AppFixture.Until(() => vm.ListOfPredictionTarget.Any(p => p.StartsWith("Flughafen München")));
        // Completing the target entry starts the route calculation.
        AppFixture.OnUi(() => { target.SendCompleted(); return 0; });

        await AppFixture.Until(() => vm.NavBarIsVisible && vm.CurrentMap.MapElements.Count == 1);
        var line = AppFixture.OnUi(() => ((Polyline)vm.CurrentMap.MapElements[0]).Geopath.ToList());
        // The line runs from the user in Munich to the airport coordinates.
        Assert.True(Near(line[0], AppFixture.Munich) && Near(line[^1], new Location(48.3538, 11.7861)));
        // While a route is shown, only the sites along it (101 and 102) stay pinned, besides the
        // user.
        Assert.Equal(["101", "102", "Du"], Pins());
        Assert.Equal(2, vm.StationsAtRoute);

        AppFixture.OnUi(() => vm.CurrentMap.Pins.Single(p => p.Label == "102").SendMarkerClick());
        await AppFixture.Until(() => MopupService.Instance.PopupStack.LastOrDefault() is popStationInfoSmall);
        var info = (popStationInfoSmall_VM)AppFixture.TopPopup<popStationInfoSmall>().BindingContext;
        Assert.True(info.ShowWaypointButton);
        AppFixture.Tap(info.HandleWaypointCommand);
        await AppFixture.Until(() => AppFixture.Shown(since).Any(l => l.EndsWith("als Wegpunkt hinzugefügt")));
        await AppFixture.CloseAllPopups();
        // After the waypoint is added, the route is redrawn with three points.
        await AppFixture.Until(() => vm.CurrentMap.MapElements.FirstOrDefault() is Polyline { Geopath.Count: 3 });

        AppFixture.Tap(vm.cmdStartNavigation);
        // The hand-off opens a directions link with origin, destination and the 102 waypoint.
        await AppFixture.Until(() => AppFixture.Shown(since).Contains(
            "[open] https://www.google.com/maps/dir/?api=1&origin=48.137,11.575&destination=48.3538,11.7861&waypoints=48.212,11.617"));

        // A route that comes back without a site list is drawn all the same.
        var noSites = new TorroRel.Models.ApiResponses.Routing.CalculatedRoute { Polylines = "_p~iF~ps|U_ulLnnqC" };
        // Calls the private DrawRoute by reflection on the UI thread and awaits the Task it
        // returns.
        await AppFixture.OnUi(() => (Task)typeof(Maps_VM).GetMethod("DrawRoute", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(vm, [noSites]));
        // The route still draws a two-point line and reports zero sites along it.
        Assert.Equal((0, 2), AppFixture.OnUi(() => (vm.StationsAtRoute, ((Polyline)vm.CurrentMap.MapElements.Single()).Geopath.Count)));

        AppFixture.Tap(vm.cmdClearRoute);
        // Clearing removes the line and the nav bar and restores the region's pins, 103 among
        // them.
        await AppFixture.Until(() => !vm.NavBarIsVisible && vm.CurrentMap.MapElements.Count == 0 && vm.CurrentMap.Pins.Any(p => p.Label == "103"));
    }

    [Fact]
    public async Task J9_SOS_ShowsTheNearestStation_AndDialsTheHotline()
    {
        int since = HostPlatform.Log.Count;
        AppFixture.Tap(vm.cmdSOSclick);
        var sos = (SOS_VM)AppFixture.TopPopup<SOS>().BindingContext;
        // The nearest station loads asynchronously after the SOS popup opens.
        await AppFixture.Until(() => sos.NearestStation != null);
        Assert.Equal("LANTALOR München Mitte", sos.NearestStation.Name);

        AppFixture.Tap(sos.CallHotlineCommand);
        Assert.Contains("[dial] 0800/5550100", AppFixture.Shown(since));
        AppFixture.Tap(sos.CloseCommand);
        // Closing SOS leaves no popup open.
        Assert.Empty(AppFixture.OnUi(() => MopupService.Instance.PopupStack.ToList()));
    }

    [Fact]
    public async Task Mistakes_AnEmptySearchIsIgnored_AndARouteWithoutTargetSaysTheTargetWasNotFound()
    {
        int since = HostPlatform.Log.Count;
        AppFixture.OnUi(() => { MapView<Entry>("txtSearch").SendCompleted(); return 0; });
        // An ignored search has nothing to wait for, so a fixed delay passes before checking that
        // the map stayed on Munich and nothing was logged.
        await Task.Delay(1500);
        Assert.True(Near(Centre(), AppFixture.Munich));
        Assert.Empty(AppFixture.Shown(since));

        AppFixture.Tap(vm.cmdRouting);
        AppFixture.OnUi(() => { MapView<Entry>("txtTarget").SendCompleted(); return 0; });
        // An empty target shows the not-found toast, and no route or nav bar appears.
        await AppFixture.Until(() => AppFixture.Shown(since).Contains("[toast] Ziel-Ort wurde nicht gefunden"));
        Assert.False(AppFixture.OnUi(() => vm.NavBarIsVisible));
        // Toggles the routing bar off again so the next test starts without it.
        AppFixture.Tap(vm.cmdRouting);
    }
}
