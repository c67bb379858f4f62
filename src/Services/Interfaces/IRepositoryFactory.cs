/*
 * One access point for the local database and each remote API client, all exposed as read-only
 * properties.
 */
using TorroRel.Data;
using TorroRel.Data.APIs.Interfaces;

namespace TorroRel.Services.Interfaces
{
    public interface IRepositoryFactory
    {
        IDatabase Database { get; }
        public ITNDPay_API TNDpay_Api { get; }
        public ICustomer_API Customer_Api { get; }
        public ICard_API Card_Api { get; }
        public ISites_API Sites_Api { get; }
        public IGoogle_API Google_Api { get; }
        public INews_API News_Api { get; }
    }
}
