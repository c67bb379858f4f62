/*
 * Drives the app through the shared AppFixture. It resolves services and view models, runs
 * commands on the UI thread with Tap and OnUi, and polls with Until while imports and HTTP calls
 * finish. All tests share one database and UserSettings, so a test that changes the catalogue, the
 * favourite, the radius or the default card puts the old value back at its end.
 * HoldsEveryBackendSite is the readiness check that tests await before they look at stations.
 * NewsCell reads what one rendered news row shows.
 */
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using Microsoft.Maui.Maps;
using Mopups.Pages;
using TorroRel.Data;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Host;
using TorroRel.Services.Interfaces;
using TorroRel.ViewModels;
using TorroRel.Views;

namespace TorroRel.Tests;

/// <summary>The News and Settings tabs, the start-up import and the TNDpay-nearby check.</summary>
[Collection("app")]
public class NewsAndSettingsTests(AppFixture app)
{
    /// <summary>
    /// Resolved from the fixture each time xUnit builds this class, which it does once per test.
    /// </summary>
    readonly IDatabase db = app.Get<IDatabase>();
    readonly Settings_VM settings = app.Get<Settings_VM>();

    /// <summary>True once the local stations are exactly those the backend lists for the current type.</summary>
    async Task<bool> HoldsEveryBackendSite()
    {
        // The backend answers with one semicolon-separated string. The trailing ';' is trimmed
        // first, because splitting "101;102;" would leave an empty last entry that int.Parse
        // rejects. Sorting lets the comparison ignore the order.
        var ids = (await app.Get<ISites_API>().GetSiteIDs()).TrimEnd(';').Split(';').Select(int.Parse).Order();
        // Both sides are sorted and compared element by element. A duplicate or an extra local
        // station makes this false, and an empty backend list matches only an empty table.
        return (await db.GetListOfSites()).Select(s => s.StationID).Order().SequenceEqual(ids);
    }

    /// <summary>
    /// Runs on the UI thread because it walks the visual tree. The texts are every Label in tree
    /// order, followed by the texts of visible Buttons only, so a hidden button is absent from the
    /// list. The image is the first Image, and the cast fails if its source is not a
    /// UriImageSource.
    /// </summary>
    static (List<string> Texts, string Image) NewsCell(Views.News news, int index) => AppFixture.OnUi(() =>
    {
        // The cast to ITemplatedItemsView reaches the cell realized for that index of the ListView
        // named "colview".
        var cell = (ViewCell)((ITemplatedItemsView<Cell>)news.FindByName<ListView>("colview")).TemplatedItems[index];
        var all = ((IVisualTreeElement)cell.View).GetVisualTreeDescendants();
        var texts = all.OfType<Label>().Select(l => l.Text).Concat(all.OfType<Button>().Where(b => b.IsVisible).Select(b => b.Text)).ToList();
        return (texts, ((UriImageSource)all.OfType<Image>().First().Source).Uri.ToString());
    });

    [Fact]
    public async Task Import_FillsTheDatabaseWithTheBackendsSitesAndCatalogue()
    {
        // The start-up import runs in the background, so the test waits up to 60 for the stations
        // to match the backend.
        await AppFixture.Until(HoldsEveryBackendSite, 60);

        // Sorting by the Order field, not by ID, gives this sequence, so the test fixes the
        // display order the backend sends.
        Assert.Equal([4, 1, 2, 3, 7, 5, 6], (await db.GetListOfProducts()).OrderBy(p => p.Order).Select(p => p.ID));
        Assert.Equal(8, (await db.GetListOfServices()).Count);
        Assert.Contains(await db.GetListOfPayment(), p => p.ID == 21);

        var products = await db.GetListOfProducts();
        // Replaces the whole catalogue with a list that lacks one product, to show that an import
        // drops what is no longer listed.
        await db.ReplaceServiceTable(products.Where(p => p.ID != 7).ToList());   // a newer catalogue without LPG
        // The finally restores the full catalogue, so later tests still find product 7.
        try { Assert.DoesNotContain(await db.GetListOfProducts(), p => p.ID == 7); }
        finally { await db.ReplaceServiceTable(products); }
    }

