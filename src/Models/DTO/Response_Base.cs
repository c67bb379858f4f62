namespace TorroRel.Models.DTO
{
    using Newtonsoft.Json;

    /// <summary>
    /// Beschreibt den Resultcode einer URL, welche anstatt einer Serialisierten Antwort etwas Anderes zurückgibt.
    /// </summary>
    public class Response_Base
    {
        /// <summary>
        /// Beschreibt ob die Anfrage erfolgreich war.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Beschreibt die Antwort, welche der Server übermittelt hat.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Das Resultat der Anfrage als serialisierte Daten.
        /// </summary>
        public object Result { get; set; }
    }
}
