/*
 * Sends a credit request for one card to its company through the customer API, then tells the user
 * and closes the popup. The card id and the API come in through the constructor rather than a
 * Setup call.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Mopups.Services;
using System;
using System.Windows.Input;
using TorroRel.Data;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Models;
using static TorroRel.Helper.Messages;

namespace TorroRel.ViewModels.CardData
{
    public partial class popRequestCredit_VM : ObservableObject
    {
        /// <summary>
        /// Each read builds a new Command around SendRequest.
        /// </summary>
        public ICommand cmdOK
        {
            get
            {
                return new Command(SendRequest);
            }
        }

        public ICommand cmdClose
        {
            get
            {
                // Closes through the Mopups service directly, not through a popup controller.
                return new Command(async() => { await MopupService.Instance.PopAsync(); }); 
            }
        }

        private readonly ICustomer_API _customer_API;

        private readonly int _cardID;

        public popRequestCredit_VM(ICustomer_API customer_API, int cardID)
        {
            _customer_API = customer_API;
            _cardID = cardID;
        }

        /// <summary>
        /// Asks the issuer of the card for credit, tells the user it was passed on and closes the
        /// popup.
        /// </summary>
        private async void SendRequest()
        {
            await _customer_API.SendCompanyFeedback(_cardID, "Guthabenanfrage", "Bitte um Guthaben für die Tankkarte.", "");
            await CashRequestRecieved();
            await MopupService.Instance.PopAsync();
        }
    }
}
