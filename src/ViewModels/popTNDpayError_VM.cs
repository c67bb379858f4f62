/*
 * Holds the message text for a payment error popup and closes that popup by removing the last one
 * shown.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Mopups.Pages;
using TorroRel.Services.Interfaces;

namespace TorroRel.ViewModels;

public partial class popTNDpayError_VM(IPopupController _popupController) : ObservableObject
{
    private readonly IPopupController popupController = _popupController;

    [ObservableProperty]
    private string message;

    [RelayCommand]
    private async Task Close()
    {
        await popupController.PopLastPopup();
    }

    /// <summary>
    /// Setting Message raises a change notification, so a bound view shows the new text.
    /// </summary>
    public void Setup(string message)
    {
        Message = message;
    }

}
