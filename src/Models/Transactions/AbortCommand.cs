/*
 * Body naming a transaction to abort by its ID, with the card number held as text.
 */
namespace TorroRel.Models.Transactions
{
    using Newtonsoft.Json;

    internal class AbortCommand
    {
        public string transactionID { get; set; }

        public string cardNumber { get; set; }
    }
}
