/*
 * Calls the site and card API clients, taken from the app's DI, against the running backend. The
 * tests pin down both what the backend's data file returns and how the client models parse it:
 * sites by ID, by change and by position, prices per product, a card with its company and
 * transactions, and card verification. The one setting changed here is put back in a finally
 * block, because every test in the collection uses the same app.
 */
using TorroRel.Data;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Models;

namespace TorroRel.Tests;

/// <summary>The app's API clients, resolved through its DI, against the backend stand-in and its data file.</summary>
[Collection("app")]
public class ApiClientTests(AppFixture app)
{
    /// <summary>
    /// A point in central Berlin. GetSites from here returns Berlin sites 201, 203 and 202, in that
    /// order.
    /// </summary>
    static readonly Location Berlin = new(52.5219, 13.4132);

    [Fact]
    public async Task Sites_ByIds_ChangedSinceLastUpdate_AndNearAPosition()
    {
        var api = app.Get<ISites_API>();

        // The IDs go in as one semicolon-separated string. The names come back in the order the
        // IDs were asked for.
        var byIds = await api.GetSitesByIDs("101;201");
        Assert.Equal(["LANTALOR München Mitte", "LANTALOR Berlin Alexanderplatz"], byIds.Select(s => s.Name));
        var highways = (await api.GetSitesByIDs("102")).Single().HighwayConnectionsString;   // "#A9;…#A99;…#"
        // Both site models parse the same string in the same way. Each #-delimited part gives one
        // connection, whose number is the text before its ';', so the result is A9 and A99.
        Assert.Equal(["A9", "A99"], new SiteSmall { HighwayConnectionsString = highways }.HighwayConnections.Select(h => h.HighwayNumber));
        Assert.Equal(["A9", "A99"], new GasStationSmall { HighwayConnectionsString = highways }.HighwayConnections.Select(h => h.HighwayNumber));

        var last = UserSettings.LastStationUpdate;
        // Only site 203 changed after this cut-off. The old value is restored in finally, so a
        // failing assert cannot leave the shared setting changed.
        UserSettings.LastStationUpdate = new DateTime(2025, 11, 1);
        try { Assert.Equal([203], (await api.GetSiteUpdates()).Select(s => s.StationID)); }
        finally { UserSettings.LastStationUpdate = last; }

        Assert.Equal([201, 203, 202], (await api.GetSites(Berlin)).Select(s => s.StationID));
    }

    [Fact]
    public async Task Price_ForAProduct_OrZeroWhereTheSiteDoesNotSellIt()
    {
        var api = app.Get<ISites_API>();

        // Prices come back as text with three decimals. Product 7 is not sold at site 101, so its
        // price reads "0.000" rather than failing.
        Assert.Equal("1.659", await api.GetProductPrice(101, 4));
        Assert.Equal("0.000", await api.GetProductPrice(101, 7));
        var diesel = (await api.GetProductWithPricesForStationID(102)).Single(p => p.ID == 4);
        // PriceRaw holds the price to two decimals and PriceTenth the third digit, here "1.67" and
        // 9.
        Assert.Equal(("1.67", 9), (diesel.PriceRaw, diesel.PriceTenth));
        var raised = new List<string>();
        diesel.PropertyChanged += (_, e) => raised.Add(e.PropertyName);
        diesel.Price = "1.689";
        // Both parts are derived from Price: setting it raises a change notice for Price and then
        // for each part, in this order.
        Assert.Equal(["Price", "PriceRaw", "PriceTenth"], raised);
    }

    [Fact]
    public async Task Card_ById_AndItsTransactions()
    {
        var api = app.Get<ICard_API>();

        var pending = api.GetCardByID(1001);
        Assert.False(pending.IsCompleted);   // the calling thread is not held while the server answers
        var card = await pending;
        Assert.Equal("927600 100123 0042", card.Name);
        Assert.Equal("Spedition Huber GmbH", card.Company.Name);
        // An unknown card ID gives null, not an exception.
        Assert.Null(await api.GetCardByID(4711));
        var verifying = api.GetVerificationForCardByID("x", "y");
        Assert.False(verifying.IsCompleted);
        Assert.Equal(["Card unknown"], await verifying);

        var transactions = await api.GetTransactionsByCardID(1001, 0);
        // Subset passes when every ID on page 0 is one of 5001 to 5003. 5004 must not appear at
        // all.
        Assert.Subset(transactions.Select(t => t.ID).ToHashSet(), new HashSet<int> { 5001, 5002, 5003 });
        Assert.DoesNotContain(transactions, t => t.ID == 5004);
        Assert.Equal("LANTALOR Autohof München-Nord (A9)", transactions.First(t => t.ID == 5001).StationName);
    }
}
