/*
 * Response to a route calculation. Its typed Result carries the sites along the route with their
 * count, plus distance and duration text, endpoints, waypoints and polyline text.
 */
namespace TorroRel.Models.ApiResponses.Routing
{
    using TorroRel.Models.DTO;
    using TorroRel.Models.Sites;

    public class CalculateRoute_Response : Response_Base
    {
        /// <summary>
        /// The new modifier hides the object-typed base Result, so code holding a Response_Base
        /// reference still sees the base property.
        /// </summary>
        public new CalculatedRoute? Result { get; set; }
    }

    public class CalculatedRoute
    {
        public int SitesCount { get; set; }

        public List<SiteInformation> Sites { get; set; }

        public string
            Distance { get; set; } = string.Empty;

        public string
            Duration { get; set; } = string.Empty;

        /// <summary>
        /// Endpoints and Waypoints start as empty objects rather than null.
        /// </summary>
        public Models.Transactions.GeoCoordinates
            Origin { get; set; } = new Transactions.GeoCoordinates();

        public Models.Transactions.GeoCoordinates
            Destination { get; set; } = new Transactions.GeoCoordinates();

        public string
            Polylines { get; set; } = string.Empty;

        public List<Models.Transactions.GeoCoordinates> Waypoints { get; set; } = new List<Transactions.GeoCoordinates>();
    }
}