    [Fact]
    public async Task News_ListsTheBackendsNews_ExpandsAndCollapses_OpensTheStation_AndLinksOut()
    {
        var news = app.Get<Views.News>();
        var vm = Assert.IsType<News_VM>(news.BindingContext);
        // The news load asynchronously after the view is built. The test waits until both items
        // are in the list.
        await AppFixture.Until(() => vm.ListOfNews?.Count == 2);
        var first = vm.ListOfNews[0];

        // Take(3) keeps the three labels, because any visible button texts follow them.
        var (texts, image) = NewsCell(news, 0);
        Assert.Equal(["Neue Schnelllader in Schwabing", "Im LANTALOR E-Ladepark Schwabing lädst Du jetzt mit bis zu 150 kW.", "LANTALOR E-Ladepark Schwabing"], texts.Take(3));
        // The image URL is the backend's base address plus the news image path.
        Assert.Equal(app.Backend.Urls.First() + "/Images/News/1.png", image);
        Assert.Equal("TNDpay an allen LANTALOR Stationen", NewsCell(news, 1).Texts[0]);

        // Clicking an item toggles its detail. Once expanded, the row's station button becomes
        // visible and joins the texts.
        AppFixture.Tap(vm.ClickCommand, first);
        Assert.Contains("ZUR TANKSTELLE", NewsCell(news, 0).Texts);
        // Called without a parameter, it opens the station info popup for the expanded news, which
        // here is station 104.
        AppFixture.Tap(vm.OpenStationCommand);
        await AppFixture.Until(() => AppFixture.TopPopup<popStationInfo>() != null);
        Assert.Equal(104, app.Get<popStationInfo_VM>().Station.StationID);
        // Closes the popup so no later step or test finds it on top.
        await AppFixture.CloseAllPopups();

        // A second click on the same item collapses it again.
        AppFixture.Tap(vm.ClickCommand, first);
        Assert.False(first.isDetailed);
        Assert.DoesNotContain("ZUR TANKSTELLE", NewsCell(news, 0).Texts);

        // Marks the log length, so Shown(since) returns only entries written after this point.
        int since = HostPlatform.Log.Count;
        AppFixture.Tap(vm.OpenFacebookCommand);
        AppFixture.Tap(vm.OpenInstagramCommand);
        Assert.Equal(["[open] https://www.facebook.com/examplestationpage", "[open] https://www.instagram.com/examplestationpage/?hl=de"], AppFixture.Shown(since));
    }

    /// <summary>Opening Settings reloads the news too (Home_VM index 3), so news that arrived meanwhile shows as a badge.</summary>
    [Fact]
    public async Task NewsBadge_ShowsForUnseenNews_UntilTheNewsTabIsOpened()
    {
        var home = app.Get<Home_VM>();
        var news = app.Get<News_VM>();
        // Index 2 opens the news tab, which marks the current news as seen and leaves the badge at
        // "0".
        AppFixture.OnUi(() => home.SelectedIndex = 2);
        await AppFixture.Until(() => !news.IsLoading);
        Assert.Equal("0", home.ShowNewsBadge);

        UserSettings.LastNewsIDs = "";  // the news seen last time are gone
        // Switching to Settings reloads the news. With the stored IDs cleared, the badge shows
        // "1".
        AppFixture.OnUi(() => home.SelectedIndex = 3);
        await AppFixture.Until(() => !news.IsLoading);
        Assert.Equal("1", home.ShowNewsBadge);

        // Opening the news tab again stores the news as seen and clears the badge.
        AppFixture.OnUi(() => home.SelectedIndex = 2);
        await AppFixture.Until(() => !news.IsLoading);
        Assert.Equal("0", home.ShowNewsBadge);
        // Returns to the first tab so other tests start there.
        AppFixture.OnUi(() => home.SelectedIndex = 0);
    }

