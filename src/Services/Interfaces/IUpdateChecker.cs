/*
 * Declares two parameterless asynchronous checks, one for cards and one for the version.
 */
using System.Threading.Tasks;

namespace TorroRel.Services.Interfaces
{
    public interface IUpdateChecker
    {
        Task CheckCards();
        Task CheckVersion();
    }
}
