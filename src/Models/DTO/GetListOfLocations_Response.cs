namespace TorroRel.Models.DTO
{
    using Newtonsoft.Json;

    /// <summary>
    /// Beschreibt die Antwort auf die Anfrage nach bestimmten StationId's.
    /// </summary>
    public class GetListOfLocations_Response : Response_Base
    {
        /// <summary>
        /// 'new' hides the base object Result with a typed property of the same name.
        /// </summary>
        public new GetListOfLocations_Result Result { get; set; }
    }

    /// <summary>
    /// SitesCount comes from the server and is not compared with Sites.Count here.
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

    /// <summary>
    /// Id and the coordinates arrive as strings and must be parsed before they are used as numbers.
    /// </summary>
    public class Site_Location
    {
        /// <summary>
        /// Eindeutiger Identifier für eine Tankstelle.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Latitude der Tankstelle.
        /// </summary>
        public string Latitude { get; set; }

        /// <summary>
        /// Longitude der Tankstelle.
        /// </summary>
        public string Longitude { get; set; }

        /// <summary>
        /// Beschreibt, ob die Tankstelle für TNDpay aktiv ist.
        /// </summary>
        public bool isLANTALORPay { get; set; }
    }
}