    [Fact]
    public async Task PayLogo_NearbyMeansATNDpayStationWithin100m()
    {
        await AppFixture.Until(HoldsEveryBackendSite, 60);
        var sites = app.Get<ISiteService>();
        var by101 = new Location(48.1355, 11.5650);  // about 45 m from station 101, which takes TNDpay

        // Loads the sites around the same point before each check, so the check runs over sites
        // near that location.
        await sites.GetSitesNearLocation(by101, by101);
        Assert.True(await sites.CheckForTNDpaySitesNearby(by101));

        await sites.GetSitesNearLocation(AppFixture.Munich, AppFixture.Munich);  // 101 is about 800 m away
        // At about 800 m, station 101 lies outside the 100 m limit, so nothing counts as nearby.
        Assert.False(await sites.CheckForTNDpaySitesNearby(AppFixture.Munich));
    }

    [Fact]
    public async Task ProductType_Charging_ResetsAndImportsChargingSites_FuelBringsThemBack()
    {
        var map = app.Get<Maps_VM>().CurrentMap;
        List<string> Pins() => AppFixture.OnUi(() => map.Pins.Select(p => p.Label).ToList());
        // Moves the map west of longitude 11.5 first, so the later wait can see the map return to
        // the user.
        AppFixture.OnUi(() => { map.MoveToRegion(MapSpan.FromCenterAndRadius(new Location(48.1469, 11.4615), Distance.FromKilometers(20))); return 0; });
        await AppFixture.Until(() => map.VisibleRegion.Center.Longitude < 11.5);
        // Parameter "2" switches to charging. It sets the flag both in UserSettings and on the
        // view model, and the favourite shows the connector type.
        AppFixture.Tap(settings.ChangeTypeCommand, "2");
        Assert.True(UserSettings.IsEmobility && settings.IsEmobility);
        Assert.Equal("Typ 2 -AC-", settings.FavoriteFuel);
        // The switch starts a new import. The wait ends only when it has stopped and the local
        // stations match the backend's list for the new type.
        await AppFixture.Until(async () => !settings.ImportIsRunning && await HoldsEveryBackendSite(), 60);
        // After the switch, only the charging stations are stored.
        Assert.Equal([104, 205, 206], (await db.GetListOfSites()).Select(s => s.StationID).Order());
        // The switch locates the user: the map is back there with each pin once.
        await AppFixture.Until(() => map.VisibleRegion.Center.Longitude > 11.5 && map.Pins.Any(p => p.Label == "Du"));
        // Gives further pin updates a second to arrive, so the pin list is checked after they
        // settle.
        await Task.Delay(1000);
        // Exactly one pin for station 104 and one "Du" pin for the user, with no duplicates.
        Assert.Equal(["104", "Du"], Pins());

        // Parameter "1" switches back to fuel. A second import must bring the fuel station 101
        // back.
        AppFixture.Tap(settings.ChangeTypeCommand, "1");
        Assert.False(UserSettings.IsEmobility);
        await AppFixture.Until(async () => !settings.ImportIsRunning && await HoldsEveryBackendSite(), 60);
        Assert.Contains(await db.GetListOfSites(), s => s.StationID == 101);
    }

    [Fact]
    public async Task FavouriteProduct_IsChosenInItsPopup_AndRemovingItShowsNoFavourite()
    {
        // Saved so it can be restored, together with a FavoriteChanged notification, at the end.
        var before = UserSettings.FavoriteProduct;
        app.ForgetCatalogue();  // the popup loads the products while the UI thread waits
        // Gives the tap up to 15, because the popup loads the products first.
        AppFixture.TapWithin(15, settings.SetFavoriteProductCommand);
        var pick = (popSelectFavoriteProduct_VM)AppFixture.TopPopup<popSelectFavoriteProduct>().BindingContext;
        // The picker leaves out products 9, 12 and 16.
        Assert.DoesNotContain(pick.ListOfProducts, p => p.ID is 9 or 12 or 16);

        // Selecting a product closes the popup, shows its name as the favourite and marks only
        // that product, ID 6, as selected in the database.
        AppFixture.Tap(pick.SelectCommand, pick.ListOfProducts.First(p => p.Name == "LPG"));
        Assert.Null(AppFixture.TopPopup<PopupPage>());
        Assert.Equal("LPG", settings.FavoriteFuel);
        Assert.Equal([6], (await db.GetListOfProducts()).Where(p => p.isSelected).Select(p => p.ID));

        AppFixture.Tap(settings.SetFavoriteProductCommand);
        pick = (popSelectFavoriteProduct_VM)AppFixture.TopPopup<popSelectFavoriteProduct>().BindingContext;
        // Clearing removes the mark from every product and shows "Kein Favorit".
        AppFixture.Tap(pick.ClearCommand);
        Assert.Equal("Kein Favorit", settings.FavoriteFuel);
        Assert.DoesNotContain(await db.GetListOfProducts(), p => p.isSelected);

        await AppFixture.CloseAllPopups();
        UserSettings.FavoriteProduct = before;
        // Raises FavoriteChanged on the UI thread after the setting is restored, so listeners see
        // the restored favourite.
        HostPlatform.Ui.Invoke(popSelectFavoriteProduct_VM.FavoriteChanged);
    }

