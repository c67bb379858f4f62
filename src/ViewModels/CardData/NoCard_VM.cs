/*
 * Exposes one command that asks the popup controller, passed in through the constructor, to open
 * the add-card flow.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TorroRel.Services.Interfaces;

namespace TorroRel.ViewModels.CardData
{
    public partial class NoCard_VM : ObservableObject
    {
        private IPopupController popupController;

        public NoCard_VM(IPopupController popupController)
        {
            this.popupController = popupController;
        }

        [RelayCommand]
        private async Task AddCard()
        {
            await popupController.GetAddCard();
        }
    }
}
