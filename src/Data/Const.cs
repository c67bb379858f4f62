/*
 * Holds the app's endpoints and outside hosts as public static strings, grouped by purpose (main
 * API, payment API, place search, image and icon hosts) and by build (debug, release, local). They
 * are fields, not constants, so any code can reassign them at run time, and every later read sees
 * the new value.
 */
using TorroRel.Models;

namespace TorroRel.Data
{
    public static class Const
    {
        public static string API_Key = "<API_KEY>";
        public static string Debug_API = "https://dev-api.fuelapp.example";
        public static string Release_API = "https://api.fuelapp.example";
        public static string Local_API = "https://192.168.10.65:5000";
        public static string Debug_API_Pay = "https://dev-pay.fuelapp.example";
        public static string Release_API_Pay = "https://pay.fuelapp.example";
        /// <summary>
        /// Outside addresses the app reads or fetches; a run off the phone points them at its own servers.
        /// </summary>
        public static string Probe_URL = "https://www.google.com";
        public static string Places_API = "https://maps.googleapis.com/maps/api/place/autocomplete/json";
        public static string Icon_Host = "https://www.stationfinder.example";
        public static string StationImage_Host = "https://www.fuelinfo.example";
        public static string Logo_Host = "https://images.fuelcard.example";
        public static string PlugImage_Host = "https://www.stationimages.example";
        public static string CDN_Host = "https://cdn.example";
    }
}
