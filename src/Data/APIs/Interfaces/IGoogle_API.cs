/*
 * Returns autocomplete suggestion strings for a query.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
namespace TorroRel.Data.APIs.Interfaces
{
    public interface IGoogle_API
    {
        Task<List<string>> GetAutocomplete(string query);
    }
}
