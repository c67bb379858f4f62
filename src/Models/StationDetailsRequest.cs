/*
 * Request body naming a card, a station and a structure value.
 */
namespace TorroRel.Models
{
    using Newtonsoft.Json;

    internal class StationDetailsRequest
    {
        public ulong cardNumber { get; set; }

        public int stationID { get; set; }

        public int structure { get; set; } = 1;

        /// <summary>
        /// The constructor always overwrites structure, so the initializer's 1 takes effect only
        /// through the parameter default.
        /// </summary>
        public StationDetailsRequest(ulong _cardNumber, int _stationID, int _structure = 1)
        {
            this.cardNumber = _cardNumber;
            this.stationID = _stationID;
            this.structure = _structure;
        }
    }
}
