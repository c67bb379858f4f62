/*
 * Checks the site store's import bookkeeping and the distance rules against the running app, with
 * the database and services resolved from the shared fixture. Each test first awaits the fixture's
 * finished import, so the counts and lookups start from a settled store.
 */
using TorroRel.Data;
using TorroRel.Helper;
using TorroRel.Models.Sites;
using TorroRel.Services.Interfaces;

namespace TorroRel.Tests;

/// <summary>The app's own storage and distance rules, on the SQLite file in the host's app-data folder.</summary>
[Collection("app")]
public class CoreRulesTests(AppFixture app)
{
    readonly IDatabase db = app.Get<IDatabase>();

    [Fact]
    public async Task SiteImport_InsertsNewIdsAndUpdatesOnlyKnownRows()
    {
        await app.ImportFinished();

        // The test expects the non-numeric "x" to be dropped, so only 9001 and 9002 count as
        // missing. The import list joins them with ';' and the update list is a single quoted,
        // comma-joined string.
        await db.InsertSiteIDs(["9001", "x", "9002"]);
        Assert.Equal(2, await db.CountMissingSites());
        Assert.Equal(["9001", "9002"], (await db.GetSiteIDsToImport()).Split(';'));
        Assert.Equal("\"9001,9002\"", await db.GetSiteIDsToUpdate());

        // 9999 was never registered as missing, so the upsert must not create it. Updating 9001
        // leaves only 9002 missing.
        await db.InsertOrUpdateSites([
            new SiteInformation { StationID = 9001, Name = "Neu", ServicesString = "1", ProductsString = "", PaymentsString = "" },
            new SiteInformation { StationID = 9999, Name = "Unbekannt", ServicesString = "1" }]);

        Assert.Equal("Neu", (await db.GetSiteByID(9001)).Name);
        Assert.Null(await db.GetSiteByID(9999));
        Assert.Equal(1, await db.CountMissingSites());
        // 9002 is still missing and the server does not send it (closed since): the next import ends all the same.
        await app.Get<ISiteService>().CheckForUpdates().WaitAsync(TimeSpan.FromSeconds(60));

        // Deleting both ids also removes the 9002 entry, so the missing count returns to zero.
        await db.DeleteSitesByIDs([9001, 9002]);
        Assert.Equal(0, await db.CountMissingSites());
    }

    [Fact]
    public async Task Distances_AreKilometres_AndSitesBeyond150KmOfTheTargetAreDropped()
    {
        await app.ImportFinished();
        var berlin = new Location(52.52, 13.405);

        var near = await app.Get<ISiteService>().GetSitesNearLocation(berlin, AppFixture.Munich);

        Assert.NotEmpty(near);
        // The user in Berlin is over 450 km from Munich, so every result is judged only by its
        // distance to the target. The results must also come back sorted by that distance.
        Assert.All(near, s => Assert.True(s.DistanceToTarget < 150 && s.DistanceToUser > 450));
        Assert.Equal(near.OrderBy(s => s.DistanceToTarget).Select(s => s.StationID), near.Select(s => s.StationID));
        Assert.Equal(101, (await app.Get<IHelperClass>().GetNextStation(AppFixture.Munich)).StationID);
    }
}
