using System.Web;
using TorroRel.Data;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Helper;
using TorroRel.Host;
using TorroRel.Models;
using TorroRel.Services;

namespace TorroRel.Tests;

/// <summary>The app's API clients, resolved through its DI, against the backend stand-in and its data file.</summary>
[Collection("app")]
public class ApiClientTests(AppFixture app)
{
    static readonly Location Berlin = new(52.5219, 13.4132);

    Task ImportFinished(IDatabase db) =>
        AppFixture.Until(async () => await db.CountMissingSites() == 0 && (await db.GetListOfSites()).Count > 0, 60);

    [Fact]
    public async Task Sites_ByIds_ChangedSinceLastUpdate_AndNearAPosition()
    {
        var api = app.Get<ISites_API>();

        var byIds = await api.GetSitesByIDs("101;201");
        Assert.Equal(["LANTALOR München Mitte", "LANTALOR Berlin Alexanderplatz"], byIds.Select(s => s.Name));

        var last = UserSettings.LastStationUpdate;
        UserSettings.LastStationUpdate = new DateTime(2025, 11, 1);
        try { Assert.Equal([203], (await api.GetSiteUpdates()).Select(s => s.StationID)); }
        finally { UserSettings.LastStationUpdate = last; }

        Assert.Equal([201, 203, 202], (await api.GetSites(Berlin)).Select(s => s.StationID));
    }

    [Fact]
    public async Task Price_ForAProduct_OrZeroWhereTheSiteDoesNotSellIt()
    {
        var api = app.Get<ISites_API>();

        Assert.Equal("1.659", await api.GetProductPrice(101, 4));
        Assert.Equal("0.000", await api.GetProductPrice(101, 7));
        var diesel = (await api.GetProductWithPricesForStationID(102)).Single(p => p.ID == 4);
        Assert.Equal(("1.67", 9), (diesel.PriceRaw, diesel.PriceTenth));
    }

    [Fact]
    public async Task Route_PolylineDecodesThroughTheWaypoint_AndListsSitesAlongIt()
    {
        var nuremberg = new Location(49.4456, 11.0825);

        var route = await app.Get<ISites_API>().GetRoute(AppFixture.Munich, Berlin, [nuremberg]);

        var points = DecodePolyline.DecodePolylinePoints(route.Polylines).ToList();
        Assert.Equal(3, points.Count);
        Assert.Equal(nuremberg.Latitude, points[1].Latitude, 4);
        Assert.Equal(Berlin.Longitude, points[2].Longitude, 4);
        Assert.Equal([101, 201], route.Sites.Select(s => s.StationID));
        Assert.EndsWith(" km", route.Distance);
    }

    [Fact]
    public async Task Card_ById_AndItsTransactions()
    {
        var api = app.Get<ICard_API>();

        var card = await api.GetCardByID(1001);
        Assert.Equal("927600 100123 0042", card.Name);
        Assert.Equal("Spedition Huber GmbH", card.Company.Name);
        Assert.Null(await api.GetCardByID(4711));

        var transactions = await api.GetTransactionsByCardID(1001, 0);
        Assert.Subset(transactions.Select(t => t.ID).ToHashSet(), new HashSet<int> { 5001, 5002, 5003 });
        Assert.DoesNotContain(transactions, t => t.ID == 5004);
        Assert.Equal("LANTALOR Autohof München-Nord (A9)", transactions.First(t => t.ID == 5001).StationName);
    }

    [Fact]
    public async Task News_RunningNow_AndForAStation()
    {
        var api = app.Get<INews_API>();

        Assert.Equal(["Neue Schnelllader in Schwabing", "TNDpay an allen LANTALOR Stationen"], (await api.GetAllNews()).Select(n => n.Header));
        Assert.Equal(104, Assert.Single(await api.GetNewsForStation(104)).NewsTarget);
        Assert.Empty(await api.GetNewsForStation(101));
    }

    [Fact]
    public async Task PlacesAutocomplete_AnswersWithAddresses()
    {
        var hits = await app.Get<IGoogle_API>().GetAutocomplete("Hauptbahnhof");

        Assert.Contains("Berlin Hauptbahnhof, Europaplatz 1, 10557 Berlin, Deutschland", hits);
        Assert.All(hits, h => Assert.Contains("Hauptbahnhof", h));
        Assert.Empty(await app.Get<IGoogle_API>().GetAutocomplete("Atlantis"));
    }

