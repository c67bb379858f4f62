/*
 * Body asking for a transaction's state by its ID.
 */
namespace TorroRel.Models.Transactions
{
    using Newtonsoft.Json;

    internal class TransactionStateRequest
    {
        public string transactionID { get; set; }
    }
}
