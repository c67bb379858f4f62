namespace TorroRel.Models.ApiResponses.Sites
{
    using TorroRel.Models.DTO;

    /// <summary>
    /// Beschreibt die Antwort auf die Anfrage, welche für jeden Stellplatzes einer Station ihre Position bekannt gibt, sowie die Tankstellen-Id.
    /// </summary>
    public class GetSite_Locations_Response : BaseResponse
    {
        public new GetSite_Locations_Result? Result { get; set; }
    }

    /// <summary>
    /// Same shape as GetListOfLocations_Result, but for charging stations. Each entry gives one
    /// charging spot's position with its station Id.
    /// </summary>
    public class GetSite_Locations_Result
    {
        /// <summary>
        /// Die Anzahl der, in der Antwort zurückgelieferten, Ladestations-Ergebnisse.
        /// </summary>
        public int SitesCount { get; set; }

        /// <summary>
        /// Eine Auflistung an Ladestationen, die den angegebenen Filtern entsprechen.
        /// </summary>
        public List<Site_Location> Sites { get; set; } 
    }
}
