/*
 * Removes one card from the local database after the user confirms in a popup. Setup stores the
 * id. OK deletes the card, resets the saved last-selected and default pay card settings to 0,
 * notifies CardRemoved listeners, logs the event and closes the popup.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Threading.Tasks;
using TorroRel.Data;
using TorroRel.Services.Interfaces;

namespace TorroRel.ViewModels.CardData
{
    public partial class popRemoveCard_VM : ObservableObject
    {
        private readonly ICustomLogger _logger;
        private readonly IDatabase _database;
        private readonly IPopupController _messageService;

        private int cardId;

        public static Action CardRemoved;

        public popRemoveCard_VM(ICustomLogger logger, IRepositoryFactory repository, IPopupController messageService)
        {
            _logger = logger;
            _database = repository.Database;
            _messageService = messageService;
        }

        [RelayCommand]
        private async Task Cancel()
        {
            await _messageService.PopLastPopup();
        }

        [RelayCommand]
        private async Task OK()
        {
            await _database.DeleteCard(cardId);
            // Both settings are reset whichever card was removed, not only when they pointed at
            // it.
            UserSettings.LastSelectedCard = 0;
            UserSettings.DefaultTNDpayCard = 0;
            CardRemoved.Invoke();
            await _logger.TrackEvent("CardRemoved");

            await _messageService.PopLastPopup();
        }

        public void Setup(int cardId)
        {
            this.cardId = cardId;
        }
    }
}
