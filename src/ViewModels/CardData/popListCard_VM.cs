/*
 * Loads every card from the database on a background task at construction and exposes them as a
 * bindable list. Select closes the topmost popup, then passes the chosen card's ID to the static
 * callback; Cancel only closes the popup.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TorroRel.Data;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Models;
using TorroRel.Services.Interfaces;

namespace TorroRel.ViewModels.CardData
{
    public partial class popListCard_VM : ObservableObject
    {
        private readonly IDatabase _database;
        private readonly IPopupController _messageService;

        [ObservableProperty]
        private ObservableCollection<Card> listOfCards;

        /// <summary>
        /// Static, so every instance shares one handler; assigning it replaces any earlier one.
        /// </summary>
        public static Action<int> onCardSelected;

        public popListCard_VM(IRepositoryFactory repositoryFactory, IPopupController messageService)
        {
            _database = repositoryFactory.Database;
            _messageService = messageService;
            // Not awaited, so ListOfCards stays null until FetchData completes.
            _ = Task.Run(FetchData);
        }

        [RelayCommand]
        private async Task Cancel()
        {
            await _messageService.PopLastPopup();
        }

        [RelayCommand]
        private async Task Select(object obj)
        {
            await _messageService.PopLastPopup();
            var selectedCard = obj as Card;

            onCardSelected?.Invoke(selectedCard.ID);
        }

        private async Task FetchData()
        {
            var data = new ObservableCollection<Card>();

            var cards = await _database.GetlistOfCards();

            foreach (var item in cards)
            {
                data.Add(item);
            }

            // Assigning the filled collection once raises a single change notification rather than
            // one per card.
            ListOfCards = data;
        }
    }
}
