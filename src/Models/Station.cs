/*
 * Daily open and close texts grouped per week. Each text defaults to "geschlossen", and Weekdays
 * starts as null.
 */
namespace TorroRel.Models
{
    using Microsoft.Maui.Devices.Sensors;
    using Newtonsoft.Json;

    internal class WeeklyOpeningTimes
    {
        public List<DailyOpeningTimes> Weekdays { get; set; }
    }

    internal class DailyOpeningTimes
    {
        public string Open { get; set; } = "geschlossen";

        public string Close { get; set; } = "geschlossen";
    }
}
