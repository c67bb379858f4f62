using TorroRel.Models;

namespace TorroRel.Data
{
    /// <summary>
    /// Endpoint base addresses and the API key shared across the app.
    /// </summary>
    public static class Const
    {
        /// <summary>
        /// Mutable static field, so any code can change the key at run time.
        /// </summary>
        public static string API_Key = "<API_KEY>";
        public static string Debug_API = "https://dev-api.fuelapp.example";
        public static string Release_API = "https://api.fuelapp.example";
        /// <summary>
        /// Local address on a fixed port, used in place of the hosted APIs.
        /// </summary>
        public static string Local_API = "https://192.168.10.65:5000";
        public static string Debug_API_Pay = "https://dev-pay.fuelapp.example";
        public static string Release_API_Pay = "https://pay.fuelapp.example";
    }
}
