/*
 * Declares the asynchronous operations for site records: fetching by id, near a location or as
 * favorites, querying status for one id or a list of ids, and checking for updates, plus two
 * settable callbacks that mark an import starting and finishing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Maui.Devices.Sensors;
using TorroRel.Models;
using TorroRel.Models.Sites;

namespace TorroRel.Services.Interfaces;

public interface ISiteService
{
    Action onImportIsRunning { get; set; }
    Action onImportIsFinish { get; set; }
    Task CheckForServiceUpdates();
    Task<bool> CheckForTNDpaySitesNearby(Location userLocation);
    Task CheckForUpdates();
    Task<bool> CheckSiteImage(int siteId);
    /// <summary>
    /// Along with UpdateSiteFavoriteStatus, this is one of the two methods that are not
    /// asynchronous; it turns a list of locations into a single Location.
    /// </summary>
    Location GetCenterBetweenLocations(List<Location> locations);
    Task<List<ChargePoint>> GetEvseStatus(int id);
    Task<List<ChargingSite>> GetEvseStatusForList(List<int> ids);
    Task<List<SiteInformation>> GetFavoriteSites();
    Task<string> GetFavoritProductPrice(int id);
    Task<double> GetMaxDistancefromListOfSites();
    Task<SiteInformation> GetSiteById(int id);
    Task<List<SiteInformation>> GetSitesNearLocation(Location userLocation, Location targetLocation);
    Task Init();
    void UpdateSiteFavoriteStatus(int id);
}