    [Fact]
    public void RouteRadius_StaysWithin1And10Km()
    {
        int before = settings.Radius;
        // Steps down one by one to 1; starting from 5, that is four taps. The extra "-" on the
        // next line must leave the radius at 1.
        AppFixture.OnUi(() => { for (int i = before; i > 1; i--) settings.ChangeRadiusCommand.Execute("-"); return 0; });
        AppFixture.Tap(settings.ChangeRadiusCommand, "-");
        // The view model's Radius and the stored DistanceFromRoute move together.
        Assert.Equal((1, 1), (settings.Radius, UserSettings.DistanceFromRoute));

        // Nine taps take the radius from 1 to 10. The extra "+" must not go past 10.
        AppFixture.OnUi(() => { for (int i = 1; i < 10; i++) settings.ChangeRadiusCommand.Execute("+"); return 0; });
        AppFixture.Tap(settings.ChangeRadiusCommand, "+");
        Assert.Equal((10, 10), (settings.Radius, UserSettings.DistanceFromRoute));

        // Steps back down to the starting value, so later tests see the original radius.
        AppFixture.OnUi(() => { for (int i = 10; i > before; i--) settings.ChangeRadiusCommand.Execute("-"); return 0; });
        Assert.Equal(before, UserSettings.DistanceFromRoute);
    }

    [Fact]
    public void DefaultPayCard_IsResetWithAToast()
    {
        int before = UserSettings.DefaultTNDpayCard;
        // Sets a non-zero default card, so the reset has something to clear.
        UserSettings.DefaultTNDpayCard = 1001;
        int since = HostPlatform.Log.Count;

        AppFixture.Tap(settings.ResetDefaultCardCommand);

        // The reset stores 0 and reports it with a toast.
        Assert.Equal(0, UserSettings.DefaultTNDpayCard);
        Assert.Contains("[toast] Standardausweis wurde wieder entfernt.", AppFixture.Shown(since));
        UserSettings.DefaultTNDpayCard = before;
    }

    [Fact]
    public async Task AppFeedback_IsPostedToTheBackend_AndTheFormCloses()
    {
        // The queue is concurrent because activities stop on whatever thread finished the request.
        var posted = new ConcurrentQueue<string>();
        // Listens to HttpClient's activity source. AllData sampling makes the activities get
        // created, so ActivityStopped fires for each request and records "METHOD path status" from
        // the standard tags.
        using var listener = new ActivityListener
        {
            ShouldListenTo = source => source.Name == "System.Net.Http",
            Sample = (ref ActivityCreationOptions<ActivityContext> _) => ActivitySamplingResult.AllData,
            ActivityStopped = a => posted.Enqueue($"{a.GetTagItem("http.request.method")} {new Uri((string)a.GetTagItem("url.full")).AbsolutePath} {a.GetTagItem("http.response.status_code")}"),
        };
        // The using declaration disposes the listener at the end of the test, which ends the
        // subscription.
        ActivitySource.AddActivityListener(listener);

        AppFixture.Tap(settings.OpenContactCommand);
        var contact = (Contact_VM)AppFixture.TopPopup<popContact>().BindingContext;
        // The contact form opened from Settings is the app-feedback form, not company feedback.
        Assert.False(contact.IsCompanyFeedback);
        AppFixture.OnUi(() => (contact.Sender, contact.Message) = ("max@example.com", "Die Karte ist super"));
        AppFixture.Tap(contact.SendeMessageCommand);

        // The popup closes right after sending, while the POST is still on its way.
        Assert.Null(AppFixture.TopPopup<PopupPage>());
        // Waits until the request has completed with status 200 on the feedback path.
        await AppFixture.Until(() => posted.Contains("POST /Helper/SendAppFeedback 200"));
    }

