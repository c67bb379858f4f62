/*
 * Edits the delivery-note e-mail address of one card in a popup and sends it to the card API.
 * Setup must run first, since every command reads SelectedCard; it also hides an earlier
 * confirmation notice. A non-empty address that fails the local check only raises
 * onEnteredInvalidEmail, and nothing is sent. Otherwise the API status decides whether to show the
 * notice or close the popup.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.ComponentModel.DataAnnotations;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Models;
using TorroRel.Services.Interfaces;
using static TorroRel.Helper.Messages;

namespace TorroRel.ViewModels.CardData;

public partial class DeliveryNoteDispatch_VM : ObservableObject
{
    private IPopupController _messageService;
    private readonly ICard_API _card_API;

    [ObservableProperty]
    private Card selectedCard;

    [ObservableProperty]
    private bool showConfirmation = false;

    [ObservableProperty]
    private bool isInvalidEmailAdress;

    /// <summary>
    /// Static, so one listener serves every instance; it is invoked only when set.
    /// </summary>
    public static Action onEnteredInvalidEmail;

    public DeliveryNoteDispatch_VM(IRepositoryFactory repositoryFactory, IPopupController _messageService)
    {
        this._messageService = _messageService;
        _card_API = repositoryFactory.Card_Api;
    }

    [RelayCommand]
    private async Task Close()
    {
        await _messageService.PopLastPopup();
    }

    [RelayCommand]
    private async Task DeleteAdress()
    {
      await Task.Run(() =>
      {
            SelectedCard.EMailAdress = string.Empty;
            // PropertyChanged for SelectedCard is raised again, so bindings pick up the cleared
            // address; the setter alone on EMailAdress gives no notice here.
            OnPropertyChanged(nameof(SelectedCard));
      });
    }

    [RelayCommand]
    private async Task ChangeEMailAdress()
    {
        // Blank or whitespace addresses skip the check, so a cleared address can still be saved.
        if(!string.IsNullOrWhiteSpace(SelectedCard.EMailAdress) && !IsValidEmail(SelectedCard.EMailAdress))
        {
            onEnteredInvalidEmail?.Invoke();
            return;
        }

      var status =  await _card_API.UpdateDeliveryNotDispatchSettings(SelectedCard);

        switch (status)
        {
            // The popup stays open here; on Failure or any other status nothing changes.
            case EMailVerificationStatus.NeedConformation:
                ShowConfirmation = true;
                break;
            case EMailVerificationStatus.Success:

                // Pops only when a popup is on the stack.
                if (Mopups.Services.MopupService.Instance.PopupStack.Count > 0)
                {
                    await _messageService.PopLastPopup();
                }

                break;
            case EMailVerificationStatus.Failure:
                break;
            default:
                break;
        }
    }

    public void Setup(Card card)
    {
        SelectedCard = card;
        ShowConfirmation = false;
    }

    private bool IsValidEmail(string email)
    {
        // Requires a single @ that is neither first nor last, so "a@b" passes and "ab" fails.
        var emailAttribute = new EmailAddressAttribute();
        return emailAttribute.IsValid(email);
    }
}
