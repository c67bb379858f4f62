namespace TorroRel.Models.ApiResponses.Helper
{
    /// <summary>
    /// Beschreibt die aktuelle Version der App einschließlich eines Datums sowie einer Liste möglicher Änderungen.
    /// </summary>
    public class AppVersion
    {
        /// <summary>
        /// Version and date are strings as sent. Features lists the change notes.
        /// </summary>
        public string VersionCode { get; set; }

        public string PublishingDate { get; set; }

        public string[] Features { get; set; }
    }
}
