namespace TorroRel.Models.ApiResponses.Sites
{
    using TorroRel.Models.Sites;

    /// <summary>
    /// Beschreibt die Antwort auf die Anfrage nach bestimmten Stationen anhand der ID anhand der StationId's.
    /// </summary>
    public class GetSiteByID_Response : BaseResponse
    {
        /// <summary>
        /// Result and Site are both nullable, so check both before reading the station.
        /// </summary>
        public new GetSiteByID_Result? Result { get; set; }
    }

    public class GetSiteByID_Result
    {
        public SiteInformation? Site { get; set; }

    }
}
