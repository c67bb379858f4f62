/*
 * Collects a prospective customer's contact details from a popup form and sends them to the
 * customer API as one German-language text. Send puts each field on its own labelled line, passes
 * the text to SendNewCustomerRequest, logs a tracking event and closes the topmost popup. Cancel
 * only closes the popup.
 */
using System.Text;
using Newtonsoft.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TorroRel.Services.Interfaces;
using TorroRel.Data.APIs.Interfaces;
using CommunityToolkit.Maui.Extensions;

namespace TorroRel.ViewModels;

public partial class popGettingCustomer_VM : ObservableObject
{
    private ICustomLogger _logger;

    private IPopupController _messageService;

    private readonly ICustomer_API _customer_API;

    [ObservableProperty]
    public partial string Company { get; set; }

    [ObservableProperty]
    public partial string UserName { get; set; }

    [ObservableProperty]
    public partial string Street { get; set; }

    [ObservableProperty]
    public partial string City { get; set; }

    [ObservableProperty]
    public partial string Phone { get; set; }

    [ObservableProperty]
    public partial string Mail { get; set; }

    [ObservableProperty]
    public partial string NumberOfCars { get; set; }

    [ObservableProperty]
    public partial string MonthlyUsage { get; set; }

    public popGettingCustomer_VM (IRepositoryFactory repositoryFactory, ICustomLogger _logger, IPopupController messageService)
	{
        this._logger = _logger;
        _messageService = messageService;
        // The API comes from the repository factory, which this view model does not keep.
        this._customer_API = repositoryFactory.Customer_Api;
    }

    [RelayCommand]
    async Task Cancel()
    {
        await _messageService.PopLastPopup();
        return;
    }

    [RelayCommand]
    async Task Send(object obj)
    {
        // Fields are sent as entered; a null field leaves only its label on that line, because
        // concatenating null with a string gives the label alone.
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.AppendLine("Da möchte jemand Kunde bei LANTALOR werden!");
        stringBuilder.AppendLine("Firma: " + Company);
        stringBuilder.AppendLine("Name: " + UserName);
        stringBuilder.AppendLine("Strasse: " + Street);
        stringBuilder.AppendLine("Ort: " + City);
        stringBuilder.AppendLine("Telefon: " + Phone);
        stringBuilder.AppendLine("EMail: " + Mail);
        stringBuilder.AppendLine("Anzahl Fahrzeuge: " + NumberOfCars);
        stringBuilder.AppendLine("monatliche Abnahmemenge: " + MonthlyUsage);
        _customer_API.SendNewCustomerRequest(stringBuilder.ToString());

        // The event is logged with the name only and no extra properties.
        await this._logger.TrackEvent("GettingCustomerSend", null);
        // The popup closes after logging, whether the fields were filled or not.
        await _messageService.PopLastPopup();
        return;
    }
}
