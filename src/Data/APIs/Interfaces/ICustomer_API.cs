/*
 * Customer calls: the latest app version and several kinds of feedback or requests. Three of the
 * send methods return void, so callers cannot await them; only SendCompanyFeedback returns a Task.
 */
using System.Threading.Tasks;
using TorroRel.Models.ApiResponses.Helper;
namespace TorroRel.Data.APIs.Interfaces
{
    public interface ICustomer_API
    {
        Task<AppVersion> GetLatestAppVersion(); 


        void SendStationFeedback(int stationID, int stars, string message);

        void SendAppFeedback(string sender, string message, string companyID);

        void SendNewCustomerRequest(string message);

        Task SendCompanyFeedback(int cardID,string subject, string message, string sender);

    }
}
