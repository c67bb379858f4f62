using TorroRel.Data;
using TorroRel.Helper;
using TorroRel.Models;
using TorroRel.Models.Sites;
using TorroRel.Services.Interfaces;

namespace TorroRel.Tests;

/// <summary>The app's own storage and distance rules, on the SQLite file in the host's app-data folder.</summary>
[Collection("app")]
public class CoreRulesTests(AppFixture app)
{
    readonly IDatabase db = app.Get<IDatabase>();

    Task ImportFinished() =>
        AppFixture.Until(async () => await db.CountMissingSites() == 0 && (await db.GetListOfSites()).Count > 0, 60);

    [Fact]
    public async Task SiteImport_InsertsNewIdsAndUpdatesOnlyKnownRows()
    {
        await ImportFinished();

        await db.InsertSiteIDs(["9001", "x", "9002"]);
        Assert.Equal(2, await db.CountMissingSites());
        Assert.Equal(["9001", "9002"], (await db.GetSiteIDsToImport()).Split(';'));

        await db.InsertOrUpdateSites([
            new SiteInformation { StationID = 9001, Name = "Neu", ServicesString = "1", ProductsString = "", PaymentsString = "" },
            new SiteInformation { StationID = 9999, Name = "Unbekannt", ServicesString = "1" }]);

        Assert.Equal("Neu", (await db.GetSiteByID(9001)).Name);
        Assert.Null(await db.GetSiteByID(9999));
        Assert.Equal(1, await db.CountMissingSites());

        await db.DeleteSitesByIDs([9001, 9002]);
        Assert.Equal(0, await db.CountMissingSites());
    }

    [Fact]
    public async Task ResetDatabase_KeepsCards_AndTheImportFillsItAgain()
    {
        await ImportFinished();
        await db.InsertOrUpdateCard(new Card { ID = 4242, CardNumber = ["927600", "424242", "1"] });

        await db.ResetDatabase();

        Assert.Empty(await db.GetListOfSites());
        Assert.Contains(await db.GetlistOfCards(), c => c.ID == 4242);

        var sites = app.Get<ISiteService>();
        await sites.CheckForServiceUpdates();
        await sites.CheckForUpdates();
        await ImportFinished();
        Assert.Contains(await db.GetListOfProducts(), p => p.ID == 4);
        await db.DeleteCard(4242);
    }

    [Fact]
    public void FavouriteStations_AreStoredSemicolonSeparated()
    {
        foreach (var id in new[] { 12, 7, 30 })
            UserSettings.AddFavoritStation(id);
        Assert.Equal("12;7;30", Preferences.Get("FavouritFuelSites", ""));

        UserSettings.RemoveFavoritStation(7);
        Assert.Equal([12, 30], UserSettings.FavouritSites);

        UserSettings.RemoveFavoritStation(12);
        UserSettings.RemoveFavoritStation(30);
        Assert.Equal(0, UserSettings.FavoritSitesCount);
    }

    [Fact]
    public async Task Distances_AreKilometres_AndSitesBeyond150KmOfTheTargetAreDropped()
    {
        await ImportFinished();
        var berlin = new Location(52.52, 13.405);

        var near = await app.Get<ISiteService>().GetSitesNearLocation(berlin, AppFixture.Munich);

        Assert.NotEmpty(near);
        Assert.All(near, s => Assert.True(s.DistanceToTarget < 150 && s.DistanceToUser > 450));
        Assert.Equal(near.OrderBy(s => s.DistanceToTarget).Select(s => s.StationID), near.Select(s => s.StationID));
        Assert.Equal(101, (await app.Get<IHelperClass>().GetNextStation(AppFixture.Munich)).StationID);
    }
}
