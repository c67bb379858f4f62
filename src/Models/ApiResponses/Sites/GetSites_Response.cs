namespace TorroRel.Models.ApiResponses.Sites
{
    using TorroRel.Models.Sites;

    /// <summary>
    /// Beschreibt die Antwort auf die Anfrage nach bestimmte Tankstellen anhand der Stationsnummern.
    /// </summary>
    public class GetSites_Response : BaseResponse
    {
        public new GetSites_Result? Result { get; set; }
    }

    /// <summary>
    /// Holds full SiteInformation records, unlike the location-only responses. SitesCount is sent
    /// by the server.
    /// </summary>
    public class GetSites_Result
    {
        /// <summary>
        /// Die Anzahl der, in der Antwort zurückgelieferten, Tankstellen-Ergebnisse.
        /// </summary>
        public int SitesCount { get; set; }

        /// <summary>
        /// Eine Auflistung an Tankstellen, die den angegebenen Filtern entsprechen.
        /// </summary>
        public List<SiteInformation> Sites { get; set; } 
    }
}
