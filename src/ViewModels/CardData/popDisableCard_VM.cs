/*
 * Disables one card after the user confirms in a popup. Setup stores the card id. OK asks the card
 * API to disable it. On a positive result it marks the stored card as locked and shows a notice;
 * otherwise it shows an error notice. Either way the popup closes, the event is logged and
 * listeners of CardIsDisabled are told.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Threading.Tasks;
using TorroRel.Data;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Models;
using TorroRel.Services.Interfaces;

namespace TorroRel.ViewModels.CardData
{
    public partial class popDisableCard_VM : ObservableObject
    {
        private ICustomLogger _logger;
        private readonly IDatabase _database;
        private readonly ICard_API _card_API;
        private IPopupController _messageService;
        private int cardId;

        public static Action<object, int> CardIsDisabled;

        public popDisableCard_VM(ICustomLogger _logger, IRepositoryFactory repositoryFactory, IPopupController _messageService)
        {
            this._logger = _logger;
            this._messageService = _messageService;
            _database = repositoryFactory.Database;
            _card_API = repositoryFactory.Card_Api;
        }

        [RelayCommand]
        private async Task Cancel()
        {
            await _messageService.PopLastPopup();
        }

        [RelayCommand]
        private async Task OK()
        {
            var result = await _card_API.DisableCard(cardId);
            // Any result above zero counts as success; zero or less gives the error notice.
            if (result > 0)
            {
                var card = await _database.GetCardByID(cardId);
                card.isLocked = true;
                await _database.InsertOrUpdateCard(card);
                await Helper.Messages.CardIsBlocked();
            }
            else
            {
                Helper.Messages.UnknownError();
            }
            await _messageService.PopLastPopup();
            await _logger.TrackEvent("CardDisabled");

            // Invoked without a null check, so a listener must be attached before OK runs.
            CardIsDisabled.Invoke (this, cardId);
        }

        public void Setup(int CardId)
        {
            this.cardId = CardId;
        }
    }
}
