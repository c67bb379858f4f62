/*
 * Pay-at-pump operations: nearby stations and station details keyed by card number, starting fuel
 * or power transactions, card security status, delivery-note requests, IMEI assignment, and
 * checking or cancelling a transaction by its string ID.
 */
using Microsoft.Maui.Devices.Sensors;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRel.Models;
using TorroRel.Models.Transactions;

namespace TorroRel.Data.APIs.Interfaces
{
    public interface ITNDPay_API
    {
        Task<List<Models.Transactions.LANTALORStation>> GetStationsNearby(Location userPosition, int radius, ulong cardNumber);

        Task<Models.Transactions.LANTALORStation> GetStationDetails(ulong cardNumber, int stationID);

        Task<string> StartTNDpayFuel(TransactionRequest transactionRequest);

        /// <summary>
        /// Returns a success flag paired with a string instead of throwing.
        /// </summary>
        Task<(bool, string)> StartTNDpayPower(int cardId, string evseId);

        Task<CardSecurityStatus> GetCardSecurityStatusAsync(int ID);

        Task<bool> RequestDeliveryNote(int transactionID);

        Task<bool> AssignIMEIToCard(AssignNewIMEIRequest newRequest);

        Task<TransactionState> GetStatusForTransaction(string transactionID);

        /// <summary>
        /// Takes the card number as a string here, unlike the ulong used by the station calls.
        /// </summary>
        Task<bool>CancelTransaction(string TransactionID,string cardNumber);
        
    }
}