    [Fact]
    public async Task Customer_AppVersion_AndStationFeedbackThankedOrRefused()
    {
        var api = app.Get<ICustomer_API>();

        var version = await api.GetLatestAppVersion();
        Assert.Equal("1.0.0", version.VersionCode);
        Assert.Equal(3, version.Features.Length);

        int since = HostPlatform.Log.Count;
        api.SendStationFeedback(101, 5, "Sauber & freundlich");
        await AppFixture.Until(() => AppFixture.Shown(since).Contains("[toast] Vielen Dank für Dein Feeback!"));
        since = HostPlatform.Log.Count;
        api.SendStationFeedback(101, 9, "zu viele Sterne");
        await AppFixture.Until(() => AppFixture.Shown(since).Contains("[toast] Ups, da hat was nicht funktioniert..."));
    }

    [Fact]
    public async Task SiteImport_BringsTheServersOpenSitesIntoTheDatabase()
    {
        var db = app.Get<IDatabase>();
        await ImportFinished(db);

        var ids = (await app.Get<ISites_API>().GetSiteIDs()).Trim(';').Split(';').Select(int.Parse);
        var sites = await db.GetListOfSites();
        Assert.Equal(ids.Order(), sites.Select(s => s.StationID).Order());
        Assert.All(sites, s => Assert.Equal(s.ServicesString.Split(';').Length, s.ListOfServices.Count));
        var autohof = sites.Single(s => s.StationID == 102);
        Assert.Equal(48.212, autohof.Latitude);
        Assert.Contains(autohof.ListOfServices, s => s.Name == "bis 7,5t");
    }

    [Fact]
    public async Task VerifyCard_AcceptsTheRightPin_AndRefusesAWrongOne()
    {
        var api = app.Get<ICard_API>();
        string number = HttpUtility.UrlEncode(Crypto.Encrypt("927600:100123:" + "0042".TrimStart('0')));

        Assert.Equal(["Pin correct", "1001"], await api.GetVerificationForCardByID(number, HttpUtility.UrlEncode(Crypto.Encrypt("4711"))));
        Assert.Equal(["Pin wrong"], await api.GetVerificationForCardByID(number, HttpUtility.UrlEncode(Crypto.Encrypt("4712"))));
    }

    async Task<(ITNDPay_API Pay, Card Card, string Id)> StartFuel()
    {
        Assert.False(UserSettings.IsEmobility);
        var card = await app.Get<ICard_API>().GetCardByID(1001);
        var pay = app.Get<ITNDPay_API>();
        var id = await pay.StartTNDpayFuel(new TransactionRequest
        {
            stationID = 101, pumpID = 3, productID = 4, cardNumber = ulong.Parse(card.NumberToString), mileage = card.CurrentKilometer.ToString(),
        });
        Assert.True(Guid.TryParse(id, out _), id);
        return (pay, card, id);
    }

    [Fact]
    public async Task FuelTransaction_PolledUpToSuccessWithAnAmount()
    {
        var (pay, _, id) = await StartFuel();

        var seen = new List<int>();
        TransactionState state;
        do
        {
            state = await pay.GetStatusForTransaction(id);
            seen.Add(state.statusCode);
        } while (state.statusCode < 5 && seen.Count < 10);

        Assert.Equal([1, 2, 3, 4, 5], seen);
        Assert.Equal(Math.Round(state.value * 1.659, 2), state.amount);
        Assert.True(state.amount > 0);
    }

    [Fact]
    public async Task FuelTransaction_CancelledBeforeFuelling_ReportsStatus7()
    {
        var (pay, card, id) = await StartFuel();
        Assert.Equal(1, (await pay.GetStatusForTransaction(id)).statusCode);

        Assert.True(await pay.CancelTransaction(id, card.NumberToString));

        var state = await pay.GetStatusForTransaction(id);
        Assert.Equal(7, state.statusCode);
        Assert.Equal(0, state.amount);
    }
}
