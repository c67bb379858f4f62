/*
 * Checks the app's start on the one AppFixture app that every test shares: the home tabs, the
 * first-launch type and favourite popups, the rate prompt, switching to charging and back, and the
 * update popup. Test classes run in ordinal name order and their tests by method name, so this
 * class runs first. App_Opens… and FirstLaunch… therefore see the app just after it started, with
 * the first-launch popup still to come. The tests drive commands through AppFixture.Tap and Until
 * and read settings, view models and the popup stack. Several of them set changed settings back,
 * because the app and its static settings outlive each test.
 */
using Mopups.Pages;
using Sharpnado.Tabs;
using TorroRel.Data;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Helper;
using TorroRel.Host;
using TorroRel.Services.Interfaces;
using TorroRel.ViewModels;
using TorroRel.Views;

namespace TorroRel.Tests;

[Collection("app")]
public class A_AppStartTests(AppFixture app)
{
    [Fact]
    public void App_OpensHomeWithTheFiveTabViews()
    {
        // The window's page must be Home itself. Its views are only read inside OnUi, on the UI
        // thread, as every view access in these tests is.
        var home = Assert.IsType<Home>(AppFixture.OnUi(() => app.Window.Page));
        var views = AppFixture.OnUi(() => home.FindByName<ViewSwitcher>("Switcher").Children.ToList());

        // Order matters: a child's position is its tab index. Index 1 is the UserProfile view,
        // which CardTabTests select as the Card tab.
        Assert.Collection(views,
            v => Assert.IsType<Views.Map>(v),
            v => Assert.IsType<Views.UserProfile>(v),
            v => Assert.IsType<Views.News>(v),
            v => Assert.IsType<Views.Settings>(v),
            v => Assert.IsType<Views.Pay>(v));
        // At start the Map view at index 0 is visible and the UserProfile view is not.
        Assert.True(AppFixture.OnUi(() => ((View)views[0]).IsVisible && !((View)views[1]).IsVisible));
    }

    [Fact]
    public async Task FirstLaunch_AsksFuelOrCharging_ThenFuelAsksForTheFavourite()
    {
        // The type question comes up by itself some time after start. Polling for up to 20 s keeps
        // the tap from running before the popup is there.
        await AppFixture.Until(() => AppFixture.TopPopup<popSelectType>() != null);

        // "1" picks fuel. The charging test below passes "2".
        AppFixture.Tap(app.Get<popSelectType_VM>().ChangeTypeCommand, "1");
        // The product list can still be null right after the popup appears, so the wait also
        // checks that it is filled.
        await AppFixture.Until(() => AppFixture.TopPopup<popFirstRun>()?.BindingContext is popFirstRun_VM { ListOfProducts: not null });
        var firstRun = app.Get<popFirstRun_VM>();
        Assert.Equal(["Diesel", "Super E5", "Super E10", "SuperPlus", "Premium Diesel", "AdBlue", "LPG"], firstRun.ListOfProducts.Select(p => p.Name));

        // The argument is a product ID, not a list position. 2 gives Super E10 (asserted below),
        // and the 4 that resets the favourite is Diesel, the ID ApiClientTests use for Diesel
        // prices.
        AppFixture.Tap(firstRun.SelectFavoritCommand, 2);

        // Picking the favourite closes the popup and leaves no popup on the stack.
        Assert.Empty(AppFixture.OnUi(() => Mopups.Services.MopupService.Instance.PopupStack.ToList()));
        Assert.True(UserSettings.TypeIsSet && !UserSettings.IsEmobility);
        Assert.Equal("Super E10", app.Get<Settings_VM>().FavoriteFuel);
        AppFixture.Tap(firstRun.SelectFavoritCommand, 4);  // back to the default, Diesel
    }

    [Fact]
    public async Task RatePopup_LaterRestartsTheCount_NoStopsThePrompt()
    {
        var rate = app.Get<popRateApp_VM>();
        Assert.Equal(1, UserSettings.AppStartCount); // raised by the app's start
        // With the count at 6, CallRateApp shows the prompt, as the next assert checks.
        UserSettings.AppStartCount = 6;
        await app.Get<IPopupController>().CallRateApp();
        Assert.NotNull(AppFixture.TopPopup<popRateApp>());

        AppFixture.Tap(rate.NextTimeCommand);
        Assert.Null(AppFixture.TopPopup<popRateApp>());
        Assert.Equal(0, UserSettings.AppStartCount);
        Assert.False(UserSettings.AppIsRated);

        await app.Get<IPopupController>().CallRateApp();
        AppFixture.Tap(rate.CancelCommand);
        Assert.Null(AppFixture.TopPopup<popRateApp>());
        Assert.True(UserSettings.AppIsRated);
        // AppIsRated is a stored app-wide setting. It is set back so the shared app can still
        // prompt in later tests.
        UserSettings.AppIsRated = false;
    }

