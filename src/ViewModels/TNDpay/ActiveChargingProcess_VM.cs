/*
 * Polls the payment API for the status of the pending charging transaction whose ID is stored in
 * UserSettings, and clears that pending record when the user confirms. StartObserver fetches the
 * status in a loop until code 8, 5 or 10 arrives, waits a minute between polls while code 7 is
 * reported, and sets StatusText for the view. Ok resets the stored transaction and raises the
 * static onCloseActiveChargingProcess callback, which does nothing if it is unassigned.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TorroRel.Data;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Models;
using TorroRel.Services.Interfaces;

namespace TorroRel.ViewModels.TNDpay
{
    public partial class ActiveChargingProcess_VM : ObservableObject
    {
        private readonly ITNDPay_API _api;

        #region Bindings
        [ObservableProperty]
        TransactionState transactionState;

        [ObservableProperty] string statusText;

        [ObservableProperty] bool isIncomplete;
        /// <summary>
        /// Static, so one assignment serves every instance of this view model.
        /// </summary>
        public static Action? onCloseActiveChargingProcess;

        #endregion
        public ActiveChargingProcess_VM(IRepositoryFactory _repositoryFactory)
        {
            _api = _repositoryFactory.TNDpay_Api;
        }

        #region Comands

        [RelayCommand]
        void Ok()
        {
            // Resets the pending record that FetchTransactionStatus reads, so a later
            // StartObserver would poll with an empty ID.
            UserSettings.PendingTransaction = false;
            UserSettings.PendingTransactionID = "";
            UserSettings.PendingTransactionCardID = 0;

            onCloseActiveChargingProcess?.Invoke();
        }

        #endregion

        #region Methods

        public async Task StartObserver()
        {
            IsIncomplete = true;
            // Starts from an empty state, so a first fetch that returns null is read as still
            // running, not as the end of an earlier process.
            TransactionState = new TransactionState();
            while (IsIncomplete)
            {
                await Task.Run(FetchTransactionStatus);

                // Code 7 sleeps one minute before the next poll. Codes 8, 5 and 10 end the loop
                // with a closing message; code 8 uses its own text saying the charge will appear
                // in the transactions once it is billed.
                switch (TransactionState.statusCode)
                {
                    case 7:
                        await Task.Delay(TimeSpan.FromMinutes(1));
                        break;
                    case 8:
                        IsIncomplete = false;
                        StatusText = "Ladevorgang ist abgeschlossen\nSobald der Vorgang berechnet wurde, findest Du ihn in Deinen Transaktionen.";
                        break;
                    case 5:
                    case 10:
                        IsIncomplete = false;
                        StatusText = "Ladevorgang ist abgeschlossen\nDu findest den berechneten Vorgang in Deinen Transaktionen";
                        break;
                }
            }
        }

        async Task FetchTransactionStatus()
        {
            string transactionId = UserSettings.PendingTransactionID;
            var result = await _api.GetStatusForTransaction(transactionId);
            if (result != null)
            {
                // A null result keeps the previous state, so the loop acts again on the last known
                // status code.
                TransactionState = result;
            }
        }

        #endregion
    }
}