    [Fact]
    public async Task BecomeACustomer_IsPostedAndThanked()
    {
        AppFixture.Tap(settings.GettingCostumerCommand);
        var form = (popGettingCustomer_VM)AppFixture.TopPopup<popGettingCustomer>().BindingContext;
        // Fills the three fields on the UI thread, as typing would.
        AppFixture.OnUi(() => (form.Company, form.UserName, form.Mail) = ("Spedition Muster", "Max Muster", "max@example.com"));
        int since = HostPlatform.Log.Count;

        AppFixture.Tap(form.SendCommand);

        Assert.Null(AppFixture.TopPopup<PopupPage>());
        // The thank-you toast comes after the POST, so the test polls for it.
        await AppFixture.Until(() => AppFixture.Shown(since).Contains("[toast] Vielen Dank für Dein Feeback!"));
    }

    [Fact]
    public void LegalNotice_OpensAndCloses_PrivacyLinkOpens()
    {
        AppFixture.Tap(settings.ShowImpressumCommand);
        var impressum = AppFixture.TopPopup<popImpressum>();
        // Collects every label text in the legal notice popup on the UI thread.
        var texts = AppFixture.OnUi(() => ((IVisualTreeElement)impressum).GetVisualTreeDescendants().OfType<Label>().Select(l => l.Text).ToList());
        Assert.Contains("Amtsgericht Musterstadt HRB 000000", texts);

        // Clicks the button labelled "SCHLIESSEN" on the UI thread. WaitIdle then lets the popup
        // finish closing before the stack is checked.
        HostPlatform.Ui.Invoke(() => ((IVisualTreeElement)impressum).GetVisualTreeDescendants().OfType<Button>().Single(b => b.Text == "SCHLIESSEN").SendClicked());
        HostPlatform.Ui.WaitIdle();
        Assert.Null(AppFixture.TopPopup<PopupPage>());

        int since = HostPlatform.Log.Count;
        AppFixture.Tap(settings.OpenDatenschutzCommand);
        // The privacy command opens exactly one link and shows nothing else.
        Assert.Equal(["[open] https://www.fuelservice.example/Datenschutz.html"], AppFixture.Shown(since));
    }

    [Fact]
    public async Task ResetData_ShowsTheImportRunning_ThenRefillsTheStations_AndShowsTheVersion()
    {
        var home = app.Get<Home_VM>();
        // Starts on the Settings tab, where the reset command lives.
        AppFixture.OnUi(() => home.SelectedIndex = 3);
        var running = new ConcurrentQueue<bool>();
        // ImportIsRunning can turn true and back to false between two polls. The handler queues
        // every value, so the true state is not missed.
        PropertyChangedEventHandler seen = (_, e) => { if (e.PropertyName == nameof(Settings_VM.ImportIsRunning)) running.Enqueue(settings.ImportIsRunning); };
        settings.PropertyChanged += seen;

        AppFixture.Tap(settings.ResetCommand);
        // Done once true has been seen and the flag is false again.
        await AppFixture.Until(() => running.Contains(true) && !settings.ImportIsRunning);
        // Unhooks the handler so it does not outlive the test.
        settings.PropertyChanged -= seen;

        Assert.False(settings.IsBusy);
        // After the reset, the app is back on the first tab.
        Assert.Equal(0, home.SelectedIndex);
        // The reset clears the stations, and the import must refill them all.
        await AppFixture.Until(HoldsEveryBackendSite, 60);
        Assert.Equal("1.0.0", settings.VersionNumber);
    }
}
