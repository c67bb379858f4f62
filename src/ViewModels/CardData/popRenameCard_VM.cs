/*
 * Renames a stored card from a popup. Setup must be awaited first, because it loads the card by id
 * and fills NewName with the card's current name. Each change to NewName updates IsNotEmpty for
 * the view. Save writes the name back, notifies CardRenamed listeners and closes the popup.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Mopups.Services;
using System;
using System.Threading.Tasks;
using TorroRel.Data;
using TorroRel.Models;
using TorroRel.Services.Interfaces;

namespace TorroRel.ViewModels.CardData
{
    public partial class popRenameCard_VM : ObservableObject
    {
        private readonly IDatabase _database;
        private readonly IPopupController _messageService;

        [ObservableProperty]
        private bool isNotEmpty;

        private string _NewName;
        public string NewName
        {
            get => _NewName;
            set
            {
                _NewName = value;
                // Whitespace-only text such as "  " counts as empty here.
                if(string.IsNullOrWhiteSpace(value))
                {
                    IsNotEmpty = false;   
                }
                else
                {
                    IsNotEmpty = true;
                }
                OnPropertyChanged();
            }
        }

        public Card CurrentCard { get; set; }
        private int ID;

        public static Action CardRenamed;

        public popRenameCard_VM(IRepositoryFactory repositoryFactory, IPopupController messageService)
        {
            _database = repositoryFactory.Database;
            _messageService = messageService;
        }

        [RelayCommand]
        private async Task Save()
        {
            // Only null or empty is skipped; text of spaces alone passes this check and is saved.
            if (!string.IsNullOrEmpty(NewName))
            {
                CurrentCard.Name = NewName;
                await _database.InsertOrUpdateCard(CurrentCard);
                CardRenamed.Invoke();

                // Pops only when a popup is on the stack.
                if (MopupService.Instance.PopupStack.Count > 0)
                {
                    await _messageService.PopLastPopup();
                }
            }
        }

        [RelayCommand]
        private async Task Cancel(object obj)
        {
            await _messageService.PopLastPopup();
        }

        public async Task Setup(int cardId)
        {
            ID = cardId;
            await FetchData();
        }

        private async Task FetchData()
        {
            CurrentCard = await _database.GetCardByID(ID);
            // Assigned through the property so IsNotEmpty matches the loaded name.
            NewName = CurrentCard.Name;
        }
    }
}