    [Fact]
    public async Task SelectType_Charging_RefillsTheStations_ThenTheMapShowsChargingSitesAndSettingsTheMode()
    {
        var db = app.Get<IDatabase>();
        var map = app.Get<Maps_VM>();
        var settings = app.Get<Settings_VM>();
        // GetSelectType opens the type question directly. "2" picks charging.
        await app.Get<IPopupController>().GetSelectType();
        AppFixture.Tap(app.Get<popSelectType_VM>().ChangeTypeCommand, "2");

        // The wait, up to 60 s, covers the refill of sites and products. The test goes on only
        // once no popup is left.
        await AppFixture.Until(() => AppFixture.TopPopup<PopupPage>() == null, 60);
        Assert.True(UserSettings.IsEmobility);
        // Charging has its own tables: sites 104, 205 and 206, and products 20 to 22. The fuel
        // sites, such as 101, are gone.
        Assert.Equal([104, 205, 206], (await db.GetListOfSites()).Select(s => s.StationID).Order());
        Assert.Equal([20, 21, 22], (await db.GetListOfProducts()).Select(p => p.ID));
        // Map pins are labelled with the station ID. The map can lag behind the database, so this
        // polls for up to 5 s.
        await AppFixture.Until(() => map.CurrentMap.Pins.Any(p => p.Label == "104"), 5);
        Assert.Equal((true, "Typ 2 -AC-"), AppFixture.OnUi(() => (settings.IsEmobility, settings.FavoriteFuel)));

        // Switches back to fuel for the later tests. The wait ends only when the import flag is
        // down and fuel site 101 is stored again.
        AppFixture.Tap(settings.ChangeTypeCommand, "1");
        await AppFixture.Until(async () => !settings.ImportIsRunning && (await db.GetListOfSites()).Any(s => s.StationID == 101), 60);
    }

    /// <summary>
    /// The backend and this app both have 1.0.0, so the start-up check shows nothing; an older
    /// installed version counts as outdated, and the popup then lists the backend's notes.
    /// </summary>
    [Fact]
    public async Task UpdatePopup_ListsTheBackendsNotes_WhenItsVersionIsNewer_AndOpensTheStore()
    {
        await app.Get<IUpdateChecker>().CheckVersion();
        Assert.Null(AppFixture.TopPopup<popUpdateAvailable>());

        var live = await app.Get<ICustomer_API>().GetLatestAppVersion();
        var helper = app.Get<IHelperClass>();
        // LiveVersionIsNewer(live, installed) is true only when the installed version is older. An
        // equal 1.0.0 gives false, 0.9.12 gives true, and 1.0.10 gives false because it is newer
        // than the backend's.
        Assert.False(helper.LiveVersionIsNewer(live.VersionCode, VersionTracking.CurrentVersion));
        Assert.True(helper.LiveVersionIsNewer(live.VersionCode, "0.9.12"));
        Assert.False(helper.LiveVersionIsNewer(live.VersionCode, "1.0.10"));

        // Opening the popup directly with the live version lists the backend's notes in their
        // order.
        await app.Get<IPopupController>().CalllUpdateWindow(live);
        var update = app.Get<Update_VM>();
        Assert.NotNull(AppFixture.TopPopup<popUpdateAvailable>());
        Assert.Equal(["TNDpay an allen LANTALOR Stationen", "Routenplanung mit Zwischenzielen", "Lieferscheine per E-Mail"], update.UpdateNotes);

        // The log is counted first so that Shown returns only the lines the tap adds.
        int since = HostPlatform.Log.Count;
        AppFixture.Tap(update.OpenStoreCommand);
        // The store button opens the store page through the platform (logged as [open]) and closes
        // the popup.
        Assert.Contains("[open] https://apps.apple.com/us/app/lantalor/id1155056626", AppFixture.Shown(since));
        Assert.Null(AppFixture.TopPopup<popUpdateAvailable>());
    }
}
