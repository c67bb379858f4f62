/*
 * Fetches news items, either all of them or those for one station ID.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRel.Models;

namespace TorroRel.Data.APIs.Interfaces
{
    public interface INews_API
    {
        Task<List<News>> GetAllNews();
        Task<List<News>> GetNewsForStation(int ID);
    }
}
