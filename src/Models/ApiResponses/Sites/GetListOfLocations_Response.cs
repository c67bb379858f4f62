namespace TorroRel.Models.ApiResponses.Sites
{
    using TorroRel.Models.DTO;

    /// <summary>
    /// Beschreibt die Antwort auf die Anfrage nach bestimmten StationId's.
    /// </summary>
    public class GetListOfLocations_Response : BaseResponse
    {
        /// <summary>
        /// Hides BaseResponse.Result. It can be null, so check it before reading Sites.
        /// </summary>
        public new GetListOfLocations_Result? Result { get; set; } 
    }

    /// <summary>
    /// Same shape as the DTO type of the same name, but a separate class. Both use Site_Location.
    /// </summary>
    public class GetListOfLocations_Result
    {
        /// <summary>
        /// Die Anzahl der, in der Antwort zurückgelieferten, Tankstellen-Ergebnisse.
        /// </summary>
        public int SitesCount { get; set; }

        /// <summary>
        /// Eine Auflistung an Tankstellen, die den angegebenen Filtern entsprechen.
        /// </summary>
        public List<Site_Location> Sites { get; set; } 
    }
}
