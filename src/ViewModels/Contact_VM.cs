/*
 * Collects a feedback message in a popup and sends it either as feedback about one card or as
 * general app feedback, then closes the popup. Setup must run before the popup is used: it clears
 * sender and message, fills the subject list and stores the card number, and a positive number
 * selects card feedback. The ObservableProperty fields become generated public properties, such as
 * Sender and Message, that the send command reads.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Threading.Tasks;
using TorroRel.Data;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Services.Interfaces;
using CommunityToolkit.Maui.Core.Extensions;
using System.ComponentModel.Design;
using TorroRel.ViewModels.CardData;

namespace TorroRel.ViewModels
{
    public partial class Contact_VM : ObservableObject
    {
        private readonly ICustomLogger _logger;
        private readonly IPopupController _popups;
        private readonly ICustomer_API _customer_API;

        [ObservableProperty]
        bool isCompanyFeedback;

        [ObservableProperty]
        List<string> listOfSubjects;
        [ObservableProperty]
        string selectedSubject;
        [ObservableProperty]
        string sender;
        [ObservableProperty]
        string message;
        /// <summary>
        /// Set only by Setup and read when card feedback is sent; it stays 0 until Setup runs.
        /// </summary>
        private int cardID;

        public Contact_VM(ICustomLogger _logger, IRepositoryFactory _repositoryFactory, IPopupController _popups)
        {
            this._logger = _logger;
            this._popups = _popups;
           _customer_API = _repositoryFactory.Customer_Api;
        }

        [RelayCommand]
        async Task SendeMessage()
        {
            // Sender is checked before message, so with both empty only the missing-sender notice
            // appears; either failure returns before the popup is closed.
            if (string.IsNullOrWhiteSpace(Sender))
                await Helper.Messages.NoFeedbackSender();
            else if (string.IsNullOrWhiteSpace(Message))
                await Helper.Messages.NoFeedbackMessage();
            else
            {

                if (IsCompanyFeedback)
                {

                    // The card number from Setup and the subject currently selected in the list go
                    // to the API along with the text and sender.
                    await _customer_API.SendCompanyFeedback(cardID, SelectedSubject, Message, Sender);

                    await _logger.TrackEvent("CompanyFeedbackSend");
                }
                else
                {
                    // SendAppFeedback runs as async void, so the event is tracked and the popup closes
                    // without waiting for the send to finish.
                    _customer_API.SendAppFeedback(Sender, Message, "0");
                    await _logger.TrackEvent("AppFeedbackSend");
                }
                await _popups.PopLastPopup();
            }
        }

        [RelayCommand]
        async Task Cancel()
        {
           await _logger.LogBreadcrumb("Feedback_Cancelled");
            await _popups.PopLastPopup();
        }



        public void Setup(int _cardID)
        {
            _ = _logger.LogBreadcrumb("Feedback_Setup");
            // Setup(17) gives card feedback for card 17; Setup(0) or any negative number gives app
            // feedback.
            IsCompanyFeedback = _cardID > 0;
            Sender = string.Empty;
            Message = string.Empty;

            ListOfSubjects = new()
            { "Betreff wählen",
                "Kennzeichen ändern",
                "Name ändern",
                "Limit erhöhen",
                "Neue Karte",
                "Sonstiges"
            };

            // The first entry becomes the default selection each time Setup runs.
            SelectedSubject = ListOfSubjects[0];
            cardID = _cardID;
        }



    }

}
