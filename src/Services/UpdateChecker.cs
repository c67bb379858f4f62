using Microsoft.Maui.Networking;
using TorroRel.Data;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Helper;
using TorroRel.Models;
using TorroRel.Models.ApiResponses.Helper;
using TorroRel.Services.Interfaces;

namespace TorroRel.Services
{
    public class UpdateChecker : IUpdateChecker
    {

        public static Action? isUpToDate;
        public static Action? onStationAdded;
        public static Action? onImportIsFinish;
        public static Action<int> onTotalSitesCount;
        public static Action<int> onSitesFetchedCount;

        readonly ICustomLogger _logger;
        readonly IDatabase _database;
        readonly ISites_API _sites_API;
        readonly IHelperClass _helper;
        readonly ICard_API _card_API;
        readonly ICustomer_API _customer_API;
        readonly IPopupController _popupController;
        readonly HttpClient client = new HttpClient();

        public UpdateChecker(ICustomLogger logger, IHelperClass helper, IRepositoryFactory _repositoryFactory, IPopupController popupController)
        {
            _logger = logger;
            _helper = helper;
            _database = _repositoryFactory.Database;
            _sites_API = _repositoryFactory.Sites_Api;
            _card_API = _repositoryFactory.Card_Api;
            _customer_API = _repositoryFactory.Customer_Api;
            _popupController = popupController;

            UserSettings.isUpToDate = false;
        }


        public async Task CheckCards()
        {

            var liste = await _database.GetlistOfCards();
            if (liste != null)
                foreach (Card card in liste)
                {
                    Card? result = await _card_API.GetCardByID(card.ID);
                    if (result != null)
                    {
                        result.Name = card.Name;
                        await _database.InsertOrUpdateCard(result);
                    }
                }
        }

        public async Task CheckVersion()
        {

            //Check, if Network is Available
            if (Connectivity.NetworkAccess != Microsoft.Maui.Networking.NetworkAccess.Internet)
                return;

            AppVersion version = await _customer_API.GetLatestAppVersion();
            string liveVersion = version.VersionCode.ToString();


            string currentVersion = string.Empty;

            try
            {
                currentVersion = Microsoft.Maui.ApplicationModel.VersionTracking.CurrentVersion;
            }
            catch (Exception ex)
            {
                await _logger.LogError(ex);
#if DEBUG
                await Messages.CustomError("Can't get actual Version");
#endif
            }
            if (!string.IsNullOrWhiteSpace(currentVersion))
            {
                if (_helper.LiveVersionIsNewer(liveVersion, currentVersion))
                {
                    await _popupController.CalllUpdateWindow(version);
                }
            }
        }
    }
}
