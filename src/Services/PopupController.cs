/*
 * Opens and closes the app's Mopups popup pages for callers that depend only on IPopupController.
 * Each public Get or Call method resolves a page from the dependency-injection container, passes
 * it its data through the page's Setup method where it has one, and then sends it through
 * PushPopup. PushPopup will not stack a second page of a type that is already shown. If the
 * container has no registration for a page, GetService returns null and the method does nothing.
 * PopLastPopup and PopAll remove pages from the shared MopupService stack, running each pop on the
 * main thread.
 */
using TorroRel.Models;
using TorroRel.Models.ApiResponses.Helper;
using TorroRel.Models.Sites;
using TorroRel.Services.Interfaces;
using TorroRel.Views;
using TorroRel.Views.CardData;
using TorroRel.Views.TNDpay;
using CommunityToolkit.Mvvm.Messaging;
using TorroRel.Helper;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Extensions.DependencyInjection;
using Mopups.Services;
using Card = TorroRel.Models.Card;

namespace TorroRel.Services;

public class PopupController : IPopupController
{
    /// <summary>
    /// Container used to resolve every popup page on demand. Pages are not cached here, so whether
    /// a call gets a new or a reused page follows its registration.
    /// </summary>
    private readonly IServiceProvider _serviceProvider;

    public PopupController(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public async Task CallTNDpayError(string message)
    {
        popTNDpayError modal = _serviceProvider.GetService<popTNDpayError>();
        // A null result means popTNDpayError is not registered, and the message is then not shown
        // at all.
        if (modal is not null)
        {
            modal.Setup(message);
            await PushPopup(modal);
        }
    }

    public async Task PopLastPopup()
    {
        // Checking the count first makes a call on an empty stack do nothing, rather than asking
        // MopupService to pop.
        if (MopupService.Instance.PopupStack.Count > 0)
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await MopupService.Instance.PopAsync();
            });
        }
    }

    public async Task PopAll()
    {
        // Count is re-read after every awaited pop, so three stacked pages take three iterations.
        // Pages pushed while the loop runs are removed as well, and the loop ends only once the
        // stack is empty.
        while (MopupService.Instance.PopupStack.Count > 0)
        {
            // Each pop is marshalled to the main thread, whatever thread the caller is on.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await MopupService.Instance.PopAsync();
            });
        }
    }

    public async Task GetSOSPopup()
    {
        SOS modal = _serviceProvider.GetService<SOS>();
        if (modal is not null)
        {
            await PushPopup(modal);
        }
    }

    public async Task GetSetFilterPopup()
    {
        popSetFilter popup = _serviceProvider.GetService<popSetFilter>();
        if (popup is not null)
        {
            await PushPopup(popup);
        }
    }

    public async Task CallTransactionList(int id)
    {
        TransactionList popup = _serviceProvider.GetService<TransactionList>();
        if (popup is not null)
        {
            popup.Setup(id);
            await PushPopup(popup);
        }
    }

    public async Task GetTransactionDetails(Transaction transaction, bool isVerified)
    {
        popTransactionDetails popup = _serviceProvider.GetService<popTransactionDetails>();
        if (popup is not null)
        {
            popup.Setup(transaction, isVerified);
            await PushPopup(popup);
        }
    }

    public async Task CallRateStation(int siteId)
    {
        popRateStation popup = _serviceProvider.GetService<popRateStation>();
        if (popup is not null)
        {
            popup.Setup(siteId);
            await PushPopup(popup);
        }
    }

    public async Task CallRateApp()
    {
        popRateApp popup = _serviceProvider.GetService<popRateApp>();
        if (popup is not null)
        {
            await PushPopup(popup);
        }
    }

    public async Task CallSmallSiteInformation(SiteInformation site, Location location, bool NavBarIsVisible, bool WaypointMode, ChargingSite evse = null)
    {
        popStationInfoSmall popup = _serviceProvider.GetService<popStationInfoSmall>();
        if (popup is not null)
        {
            // Setup is awaited before the stack check. If this same instance is already on screen,
            // its site, location, navigation-bar and waypoint data are updated in place without a
            // second push.
            await popup.Setup(site, location, NavBarIsVisible, WaypointMode, evse);

            // Reference check on this exact instance. PushPopup then also rejects the page if a
            // different popStationInfoSmall instance is already shown.
            if (MopupService.Instance.PopupStack.Contains(popup) == false)
            {
                await PushPopup(popup);
            }
        }
    }

    public async Task CallSiteInformation(int siteId)
    {
        popStationInfo popup = _serviceProvider.GetService<popStationInfo>();
        if (popup is not null)
        {
            // Setup returns whether the site with this id could be prepared. Only true shows the
            // page; false shows a generic error message and pushes nothing.
            bool result = await popup.Setup(siteId);
            if (result)
            {
                await PushPopup(popup);
            }
            else
            {
                await Messages.CustomError("Oh, da hat etwas nicht funktioniert...");
            }
        }
    }

    public async Task CalllUpdateWindow(AppVersion version)
    {
        popUpdateAvailable modal = _serviceProvider.GetService<popUpdateAvailable>();
        if (modal is not null)
        {
            modal.Setup(version);
            // Setup runs even when the page is already shown, so a visible instance receives the
            // new version data without being pushed again.
            if (MopupService.Instance.PopupStack.Contains(modal) == false)
            {
                await PushPopup(modal);
            }
        }
    }

    public async Task GetRenameCard(int Id)
    {
        popRenameCard modal = _serviceProvider.GetService<popRenameCard>();
        if (modal is not null)
        {
            modal.Setup(Id);
            await PushPopup(modal);
        }
    }

    public async Task GetCardList()
    {
        popListCard modal = _serviceProvider.GetService<popListCard>();
        if (modal is not null)
        {
            await PushPopup(modal);
        }
    }

    public async Task GetCardContact(int Id)
    {
        popContact modal = _serviceProvider.GetService<popContact>();
        if (modal is not null)
        {
            modal.Setup(Id);
            await PushPopup(modal);
        }
    }

    public async Task CallContactForm()
    {
        popContact modal = _serviceProvider.GetService<popContact>();
        if (modal is not null)
        {
            // Reuses the same popContact page as GetCardContact, but passes 0 instead of a
            // caller-supplied id.
            modal.Setup(0);
            await PushPopup(modal);
        }
    }

    public async Task CallSiteList(List<SiteInformation> sites, Location location)
    {
        StationList modal = _serviceProvider.GetService<StationList>();
        if (modal is not null)
        {
            // Awaited so the site list and location are set up before the page appears.
            await modal.Setup(sites, location);
            await PushPopup(modal);
        }
    }

    public async Task GetDisableCard(int Id)
    {
        popDisableCard modal = _serviceProvider.GetService<popDisableCard>();
        if (modal is not null)
        {
            modal.Setup(Id);
            await PushPopup(modal);
        }
    }

    public async Task GetAddCard()
    {
        AddCard modal = _serviceProvider.GetService<AddCard>();
        if (modal is not null)
        {
            await PushPopup(modal);
        }
    }

    public async Task GetRemoveCard(int Id)
    {
        popRemoveCard modal = _serviceProvider.GetService<popRemoveCard>();
        if (modal is not null)
        {
            modal.Setup(Id);
            await PushPopup(modal);
        }
    }

    public async Task GetSelectType()
    {
        popSelectType modal = _serviceProvider.GetService<popSelectType>();
        if (modal is not null)
        {
            await PushPopup(modal);
        }
    }

    public async Task GetFirstRun()
    {
        popFirstRun modal = _serviceProvider.GetService<popFirstRun>();
        if (modal is not null)
        {
            await PushPopup(modal);
        }
    }

    public async Task GetSelectFavoritProduct()
    {
        popSelectFavoriteProduct modal = _serviceProvider.GetService<popSelectFavoriteProduct>();
        if (modal is not null)
        {
            modal.Setup();
            await PushPopup(modal);
        }
    }

    public async Task GetGettingCustomer()
    {
        popGettingCustomer modal = _serviceProvider.GetService<popGettingCustomer>();
        if (modal is not null)
        {
            await PushPopup(modal);
        }
    }

    public async Task GetDeliveryNoteDispatchSettings(Card card)
    {
        DeliveryNoteDispatchSettings modal = _serviceProvider.GetService<DeliveryNoteDispatchSettings>();
        if (modal is not null)
        {
            modal.Setup(card);
            await PushPopup(modal);
        }
    }

    public async Task GetImpressum()
    {
        popImpressum modal = _serviceProvider.GetService<popImpressum>();
        if (modal is not null)
        {
            await PushPopup(modal);
        }
    }

    /// <summary>
    /// Common gate for every push. It compares exact runtime types, so at most one page of each
    /// popup class sits on the stack. A second request for the same class is ignored while the
    /// first is open, even when it carries different Setup data.
    /// </summary>
    private async Task PushPopup(Mopups.Pages.PopupPage popup)
    {
        if (!MopupService.Instance.PopupStack.Any(x => x.GetType() == popup.GetType()))
        {
            await MopupService.Instance.PushAsync(popup);
        }
    }
}
