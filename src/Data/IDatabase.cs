/*
 * Local storage contract for sites, cards, services, products, payments and a local identifier.
 * Site IDs are passed around as a single string for updates and imports, but deletion takes an int
 * array. Generic members update or insert items of any stored type, and ResetDatabase clears the
 * store as a whole.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRel.Models;
using TorroRel.Models.Sites;

namespace TorroRel.Data
{
    public interface IDatabase
    {
        Task<List<SiteInformation>> GetListOfSites();

        /// <summary>
        /// Stores site IDs as strings; GetSiteIDsToUpdate and GetSiteIDsToImport return them
        /// combined into one string.
        /// </summary>
        Task<bool> InsertSiteIDs(List<string> ids);

        Task<string> GetSiteIDsToUpdate();

        Task<string> GetSiteIDsToImport();

        Task<bool> DeleteSitesByIDs(int[] ids);

        Task<int> CountMissingSites();

        Task<bool> InsertOrUpdateSites(List<SiteInformation> sites);

        Task<SiteInformation> GetSiteByID(int ID);

        /// <summary>
        /// These generic members accept any stored model type T.
        /// </summary>
        Task UpdateItem<T>(T item);

        Task InsertRange<T>(List<T> list);

        Task UpdateRange<T>(List<T> list);

        /// <summary>
        /// Three overloads share one name and replace the table for services, products or payments,
        /// chosen by the list's element type.
        /// </summary>
        Task ReplaceServiceTable(List<Service> list);
        Task ReplaceServiceTable(List<Product> list);
        Task ReplaceServiceTable(List<Payment> list);

        Task DeleteCard(int cardID);
        Task InsertOrUpdateCard(Card card);
        Task<List<Card>> GetlistOfCards();

        Task<Card> GetCardByID(int iD);

        Task<List<Service>> GetListOfServices();
        Task<List<Payment>> GetListOfPayment();
        Task<List<Product>> GetListOfProducts();

        Task<Product> GetProductById(int id);

        Task<bool> SetLocalIdentifier(string identifier);

        Task<string> GetLocalIdentifier();

        Task<bool> ResetDatabase();

    }
}
