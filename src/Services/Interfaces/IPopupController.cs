/*
 * Opens and closes the app's popups: update prompts, legal and onboarding screens, site lists and
 * site details, card management, filters, ratings, delivery-note settings, transaction lists and
 * details, and pay errors. Every member returns a Task, so callers can await a popup opening.
 * PopAll and PopLastPopup close popups rather than open one.
 */
using Microsoft.Maui.Devices.Sensors;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRel.Models;
using TorroRel.Models.ApiResponses.Helper;
using TorroRel.Models.Sites;

namespace TorroRel.Services.Interfaces
{
    public interface IPopupController
    {
        public Task PopAll();

        public Task PopLastPopup();
        public Task CalllUpdateWindow(AppVersion version);
        public Task GetImpressum();
        public Task GetGettingCustomer();
        public Task GetSOSPopup();
        public Task GetFirstRun();
        public Task CallSiteList(List<SiteInformation> sites, Location location);
        /// <summary>
        /// NavBarIsVisible and WaypointMode change how the small site view is shown; evse is
        /// optional and defaults to null.
        /// </summary>
        public Task CallSmallSiteInformation(SiteInformation site, Location location, bool NavBarIsVisible, bool WaypointMode, ChargingSite evse=null);

        public Task CallSiteInformation(int siteId);


        public Task GetAddCard();
        public Task GetCardList();
        public Task GetCardContact(int Id);
        public Task GetRemoveCard(int Id);
        public Task GetSelectType();
        public Task GetSelectFavoritProduct();
        public Task GetRenameCard(int Id);

        public Task GetSetFilterPopup();

        public Task CallRateApp();

        public Task CallRateStation(int siteId);

        public Task GetDeliveryNoteDispatchSettings(Card card);

        public Task GetDisableCard(int Id);

        public Task CallTransactionList(int id);

        /// <summary>
        /// isVerified is passed along with the transaction and affects how its details are shown.
        /// </summary>
        public Task GetTransactionDetails(Transaction transaction,bool isVerified);
        public Task CallTNDpayError(string message);
    }
}
