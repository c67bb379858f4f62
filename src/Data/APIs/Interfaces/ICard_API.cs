/*
 * Asynchronous card operations: lookup by ID, verification by number and PIN, delivery-note
 * settings, transaction history and single transactions, current credit, and disabling a card.
 */
using System.Collections.Generic;
using TorroRel.Models;
using System.Threading.Tasks;
namespace TorroRel.Data.APIs.Interfaces
{
    public interface ICard_API
    {
            
        public Task<Card> GetCardByID(int CardID);
        public Task<List<string>> GetVerificationForCardByID(string CardNumber,string CardPin);

        /// <summary>
        /// Reports the outcome as an EMailVerificationStatus rather than a bool.
        /// </summary>
        public Task<EMailVerificationStatus> UpdateDeliveryNotDispatchSettings(Card card);

        public Task<List<Transaction>> GetTransactionsByCardID(int ID, int Days);

        public Task<Transaction> GetTransactionById(int transactionID);

        public Task<double> GetCurrentCreditForCardID(int cardID);

        public Task<int> DisableCard(int CardID);
        
    }
}
