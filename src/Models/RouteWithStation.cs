/*
 * Pairs a route with the sites that belong to it. Neither property is set by default.
 */
namespace TorroRel.Models
{
    using TorroRel.Helper;
    using TorroRel.Models.Sites;

    public class RouteWithStation
    {
        public List<SiteInformation> Stations { get; set; }

        public CustomRoute Route { get; set; }
    }
}
