/*
 * Holds the state a card screen binds to: the selected card, its four latest transactions, prepaid
 * credit, TNDpay status, and loading and connection flags. FetchData is the central path: it reads
 * the stored card list, picks which card to fetch from the card API, copies the stored name onto
 * it, checks for new prepaid credit, starts the TNDpay check and loads transactions unless the
 * card is locked. The constructor starts a first fetch and subscribes to static events of other
 * view models, so adding, removing, renaming, selecting or disabling a card, or a successful
 * payment, triggers a new fetch. Most commands pass the current card or its ID to the popup
 * controller and do nothing while no card is loaded. newID carries a selection into the next fetch
 * and is cleared once used.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using TorroRel.Models;
using TorroRel.Services;
using TorroRel.ViewModels;
using TorroRel.Helper;
using TorroRel.Services.Interfaces;
using System;
using System.Linq;
using System.Net.NetworkInformation;
using TorroRel.Data.APIs.Interfaces;
using System.Timers;
using TorroRel.Views;
using TorroRel.Data;
using Mopups.Services;
using CommunityToolkit.Mvvm.Input;
using AsyncAwaitBestPractices;

namespace TorroRel.ViewModels.CardData
{
    public partial class Card_VM : ObservableObject
    {
        /// <summary>
        /// Source of the stored card list; FetchData writes the current card back here after a
        /// credit increase and when the card is locked.
        /// </summary>
        private readonly Data.IDatabase _database;

        private readonly ICustomLogger _logger;

        /// <summary>
        /// Used only by CheckTNDpayEligibility, to read a card's security status and to assign the
        /// device identifier to a card.
        /// </summary>
        private readonly ITNDPay_API _pay_API;

        /// <summary>
        /// Fetches the full card by ID and its transactions; the stored list only supplies IDs,
        /// names and the previous prepaid value.
        /// </summary>
        private readonly ICard_API _card_API;

        /// <summary>
        /// Only passed on to the credit request popup; this class makes no calls on it itself.
        /// </summary>
        private readonly ICustomer_API _customer_API;

        private readonly IPopupController _messageService;

        [ObservableProperty]
        private Card currentCard;

        [ObservableProperty]
        private bool cardIsLoaded;

        [ObservableProperty]
        private ObservableCollection<Transaction> listOfTransactions;

        [ObservableProperty]
        private bool isPrepaid;

        [ObservableProperty]
        private bool noTransactions;

        [ObservableProperty]
        private List<Card> listOfCards;

        [ObservableProperty]
        private bool isLoading;

        [ObservableProperty]
        private bool isLANTALORCard;

        [ObservableProperty]
        private Microsoft.Maui.Graphics.Color cardColor;

        [ObservableProperty]
        private bool noConnection;

        [ObservableProperty]
        private bool showCompanyFeedbackButton;

        [ObservableProperty]
        private bool transactionsLoading;

        /// <summary>
        /// Selection from the card list popup; while nonzero, FetchData fetches this card instead
        /// of the saved one, then resets it to zero.
        /// </summary>
        int newID;

        /// <summary>
        /// Text shown by the TNDpay status command; it stays null until a status check sets it, and
        /// a null status response leaves the previous text in place.
        /// </summary>
        string TNDpayStatusText;

        /// <summary>
        /// Raised by FetchData when the stored card list is empty.
        /// </summary>
        public static Action DeletedLastCard;

        /// <summary>
        /// Raised when a prepaid card's fetched value is higher than its stored value.
        /// </summary>
        public static Action onCreditIsCharged;

        public static Action onFetchDataException;

        public static Action<int> onRestestTransactionList;

        [RelayCommand]
        private async Task RequestCredit()
        {
            if (this.CurrentCard != null)
                await MopupService.Instance.PushAsync(new popRequestCredit(_customer_API, CurrentCard.ID));
        }

        [RelayCommand]
        private async Task AddCard() => await _messageService.GetAddCard();

        [RelayCommand]
        private async Task SelectCard() => await _messageService.GetCardList();

        [RelayCommand]
        private async Task DisableCard()
        {
            if (this.CurrentCard != null)
                await _messageService.GetDisableCard(CurrentCard.ID);
        }

        [RelayCommand]
        private async Task CompanyFeedback()
        {
            if (this.CurrentCard != null)
                await _messageService.GetCardContact(CurrentCard.ID);
        }

        [RelayCommand]
        private async Task OpenDeliveryNoteDispatchSettings()
        {
            if (this.CurrentCard != null)
                await _messageService.GetDeliveryNoteDispatchSettings(CurrentCard);
        }

        [RelayCommand]
        private async Task CallHotline() => await TryCallHotline();

        [RelayCommand]
        private async Task Retry() => await FetchData();

        [RelayCommand]
        private async Task TNDpayStatus() => await ShowTNDpayStatus();

        [RelayCommand]
        private async Task GetTransactionList()
        {
            if (this.CurrentCard != null)
                await _messageService.CallTransactionList(CurrentCard.ID);
        }

        [RelayCommand]
        private async Task DeleteCard()
        {
            if (this.CurrentCard != null)
            {
                await _messageService.GetRemoveCard(this.CurrentCard.ID);
            }
        }

        [RelayCommand]
        private async Task RenameCard()
        {
            if (this.CurrentCard != null)
            {
                await _messageService.GetRenameCard(this.CurrentCard.ID);
            }
        }

        public Card_VM(ICustomLogger logger, IRepositoryFactory repositoryFactory, IPopupController messageService)
        {
            _database = repositoryFactory.Database;
            _logger = logger;
            _pay_API = repositoryFactory.TNDpay_Api;
            _card_API = repositoryFactory.Card_Api;
            _customer_API = repositoryFactory.Customer_Api;
            _messageService = messageService;
            // Starts true and is only re-evaluated once FetchData reads a card number.
            IsLANTALORCard = true;
            // The first fetch runs on the thread pool without being awaited, so the constructor
            // returns before any data is loaded.
            Task.Run(FetchData);

            // Each of these handlers waits for the whole refetch to finish before control returns
            // to the code that raised the event.
            AddCard_VM.CardVerified += () => Task.Run(FetchData).Wait();
            popRemoveCard_VM.CardRemoved += () => Task.Run(FetchData).Wait();
            popRenameCard_VM.CardRenamed += () => Task.Run(FetchData).Wait();
            // Selecting or disabling a card changes which card the next fetch shows, instead of
            // just reloading.
            popListCard_VM.onCardSelected += Select;
            popDisableCard_VM.CardIsDisabled += Disable;
            Pay_VM.onTransactionSuccessfull += () => Task.Run(FetchData).Wait();
            // A tap on the home screen reloads only the transactions; the card itself is not
            // fetched again.
            Home_VM.onCardTapped += () => Task.Run(LoadTransactions);

        }

        /// <summary>
        /// Disabling any card falls back to the first card in the list, shown as a selection shows
        /// it. This needs ListOfCards to hold at least one card.
        /// </summary>
        private void Disable(object sender, int cardID)
        {
            Select(ListOfCards[0].ID);
        }

        private void Select(int ID)
        {
            // Stored in both places: newID wins the next fetch, and the user setting stays the
            // default for later fetches after newID is cleared.
            newID = ID;
            UserSettings.LastSelectedCard = ID;
            Task.Run(FetchData).Wait();
        }


        [ObservableProperty]
        private string lantalorPayValidLogo = "tndpaylogo";

        private async Task FetchData()
        {
            // Without network access the fetch stops before IsLoading is touched, so the
            // previously loaded card stays on screen.
            if (Connectivity.NetworkAccess == NetworkAccess.None)
            {
                NoConnection = true;
                await Messages.NoConnectionToInternet();

                return;
            }

            NoConnection = false;

            IsLoading = true;

            try
            {
                var listOfCards = await _database.GetlistOfCards();

                // A null result from the database ends the fetch; loading stops first.
                if (listOfCards is null)
                {
                    IsLoading = false;
                    return;
                }

                ListOfCards = listOfCards.ToList();
                if (ListOfCards is null || ListOfCards.Count == 0)
                {
                    DeletedLastCard?.Invoke();
                }
                else
                {
                    // Card choice order: pending selection, then saved selection, then first
                    // stored card. Example: newID 0 and LastSelectedCard 12 fetches card 12; both
                    // 0 fetches ListOfCards[0].ID.
                    if (newID != 0)
                    {
                        CurrentCard = await _card_API.GetCardByID(newID);
                        newID = 0;
                    }
                    else if (UserSettings.LastSelectedCard != 0)
                    {
                        CurrentCard = await _card_API.GetCardByID(UserSettings.LastSelectedCard);
                    }
                    else
                    {
                        CurrentCard = await _card_API.GetCardByID(ListOfCards[0].ID);
                    }

                    try
                    {
                        // The name from the stored list replaces the API's name; a card not stored
                        // locally is named by its number text instead.
                        var card = ListOfCards.FirstOrDefault(x => x.ID == CurrentCard.ID);
                        if (card != null)
                            CurrentCard.Name = card.Name;
                        else
                            CurrentCard.Name = CurrentCard.NumberToString;


                        // Mache, wenn Card Prepaid ist
                        if (CurrentCard.isPrepaid && card?.CurrentPrepaidValue < CurrentCard.CurrentPrepaidValue)
                        {
                            // Stored and fetched values are compared before the card is saved:
                            // stored 10 and fetched 25 marks new credit and saves the card. If the
                            // card is not stored locally, card is null, the lifted comparison is
                            // false and nothing happens.
                            onCreditIsCharged?.Invoke();

                            CurrentCard.HasNewCredit = true;

                            CardIsLoaded = true;

                            await _database.InsertOrUpdateCard(CurrentCard);
                        }

                        // CheckTNDpayEligibility is not awaited, so FetchData goes on while the
                        // status request is still running. Its exceptions do not reach the catch
                        // block below and are logged instead, and TNDpayStatusText may still hold
                        // the previous card's text while the request runs.
                        CheckTNDpayEligibility().SafeFireAndForget(ex => _logger.LogError(ex));

                    }
                    catch (Exception ex)
                    {
                        await _logger.LogError(ex);
                    }

                    // A locked card is saved to the database and its transactions are not loaded.
                    if (CurrentCard.isLocked)
                    {

                        await _database.InsertOrUpdateCard(CurrentCard);

                    }
                    else
                    {
                        await LoadTransactions();
                    }
                }


                if (CurrentCard != null && CurrentCard.CardNumber != null)
                {
                    // CardNumber is indexed at position 1, so it needs at least two elements or
                    // the outer catch takes over; IsLANTALORCard is false only when that element
                    // contains "469".
                    if (CurrentCard.CardNumber[1].Contains("469"))
                    {
                        IsLANTALORCard = false;
                    }
                    else
                    {
                        IsLANTALORCard = true;
                    }
                }

                // CurrentCard is announced again, so the view picks up changes made to the card's
                // members during the fetch.
                OnPropertyChanged(nameof(CurrentCard));
            }
            catch (Exception ex)
            {
                // Any exception in the fetch outside the inner try lands here; IsLoading is still
                // reset after the catch.
                await _logger.LogError(ex);

                Messages.UnknownError();
            }

            IsLoading = false;
        }

        private async Task CheckTNDpayEligibility()
        {
            // Uses whichever card is current when the call starts; a null status changes neither
            // text, logo nor card.
            var status = await _pay_API.GetCardSecurityStatusAsync(CurrentCard.ID);

            if (status != null)
            {
                // TNDpay is only considered when neither the end customer nor the card is locked;
                // both locked branches set the same text.
                if (status.EndCustomerIsLocked == false)
                {
                    if (status.CardIsLocked == false)
                    {
                        var identifier = await _database.GetLocalIdentifier();

                        // Three cases on the stored IMEI against the local identifier: empty
                        // assigns this device's identifier and sets the linked text without
                        // changing TNDpayIsEnable or the logo; equal enables the card with the
                        // valid logo; different disables it with the disabled logo.
                        if (string.IsNullOrWhiteSpace(status.IMEI))
                        {
                            await _pay_API.AssignIMEIToCard(new AssignNewIMEIRequest
                            {
                                IMEI = identifier,
                                cardID = CurrentCard.ID,
                            });
                            TNDpayStatusText = "Dein Handy ist mit diesem Ausweis verknüpft, Du kannst TNDpay nutzen.";
                        }
                        else if (status.IMEI == identifier)
                        {
                            CurrentCard.TNDpayIsEnable = true;
                            LantalorPayValidLogo = "tndpaylogo";
                            // The property is announced again to push the changed
                            // TNDpayIsEnable to the view.
                            OnPropertyChanged(nameof(CurrentCard));
                            TNDpayStatusText = "Dein Handy ist mit diesem Ausweis verknüpft, Du kannst TNDpay nutzen.";
                        }
                        else if (status.IMEI != identifier)
                        {
                            CurrentCard.TNDpayIsEnable = false;
                            LantalorPayValidLogo = "tndpaydisable";
                            TNDpayStatusText = "Ein anderes Handy ist mit diesem Ausweis verknüpft. Melde Dich bitte bei Deinem Kartenherausgeber.";
                        }
                    }
                    else
                    {
                        TNDpayStatusText = "Für diesen Ausweis ist TNDpay gesperrt. Melde Dich bitte bei Deinem Kartenherausgeber.";
                    }
                }
                else
                {
                    TNDpayStatusText = "Für diesen Ausweis ist TNDpay gesperrt. Melde Dich bitte bei Deinem Kartenherausgeber.";
                }
            };
        }

        private async Task TryCallHotline()
        {
            try
            {
                // Devices without dialer support get a message instead; an exception from the
                // dialer is logged and reported as an unknown error.
                if (PhoneDialer.IsSupported)
                {
                    PhoneDialer.Open("0800/5550100");
                }
                else
                    await Messages.CustomError("Diese Funktion wird auf Deinem Gerät nicht unterstützt");
            }
            catch (Exception ex)
            {
                await _logger.LogError(ex);

                Messages.UnknownError();
            }
        }

        private async Task LoadTransactions() // Nur die letzten 4 Transaktionen laden
        {
            if (this.CurrentCard == null)
                return;

            // Cleared first so the previous card's transactions are not shown while the request
            // runs.
            ListOfTransactions = new ObservableCollection<Transaction>();

            TransactionsLoading = true;

            try
            {
                var currentTransactions = await _card_API.GetTransactionsByCardID(this.CurrentCard.ID, 0);

                var listOfTransactions = new ObservableCollection<Transaction>();

                // Sorted newest first and capped at four: ten transactions yield the four latest,
                // two yield both.
                foreach (var i in currentTransactions.OrderByDescending(x => x.TimeOfTransaction).Take(4))
                {
                    listOfTransactions.Add(i);
                }

                ListOfTransactions = listOfTransactions;

                // Drives the empty-state display; it is only set after the new list is in place.
                NoTransactions = ListOfTransactions.Count == 0;
            }
            catch (Exception ex)
            {
                // If loading fails, the card stays selected and is shown without transactions.
                await _logger.LogError(ex);
                NoTransactions = true;
            }

            TransactionsLoading = false;
        }

        private async Task ShowTNDpayStatus()
        {
            // Shows whatever text the latest completed status check left, which may be null if
            // none has completed.
            await MopupService.Instance.PushAsync(new popMessage(TNDpayStatusText));
        }
    }
}
