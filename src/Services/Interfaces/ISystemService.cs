/*
 * Declares one asynchronous check that reports server availability as a bool.
 */
using System.Threading.Tasks;

namespace TorroRel.Services.Interfaces
{
    public interface ISystemService
    {
        Task<bool> ServerIsAvailable();
    }
}
