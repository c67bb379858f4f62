/*
 * Turns route and station models into what the map layer needs: a Google Maps directions link for
 * a calculated route, and a map pin for a station site. Pin building runs on a worker thread and
 * reads the favourite list, the error-station list and the e-mobility switch from UserSettings, so
 * those must be filled before pins are made.
 */
using AsyncAwaitBestPractices;
using Microsoft.Maui.Controls.Maps;
using System;
using System.Linq;
using System.Threading.Tasks;
using TorroRel.Data;
using TorroRel.Models;
using TorroRel.Models.ApiResponses.Routing;
using TorroRel.Models.Sites;
using TorroRel.Models.Transactions;

namespace TorroRel.Helper.Converter
{
    public static class Converter
    {
        public static string CalculatedRouteToGoogleMapsKey(CalculatedRoute route)
        {
            // Stays empty when the route has no waypoints, so the link then carries only origin
            // and destination.
            string waypointsKeyPart = "";
            if (route.Waypoints.Count > 0)
            {
                waypointsKeyPart = "&waypoints=";
                foreach (GeoCoordinates coordinate in route.Waypoints)
                {
                    // ToString follows the current culture, so under a comma-decimal culture
                    // 48,137 becomes 48.137 before it goes into the link; each pair ends with '|'
                    // as the separator.
                    waypointsKeyPart += $"{coordinate.latitude.ToString().Replace(',', '.')},{coordinate.longitude.ToString().Replace(',', '.')}|";
                }
                // Drops the last separator, so two waypoints give &waypoints=1.5,2.5|3.5,4.5.
                waypointsKeyPart = waypointsKeyPart.TrimEnd('|');
            }
            
            return $"https://www.google.com/maps/dir/?api=1&origin={route.Origin.latitude.ToString().Replace(',', '.')},{route.Origin.longitude.ToString().Replace(',', '.')}&destination={route.Destination.latitude.ToString().Replace(',', '.')},{route.Destination.longitude.ToString().Replace(',', '.')}{waypointsKeyPart}";
        }

        public static async Task<CustomPin> ConvertSiteToPin(SiteInformation site)
        {
            CustomPin pin = new CustomPin();
            // The pin fields are filled on a thread-pool thread, and the method returns only after
            // that work ends.
            await Task.Run(() =>
            {
                // Any exception, such as a null PaymentsString or a malformed EvseStatus, is
                // swallowed, and the pin keeps only the fields set before the throw.
                try
                {
                    pin.Type = PinType.Place;
                    pin.Label = site.StationID.ToString();
                    pin.StationID = site.StationID;
                    pin.Location = new Microsoft.Maui.Devices.Sensors.Location(site.Latitude, site.Longitude);
                    pin.Name = site.Name;
                    // Payment codes are split on ';' and must equal "21" exactly, so "121" or "
                    // 21" do not set the flag.
                    if (site.PaymentsString.Split(';').Any(x => x == "21")) pin.isTNDpay = true;
                    if (UserSettings.FavouritSites.Any(x => x == site.StationID)) pin.isFavorit = true;
                    if (UserSettings.ErrorStations.Any(x => x == site.StationID)) pin.isErrorSite = true;
                    if (UserSettings.IsEmobility)
                    {
                        // All returns true for an empty list, so a site with no charge points is
                        // also marked gray.
                        if (site.ChargePoints.All(x => x.State == EvseState.unknown)) pin.EvseStatus = "gray";
                        // EvseStatus is read as "free / total", as the map and the list write it;
                        // a missing '/' or a non-number throws and ends in the catch above.
                        int evseFree = int.Parse(site.EvseStatus.Split('/')[0]);
                        int evseTotal = int.Parse(site.EvseStatus.Split('/')[1]);

                        // This runs after the gray check, so when no point is free the pin ends
                        // up red even if it was gray.
                        if (evseFree == 0) pin.EvseStatus = "red";
                    }
                }
                catch (Exception) { }
            });
            return pin;
        }
    }
}
