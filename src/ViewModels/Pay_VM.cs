/*
 * Drives the pay-at-the-station flow in several steps. PayTapped, raised by other view models,
 * either shows a still-pending charging process or calls CheckCards. CheckCards picks the default
 * card or offers the unlocked card list, and SelectCard then calls GetData. GetData checks that
 * this phone is bound to the card, reads the location and lists the three nearest stations.
 * SelectStation loads a station's pumps or charge points, and the later Select commands raise
 * static actions that the views use to move through the steps. StartTransaction starts a fuel or
 * power transaction and stores it as pending in UserSettings, and GetTransactionData polls its
 * status every two seconds through SetStatus until it ends.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TorroRel.Models;
using TorroRel.Views.TNDpay;
using CommunityToolkit.Maui;
using TorroRel.Data;
using CommunityToolkit.Maui.Views;
using System.Collections.ObjectModel;
using TorroRel.Models.Transactions;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.ViewModels.CardData;
using TorroRel.Helper;
using TorroRel.Data.APIs;
using TorroRel.Services.Interfaces;
using System.Linq;
using Microsoft.Maui.Platform;
using TorroRel.Models.Sites;
using TorroRel.ViewModels.TNDpay;

namespace TorroRel.ViewModels
{
    public partial class Pay_VM : ObservableObject
    {

        /// <summary>
        /// Station ID from the last SelectStation call, sent as stationID in the fuel start
        /// request; it is stored as soon as the details call returns, before the null check.
        /// </summary>
        private int _stationID;
        /// <summary>
        /// Raw reply of the fuel start call: a string that parses as a Guid becomes TransactionID,
        /// and any other text is treated as an error message.
        /// </summary>
        private string startAnswer;
        /// <summary>
        /// Station, transaction and card-security calls of the pay service, taken from the
        /// repository factory.
        /// </summary>
        private readonly ITNDPay_API _pay_API;
        private readonly ICard_API _card_API;
        private readonly ICustomLogger _logger;
        private readonly IDatabase _database;
        private readonly IUpdateChecker _updateChecker;
        /// <summary>
        /// Opens the add-card, customer request and error popups.
        /// </summary>
        private readonly IPopupController _popups;
        /// <summary>
        /// View shown instead of the card choice when PayTapped finds a pending charging process;
        /// PayTapped also starts its observer.
        /// </summary>
        private readonly ActiveChargingProcess _activeProcess;

        //Frontend Propertys
        public static Action<Pay_VM> onPumpSelected;
        /// <summary>
        /// The bool passed here and by onEvseSelected is the selected card's needMileage flag, so
        /// the view can decide whether the mileage step comes next.
        /// </summary>
        public static Action<bool> onFuelSelected;
        public static Action<bool> onEvseSelected;
        /// <summary>
        /// These static actions are shared by every Pay_VM instance; the views subscribe to them to
        /// switch between the input steps.
        /// </summary>
        public static Action onMileageSelected;
        public static Action onAdditionalInfoSelected;
        public static Action onPinSelected;
        public static Action onStartSelected;
        /// <summary>
        /// Receives a field number parsed by EditField; StartTNDpayFuel passes 5 after the terminal
        /// reports a wrong PIN.
        /// </summary>
        public static Action<int> onFieldEdited;
        public static Action onTransactionFinish;
        public static Action onTransactionSuccessfull;
        /// <summary>
        /// Receives "Mileage", "Info" or "Pin" when the matching input is blank or whitespace.
        /// </summary>
        public static Action<string> onMissingContent;
        /// <summary>
        /// Static copy of the card's needAdditionalInformation flag, refreshed by SelectCard and
        /// again by SelectStation from a freshly loaded card.
        /// </summary>
        public static bool NeedAdditionInformation;
        /// <summary>
        /// Set only when a start call succeeds; CancelTransaction sends it to the server and
        /// GetTransactionData polls with it.
        /// </summary>
        private string TransactionID;
        /// <summary>
        /// Filled by GetData; if the location lookup throws, it keeps whatever value it had before.
        /// </summary>
        private Microsoft.Maui.Devices.Sensors.Location CurrentLocation;
        [ObservableProperty]
        private bool isLoading;
        [ObservableProperty]
        private LANTALORStation nearestStation;
        [ObservableProperty]
        private LANTALORStation secondStation;
        [ObservableProperty]
        private LANTALORStation thirdStation;
        [ObservableProperty]
        private bool noStation;
        /// <summary>
        /// Swapped between the station list, the no-site view, the card error view, the fuel or
        /// power preparation view and the active process view.
        /// </summary>
        [ObservableProperty]
        private ContentView currentView;
        [ObservableProperty]
        private ObservableCollection<LANTALORPump> listOfPumps;
        [ObservableProperty]
        private LANTALORPump selectedPump;
        [ObservableProperty]
        private ChargePoint selectedEVSE;
        [ObservableProperty]
        private ObservableCollection<Fuel> listOfFuels;
        [ObservableProperty]
        private Fuel selectedFuel;
        /// <summary>
        /// Kept as text and sent unchanged in the fuel request; only blankness is checked.
        /// </summary>
        [ObservableProperty]
        private string mileage;
        [ObservableProperty]
        private bool enableOKButton;
        [ObservableProperty]
        private bool showAdditionInfo;
        [ObservableProperty]
        private bool noCard;
        [ObservableProperty]
        private ObservableCollection<Card> listOfCards;
        [ObservableProperty]
        private bool noDefaultCard;
        [ObservableProperty]
        private bool chkDefaultCard;
        /// <summary>
        /// Parsed with Int32.Parse when it is not blank; cleared after a successful start, after a
        /// cancel attempt and when a station is selected.
        /// </summary>
        [ObservableProperty]
        private string givenPin;
        [ObservableProperty]
        private bool needPin;
        [ObservableProperty]
        private bool needAdditionalInfo;
        [ObservableProperty]
        private string additionalInformation;
        /// <summary>
        /// Up to three nearest stations from GetData; SelectStation also takes the selected
        /// station's logo from here.
        /// </summary>
        [ObservableProperty]
        private List<LANTALORStation> stationList;
        [ObservableProperty]
        private LANTALORStation selectedStation;
        [ObservableProperty]
        private bool isCommunicating;
        /// <summary>
        /// Replaced by SetStatus on each poll and by SelectStation and PayTapped with a fresh
        /// state.
        /// </summary>
        [ObservableProperty]
        private TransactionState currentState;
        [ObservableProperty]
        private string statusImage;
        [ObservableProperty]
        private string status;
        [ObservableProperty]
        private bool showCancelButton;
        [ObservableProperty]
        private bool showCancelTransactionButton;
        [ObservableProperty]
        private bool noConnectionToApi;
        [ObservableProperty]
        private string apiErrorMessage;
        /// <summary>
        /// Set by SelectCard, CheckCards or PayTapped; many later steps read its ID, card number
        /// and flags.
        /// </summary>
        [ObservableProperty]
        private Card selectedCard;
        [ObservableProperty]
        private bool isMileageProvided;
        [ObservableProperty]
        private bool pendingTransaction;
        [ObservableProperty]
        private int manualSelectStationID;
        [ObservableProperty]
        private bool isPostPay;
        [ObservableProperty]
        private string tNDpayStatusText;
        [ObservableProperty]
        private int manualSelectedStationId;
        [ObservableProperty]
        private List<ChargePoint> listOfChargePoints;

        /// <summary>
        /// Takes the database, card API and pay API from the repository factory and subscribes to
        /// static events. Only Home_VM.onPayTapped is removed before it is added again, so a second
        /// instance still leaves one handler on that event, while the other events get one more
        /// handler for each instance.
        /// </summary>
        public Pay_VM(ICustomLogger logger, IRepositoryFactory _repositoryFactory, IUpdateChecker updateChecker, ActiveChargingProcess activeChargingProcess, IPopupController popupController)
        {
            _database = _repositoryFactory.Database;
            _card_API = _repositoryFactory.Card_Api;
            _pay_API = _repositoryFactory.TNDpay_Api;
            _updateChecker = updateChecker;
            _logger = logger;
            _popups = popupController;
            _activeProcess = activeChargingProcess;
            // Attach Event Listeners:
            NoConnectionToApi = false;
            Home_VM.onPayTapped -= PayTapped;
            Home_VM.onPayTapped += PayTapped;
            ActiveChargingProcess_VM.onCloseActiveChargingProcess += PayTapped;
            CardNotValidForTNDpay.onRefreshClicked += PayTapped;
            // After a card is verified on the add-card page, CheckCards runs as a background task
            // that is not awaited.
            AddCard_VM.CardVerified += () => { Task.Run(CheckCards); };
            // Attach necessary data:
            NeedAdditionalInfo = false;
            // Start-up placeholders; SetStatus later replaces them with the icon paths and texts
            // of the polled state.
            StatusImage = "waiting.gif";
            Status = "Einen Moment bitte";
            CurrentState = new TransactionState();
            // Station lookup errors come in through a static event of the API class rather than as
            // return values.
            LANTALORPay_API.onGetStationException += GetStationExceptionRecieved;
            ShowCancelButton = true;
            isPostPay = false;
        }

        ///<remarks>
        ///Die Methoden SelectCard und CheckCards müssen unbedingt hintereinander ausgeführt werden.
        ///Daher wurde hier ein die Methode SelectCard ein Command. CheckCards wird dann innerhalb des 
        ///Callbacks CardVeirified ausgeführt. So wird sicher gestellt das die Methode SelectCard
        ///wirklich erst nach A) der Validierung der Karten von der neue_karteHinzufügen Page und nach
        ///B) dem Ausführen von CheckCards aufgerufen wird.
        ///
        ///Bei diesem Problem musste bei der Methode SelectCard, das Blockieren mit .Result unbedingt vermieden werden!
        ///</remarks>
        [RelayCommand]
        private async Task SelectCard(int CardID)
        {

            // SelectCard must run only after CheckCards has finished, so it is reached through
            // this command instead of being called directly; GetData is awaited on a thread-pool
            // task rather than blocked on.
            await _logger.TrackEvent("TNDpay_CardSelected", new Dictionary<string, string>()
            {
                {"CardID", CardID.ToString()},
            });

            //Setzen des Selected Card
            SelectedCard = await _card_API.GetCardByID(CardID);
            //Check if the Card demands Additional Informations
            NeedAdditionalInfo = SelectedCard.needAdditionalInformation;
            // Both the bindable property and the static flag get the card's flag, so views that
            // read either one agree.
            NeedAdditionInformation = SelectedCard.needAdditionalInformation;
            //Setzen der Einstellung "DefaultCard" gemäß CheckBox
            if (ChkDefaultCard)
            {
                // A nonzero ID makes CheckCards take the default-card branch next time and skip
                // the list.
                UserSettings.DefaultTNDpayCard = CardID;
            }
            //Abschließende Frontend-Funktionen
            NoDefaultCard = false;
            // Anschließendes laden der Seite und darstellung
            await Task.Run(GetData);
        }

        [RelayCommand]
        private async Task SelectStation(int StationID)
        {
            // Loads one station's details for the selected card and prepares the pump or charge
            // point input. Any exception here, including a failed number parse, ends in the outer
            // catch, which only logs it.
            await _logger.TrackEvent("TNDpay_StationSelected", new Dictionary<string, string>()
            {
                {"SiteID", StationID.ToString()},
            });
            NoStation = false;

            try
            {
                IsPostPay = false;
                IsLoading = true;
                // The card is loaded again by ID, so the additional-information flag and card
                // number come from the card API rather than from the object already held.
                var _selectedCard = await _card_API.GetCardByID(SelectedCard.ID);
                NeedAdditionInformation = _selectedCard.needAdditionalInformation;
                IsCommunicating = false;
                CurrentState = new TransactionState();
                // The card number text must parse as ulong; the details it returns include pumps
                // or charge points and the terminal type.
                SelectedStation = await _pay_API.GetStationDetails(
                    ulong.Parse(_selectedCard.NumberToString),
                    StationID);
                _stationID = StationID;

                #region Basic Exception Handling
                // Without details, AbortPayment reloads the station list through GetData before
                // the error popup appears, so the user lands back on the station choice.
                if (SelectedStation == null)
                {
                    await AbortPayment();
                    await _popups.CallTNDpayError("Aktuell besteht keine Verbindung zu dieser Station, bitte versuche es später.");
                    return;
                }
                try
                {
                    // FirstOrDefault returns null when the station is not in StationList, and the
                    // dereference then throws; the catch turns that case into the placeholder
                    // logo.
                    SelectedStation.LogoPath = this.StationList.FirstOrDefault(x => x.stationID == SelectedStation.stationID).LogoPath;
                }
                catch (Exception e)
                {
                    SelectedStation.LogoPath = $"{Const.CDN_Host}/Images/Stations/placeholder.jpg";
                }
                #endregion

                ContentView view = new();
                #region E-Mobility
                // The user setting, not the station, decides between the charging and the fueling
                // path.
                if (TorroRel.Data.UserSettings.IsEmobility == true)
                {
                    // When the station reports no charge points, the list from an earlier station
                    // stays in place.
                    if (SelectedStation.chargePoints is not null)
                    {
                        ListOfChargePoints = SelectedStation.chargePoints;
                    }
                    view = new PrepareTNDpayPower();
                }
                #endregion
                #region Tankvorgang
                else
                {
                    // Only Tokheim terminals need a PIN; each fuel station selection sets the
                    // flag again.
                    NeedPin = SelectedStation.terminalType == TerminalType.Tokheim;

                    // Pumps are ordered by pumpID, and any pump that carries transactionDetails
                    // switches the station to post-pay. Example: pumps 3, 1 and 2 with details
                    // only on pump 2 give the list 1, 2, 3 and IsPostPay true.
                    ListOfPumps = new ObservableCollection<LANTALORPump>();
                    foreach (var pump in SelectedStation.pumps.OrderBy(x => x.pumpID))
                    {
                        ListOfPumps.Add(pump);

                        if (pump.transactionDetails is not null)
                        {
                            IsPostPay = true;
                        }
                    }
                    view = new PrepareTNDpayFuel();
                }
                #endregion

                // The view is set only after its data is ready, and the inputs from a previous
                // station are cleared.
                CurrentView = view;
                Mileage = string.Empty;
                AdditionalInformation = string.Empty;
                GivenPin = string.Empty;
                IsLoading = false;
            }
            catch (Exception ex)
            {
                await _logger.LogError(ex);
            }
        }

        [RelayCommand]
        private async Task SelectPump(int id)
        {
            await _logger.TrackEvent("TNDpay_PumpSelected", new Dictionary<string, string>()
            {
                {"PumpID", id.ToString() },
            });
            // Setting null first makes the generated setter raise a change even when the same pump
            // is chosen again, since the setter only notifies when the value differs.
            SelectedPump = null;
            // First throws if no pump in ListOfPumps has this ID.
            SelectedPump = ListOfPumps.First(x => x.pumpID == id);

            // A new collection is built and assigned, so the binding gets a new instance instead
            // of changes to the old one.
            ObservableCollection<Fuel> newList = new ObservableCollection<Fuel>();
            foreach (var fuel in SelectedPump.fuels)
            {
                newList.Add(fuel);
            }
            ListOfFuels = newList;

            // The handler gets this view model, so the view can read the new fuel list from it.
            onPumpSelected?.Invoke(this);
        }

        [RelayCommand]
        public async Task SelectChargePoint(string id)
        {
            await _logger.TrackEvent("TNDpay_ChargepointSelected", new Dictionary<string, string>()
            {
                {"ChargepointId", id.ToString() }
            });
            // First throws if the station has no charge point with this EVSE ID.
            SelectedEVSE = SelectedStation.chargePoints.First(x => x.EvseId == id);
            onEvseSelected?.Invoke(SelectedCard.needMileage);
        }

        [RelayCommand]
        private async Task SelectFuel(int id)
        {
            await _logger.TrackEvent("TNDpay_ProductSelected", new Dictionary<string, string>()
            {
                {"ProductID", id.ToString() }
            });
            // Only a fuel marked valid for the card moves the flow on; for any other fuel a
            // message is shown and the step stays where it is.
            SelectedFuel = ListOfFuels.First(x => x.fuelID == id);
            if (SelectedFuel.isValid == true)
            {
                onFuelSelected?.Invoke(SelectedCard.needMileage);
            }
            else
            {
                await Messages.CustomError(String.Concat(SelectedFuel.name, " ist für diesen Ausweis leider nicht freigegeben."));
            }
        }

        [RelayCommand]
        private async Task SelectMileage()
        {
            await _logger.TrackEvent("TNDpay_MileageSelected", null);
            // Blank or whitespace input stops at the missing-content action; the value is not
            // checked further.
            if (string.IsNullOrWhiteSpace(Mileage))
            {
                onMissingContent?.Invoke("Mileage");
            }
            else
            {
                onMileageSelected?.Invoke();
            }
        }

        [RelayCommand]
        private async Task SelectAdditionalInfo()
        {
            await _logger.TrackEvent("TNDpay_AdditionalInfoSelected", null);
            // Same pattern as SelectMileage, with "Info" as the missing-content key.
            if (string.IsNullOrWhiteSpace(AdditionalInformation))
            {
                onMissingContent?.Invoke("Info");
            }
            else
            {
                onAdditionalInfoSelected?.Invoke();
            }
        }

        [RelayCommand]
        private async Task SelectPin()
        {
            await _logger.TrackEvent("TNDpay_PINSelected", null);
            // Same pattern again, with "Pin"; the four-character minimum is checked later in
            // CheckRequirdFields.
            if (string.IsNullOrWhiteSpace(GivenPin))
            {
                onMissingContent?.Invoke("Pin");
            }
            else
            {
                onPinSelected?.Invoke();
            }
        }

        [RelayCommand]
        private void EditField(string fieldID)
        {
            // int.Parse throws if the command parameter is not a number.
            onFieldEdited?.Invoke(int.Parse(fieldID));
        }

        [RelayCommand]
        private async Task AddCard()
        {
            // Opens the add-card popup; a verified card reaches CheckCards through
            // AddCard_VM.CardVerified.
            await _popups.GetAddCard();
        }

        [RelayCommand]
        private async Task RequestCard()
        {
            await _popups.GetGettingCustomer();
        }

        [RelayCommand]
        private async Task AbortPayment()
        {
            // Only reloads the station list through GetData; no cancel request is sent to the
            // server.
            await _logger.TrackEvent("TNDpay_AbortPaymentSelected", null);
            await Task.Run(GetData);
        }

        [RelayCommand]
        private async Task StartTransaction()
        {
            await _logger.TrackEvent("TNDpay_StartSelected", null);
            // Missing required input returns here without a message.
            if (!CheckRequirdFields())
            {
                return;
            }
            // The power start is awaited, while the fuel start runs on without being awaited and
            // reports its own errors.
            if (TorroRel.Data.UserSettings.IsEmobility == true)
            {
                await StartTNDpayPower();
            }
            else
            {
                StartTNDpayFuel().IgnoreAwait();
            }
        }

        [RelayCommand]
        private async Task CancelTransaction()
        {
            // The server decides whether cancelling works; only on success is the station list
            // reloaded, and the PIN is cleared in both cases.
            if (await _pay_API.CancelTransaction(TransactionID, SelectedCard.NumberToString))
            {
                await _logger.TrackEvent("TNDpay_CanceltransactionSelected", new Dictionary<string, string>()
                {
                    {"Success", "true" }
                });
                await GetData();
                await Messages.TransactionFailed("Vorgang wurder abgebrochen");
            }
            else
            {
                await _logger.TrackEvent("TNDpay_CanceltransactionSelected", new Dictionary<string, string>()
                {
                    {"Success", "false" }
                });
                await Messages.TransactionFailed("Vorgang kann über die App nicht abgebrochen werden");
            }
            GivenPin = string.Empty;
        }

        [RelayCommand]
        private async Task ResetStation()
        {
            await _logger.TrackEvent("TNDpay_ResetSiteSelected", null);
            // Goes back to the nearest-station list for the same card.
            await GetData();
        }

        [RelayCommand]
        private async Task ChangeCard()
        {
            await _logger.TrackEvent("TNDpay_ChangeCardSelected", null);
            NoConnectionToApi = false;
            // Clearing the default card makes CheckCards show the card list again.
            UserSettings.DefaultTNDpayCard = 0;
            await Task.Run(async () => await CheckCards());
        }

        #region Private Helper

        /// <summary>
        /// async void handler for the static events; the card and station are reset before any
        /// check. Without internet access only the error message is shown, and a pending charging
        /// process opens the active process view instead of the card check.
        /// </summary>
        private async void PayTapped()
        {
            await _logger.TrackEvent("TNDpay_OverviewSelected", null);
            SelectedCard = new Card();
            SelectedStation = null;

            if (Microsoft.Maui.Networking.Connectivity.NetworkAccess != Microsoft.Maui.Networking.NetworkAccess.Internet)
            {
                NoConnectionToApi = true;
                ApiErrorMessage = "Wie es scheint, hast Du keine Verbindung zum Internet.";
                return;
            }
            NoConnectionToApi = false;

            if (await TransactionInProcess() == false)
            {
                await CheckCards();
                CurrentState = new TransactionState();
                StatusImage = "waiting.gif";
                Status = "Einen Moment bitte";
            }
            else
            {
                CurrentView = _activeProcess;
                _activeProcess.StartObserver();
            }
        }

        /// <summary>
        /// Answers at once, wrapped in a Task. Only the charging path counts: IsEmobility true,
        /// PendingTransaction true and PendingTransactionID "abc" give true, while an empty ID
        /// gives false.
        /// </summary>
        private Task<bool> TransactionInProcess()
        {
            // A charging process started earlier and not yet finished is shown instead of the card
            // choice.
            return Task.FromResult(UserSettings.IsEmobility && UserSettings.PendingTransaction && !string.IsNullOrEmpty(UserSettings.PendingTransactionID));
        }

        private async Task StartTNDpayFuel()
        {
            // Sends the fuel start request, then either shows the error text or stores the
            // transaction and starts polling.
            await _logger.TrackEvent("TNDpay_StartLANTALORPayFuel", null);
            IsCommunicating = true;
            try
            {
                // The first three segments of the card number are joined and parsed as ulong; for
                // example "12", "34" and "56" give "123456" and then 123456.
                var cardNumberString = SelectedCard.CardNumber[0] + SelectedCard.CardNumber[1] + SelectedCard.CardNumber[2];
                var cardNumberUlong = ulong.Parse(cardNumberString);
                TransactionRequest transactionRequest = new TransactionRequest()
                {
                    stationID = _stationID,
                    pumpID = SelectedPump.pumpID,
                    productID = SelectedFuel.fuelID,
                    cardNumber = cardNumberUlong,
                    mileage = Mileage,
                    additionalInformation = AdditionalInformation
                };

                //Mit PostPay eine bestehende Transaktion mit entsprechenden details 
                //Als Body übergeben

                var postPayInformation = SelectedStation.pumps.First(x => x.pumpID == SelectedPump.pumpID).transactionDetails;
                // When the chosen pump already carries transaction details, its amount, quantity
                // and unit price go with the request as the post-pay body.
                if (postPayInformation is not null)
                {
                    var detail = SelectedStation.pumps.First(x => x.pumpID == SelectedPump.pumpID).transactionDetails;
                    var resteInformation = new TransactionRestePostPayBody
                    {
                        amount = detail.amount,
                        quantity = detail.quantity,
                        unitPrice = detail.unitPrice
                    };
                    transactionRequest.postPay = resteInformation;
                }

                // Check if user is required to provide a pin
                if (!String.IsNullOrWhiteSpace(GivenPin))
                {

                    // Int32.Parse throws on non-numeric input; the catch below logs it and shows
                    // the unknown error.
                    transactionRequest.pin = Int32.Parse(GivenPin);
                }

                startAnswer = await _pay_API.StartTNDpayFuel(transactionRequest);
                IsLoading = false;

                // A reply that is not a Guid is an error text from the server.
                if (!Guid.TryParse(startAnswer, out var guid))
                {
                    // Result is not a Guid and hence an error
                    switch (startAnswer)
                    {
                        case "Station is not supported!":
                            await Messages.TransactionFailed("Station nicht unterstützt");
                            IsCommunicating = false;
                            break;
                        case "WRONG PIN":
                            await Messages.TransactionFailed("Falscher PIN");
                            IsCommunicating = false;
                            // After a wrong PIN, field 5 is opened again on the main thread.
                            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(new Action(() =>
                            {
                                EditField("5");
                            }));
                            break;
                        default:
                            await Messages.TransactionFailed(startAnswer);
                            IsCommunicating = false;
                            break;
                    }
                }
                else
                {
                    // Transaction has been succesfull started
                    TransactionID = startAnswer;
                    // After a successful start the PIN is cleared and the view moves to the status
                    // step on the main thread.
                    GivenPin = string.Empty;
                    Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(new Action(() =>
                    {
                        onStartSelected?.Invoke();
                    }));
                    // The plain cancel button is hidden once a transaction has started; SetStatus
                    // manages the cancel-transaction button.
                    ShowCancelButton = false;

                    // Set Settings to track a pending transactions
                    UserSettings.PendingTransaction = true;
                    // With these settings stored, PayTapped can reopen a charging process;
                    // GetTransactionData clears them when the status reaches 5 or 10.
                    UserSettings.PendingTransactionID = startAnswer;
                    UserSettings.PendingTransactionCardID = SelectedCard.ID;

                    // Polling runs on a background task that is not awaited, so this method
                    // returns while the transaction is still running.
                    Task.Run(GetTransactionData).IgnoreAwait();
                }
            }
            catch (Exception ex)
            {
                await _logger.LogError(ex);
                IsCommunicating = false;
                Messages.UnknownError();
            }
        }

        /// <summary>
        /// The API returns a tuple: Item1 tells success and Item2 holds the transaction ID. When
        /// Item1 is false the method returns without a message or any change of state.
        /// </summary>
        private async Task StartTNDpayPower()
        {
            await _logger.TrackEvent("TNDpay_StartLANTALORPayPower", null);
            var cardId = SelectedCard.ID;
            var cp = SelectedEVSE.EvseId;

            var result = await _pay_API.StartTNDpayPower(cardId, cp);
            var success = result.Item1;
            var _transactionId = result.Item2;

            if (success)
            {
                TransactionID = _transactionId;
                GivenPin = string.Empty;
                IsCommunicating = true;
                // Setzen von Settings für die Pending Transaktion welche fortgeführt werden muss.
                UserSettings.PendingTransaction = true;
                UserSettings.PendingTransactionID = _transactionId;
                UserSettings.PendingTransactionCardID = SelectedCard.ID;
                // Unlike the fuel path, this waits until the main-thread action has run before
                // going on.
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    onStartSelected?.Invoke();
                });
                ShowCancelButton = false;
                // Polling starts on a background task, as on the fuel path.
                Task.Run(GetTransactionData).IgnoreAwait();
            }
        }

        private async Task CheckCards()
        {
            // The card list is emptied first, so an old list does not stay visible while the card
            // update runs.
            IsLoading = true;
            ListOfCards = new();

            // The cards are refreshed through the update checker before they are read from the
            // local database.
            await _updateChecker.CheckCards();

            var cardsFromDB = await _database.GetlistOfCards();
            // With no unlocked card at all, only the no-card state is shown and the method ends.
            if (cardsFromDB.Any(x => x.isLocked == false))
            {
                NoCard = false;
            }
            else
            {
                NoCard = true;
                IsLoading = false;
                return;
            }

            if (UserSettings.DefaultTNDpayCard != 0)
            {
                // A missing default card gives null, and null != false is true, so a default ID of
                // 7 for a card that is locked or no longer stored is reset to 0 and the card list
                // follows.
                if(cardsFromDB.FirstOrDefault(x => x.ID == UserSettings.DefaultTNDpayCard)?.isLocked != false)
                {
                    UserSettings.DefaultTNDpayCard = 0;
                    NoDefaultCard = true;
                }
                else
                {
                    SelectedCard = await _card_API.GetCardByID(UserSettings.DefaultTNDpayCard);
                    // With a valid default card the flow goes straight to the station search.
                    await GetData();
                }

            }
            // A dropped default card leads to the card list below, as having none does.
            if (UserSettings.DefaultTNDpayCard == 0)
            {
                // Only unlocked cards are counted and offered in the list.
                var count = cardsFromDB.Where(x => x.isLocked == false).Count();
                if (count <= 0)
                {
                    if (count == 0)
                    {
                        NoCard = true;
                        NoDefaultCard = true;
                        return;
                    }
                }
                else
                {
                    // A new collection is assigned so that the binding picks up the whole list at
                    // once.
                    ObservableCollection<Card> cards = new();
                    foreach (var item in cardsFromDB.Where(x => x.isLocked == false))
                    {
                        cards.Add(item);
                    }
                    ListOfCards = cards;
                    NoCard = false;
                    NoDefaultCard = true;
                    return;
                }
            }

            // Reached after the default-card path, where GetData has already run.
            IsLoading = false;
        }

        private async Task GetData()
        {
            // Prüfe ob Handy für TNDpay am Ausweis registriert ist.
            if (await CheckIfCardIsValid() == false)
            {
                //Karte ist nicht validen
                return;
            }

            IsLoading = true;
            try
            {
                // The location is read on the main thread; a denied permission is ignored, so
                // CurrentLocation keeps its earlier value, which is null on the first call.
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    var location = await Geolocation.GetLocationAsync();
                    return CurrentLocation = location;
                });

            }
            catch (PermissionException)
            {

            }
            catch (Exception ex)
            {
                await _logger.LogError(ex);
            }

            // Without a location no station search is made and only the no-station state is shown.
            if (CurrentLocation == null)
            {
                NoStation = true;
                IsLoading = false;
                return;
            }

            List<LANTALORStation> sites = new();
            // Searches with radius 50 around the location and sends the card number as ulong;
            // errors such as code 451 arrive through the static API event instead.
            var list = await _pay_API.GetStationsNearby(CurrentLocation, 50, ulong.Parse(SelectedCard.NumberToString));

            sites = list.ToList();

            if (sites.Count > 0)
            {
                // Only the three closest stations are kept. Example: distances 4, 1, 9, 2 and 7
                // give the stations at 1, 2 and 4.
                StationList = sites.OrderBy(x => x.distance).Take(3).ToList();

                foreach (var station in StationList)
                {
                    // A logo from the local site table is used when the site is stored there;
                    // otherwise the placeholder image from the CDN host is used.
                    var _SiteData = await _database.GetSiteByID(station.stationID);
                    if (_SiteData is not null)
                    {
                        station.LogoPath = _SiteData.LogoPath;
                    }
                    else
                    {
                        station.LogoPath = $"{Const.CDN_Host}/Images/Stations/placeholder.jpg";
                    }
                }

                CurrentView = new SelectStation();
                IsLoading = false;
                NoStation = false;
                NoConnectionToApi = false;
            }
            else
            {
                // No station in range gives the no-site view and leaves StationList as it was.
                NoStation = true;
                CurrentView = new NoSiteInRange();
                IsLoading = false;
            }
        }
        /// <summary>
        /// Checkt, ob die Karte TNDpay ist UND checkt die SecurityCode der selected Card
        /// und schaut ob die IMEI vorhanden ist sonst sollte sie gegensetzt werden.
        /// </summary>
        private async Task<bool> CheckIfCardIsValid()
        {
            // The flag starts false on every check, and the status answer decides the result. With
            // no stored identifier, this phone's local identifier is written and the flag is set.
            // With a matching identifier true is returned without setting the flag. A different
            // identifier, a locked card or a null status ends in the card error view.
            SelectedCard.TNDpayIsEnable = false;
            // Prüfen ob diese Karte schon eine IMEI hat, z.B. für den anderen Ausweis, ohne IMEI wird eine erzugt.
            var cardStatus = await _pay_API.GetCardSecurityStatusAsync(SelectedCard.ID);

            if (cardStatus != null)
            {
                if (cardStatus.EndCustomerIsLocked == false)
                {
                    // Ist der Ausweis allgemein gesperrt?
                    if (cardStatus.CardIsLocked == false)
                    {
                        //Abfragen ob schon eine IMEI ist, wenn nicht wird eine neue eingefügt.
                        var LocalID = await _database.GetLocalIdentifier();
                        // Sollte ich keine ID im Ausweis liegen, dann wird eine hinein geschrieben.
                        if (string.IsNullOrWhiteSpace(cardStatus.IMEI))
                        {
                            // The card takes this phone's local identifier, which binds the card
                            // to it for later checks.
                            await _pay_API.AssignIMEIToCard(new AssignNewIMEIRequest()
                            {
                                IMEI = LocalID,
                                cardID = SelectedCard.ID,
                            });
                            TNDpayStatusText = "Dein Handy ist mit diesem Ausweis verknüpft, Du kannst TNDpay nutzen.";
                            SelectedCard.TNDpayIsEnable = true;
                            return true;
                        }
                        // Ist IMEI im ausweis identisch so ist TNDpay EIn
                        else if (cardStatus.IMEI == LocalID)
                        {
                            // Returns true here without changing TNDpayIsEnable, so the flag stays
                            // false for a matching identifier.
                            TNDpayStatusText = "Dein Handy ist mit diesem Ausweis verknüpft, Du kannst TNDpay nutzen.";
                            return true;
                        }
                        // Ist IMEI im Ausweis NICHT identisch so ist TNDpay AUS.
                        else if (cardStatus.IMEI != LocalID)
                        {
                            SelectedCard.TNDpayIsEnable = false;
                            TNDpayStatusText = "Ein anderes Handy ist mit diesem Ausweis verknüpft. Melde Dich bitte bei Deinem Kartenherausgeber.";
                        }
                    }
                    // Bei Ausweis gesperrt ist meldung gesperrt
                    else TNDpayStatusText = "Für diesen Ausweis ist TNDpay gesperrt. Melde Dich bitte bei Deinem Kartenherausgeber.";
                }
                // Sollte Endkunde Ausweis gesperrt haben ist TNDpay gesperrt.
                else TNDpayStatusText = "Für diesen Ausweis ist TNDpay gesperrt. Melde Dich bitte bei Deinem Kartenherausgeber.";
            }
            // Ist TNDpayIsEnable false, dann wird nur ein Fehler ausgegeben
            if (SelectedCard.TNDpayIsEnable == false)
            {
                // The error view shows the last status text and offers a refresh, which leads back
                // to PayTapped.
                CurrentView = new CardNotValidForTNDpay(TNDpayStatusText);
                IsLoading = false;
                return false;
            }
            return true;
        }

        private bool CheckRequirdFields()
        {
            // Mileage is required only when the card demands it, the PIN only for Tokheim
            // terminals, and extra information only when the card flag is set.
            if (SelectedCard.needMileage && string.IsNullOrWhiteSpace(Mileage))
            {
                return false;
            }
            if (NeedPin)
            {
                // A PIN shorter than four characters fails, for example "123"; the length check
                // counts characters and does not check for digits.
                if (string.IsNullOrWhiteSpace(GivenPin) || GivenPin.Length < 4)
                {
                    return false;
                }
            }
            if (NeedAdditionalInfo && string.IsNullOrWhiteSpace(AdditionalInformation))
            {
                return false;
            }

            return true;
        }

        private async Task GetTransactionData()
        {
            // Each round shows the previous state, asks for the new one and waits two seconds,
            // until the status code reaches 5 or more.
            int counter = 0;
            var result = new TransactionState();
            while (result.statusCode < 5)
            {
                counter++;
                await SetStatus(result);
                result = await _pay_API.GetStatusForTransaction(TransactionID);
                System.Threading.Thread.Sleep(2000);
                // After 100 rounds of about two seconds, that is roughly 200 seconds, the process
                // is shown as cancelled; the pending settings stay as they are.
                if (counter == 100)
                {
                    // EarlyExit nach 200 Sekunden
                    StatusImage = "cancel.png";
                    CurrentState.statusCode = 6;
                    Status = "Tankvorgang abgebrochen, der Server reagiert nicht.";
                    ShowCancelTransactionButton = false;
                    onTransactionFinish?.Invoke();
                    return;
                }
            }
            await SetStatus(result);
            // Codes 5 and 10 count as finished and clear the pending settings; any other code of 5
            // or more is handled as an error below.
            if (result.statusCode == 5 || result.statusCode == 10)
            {
                // Abschluss des Tankvorgangs

                // PendingTransaction Einstellungen für Fortführung auf false setzen.
                UserSettings.PendingTransaction = false;
                UserSettings.PendingTransactionID = "";

                //Tankvorgang wurde vom Server mit 0€ und OK Status abgeschlossen
                if (result.amount == 0)
                {
                    StatusImage = "cancel.png";
                    CurrentState.statusCode = 6;
                    Status = "Tankvorgang mit 0,00 € abgeschlossen";
                    ShowCancelTransactionButton = false;
                    onTransactionFinish?.Invoke();
                    return;
                }
                else
                {
                    CurrentState = result;
                    // Set Status 5 Erfolgreich.
                    await Task.Run(() =>
                    {
                        StatusImage = "ok";
                        Status = "Tankvorgang abgeschlossen";
                        System.Threading.Thread.Sleep(2000);
                        onTransactionSuccessfull?.Invoke();
                    });
                }
            }
            else
            {
                // Set Status 6 auftretende Fehler werden hier behandelt.
                CurrentState = result;
                await Task.Run(() =>
                {
                    // Known error codes replace the text set by SetStatus; any other code keeps
                    // the generic "Fehler" text with its number from SetStatus.
                    switch (CurrentState.errorCode)
                    {
                        case 106:
                            Status = "Tankvorgang vom System abgebrochen\n\n"
                                     + "(PIN wurde mehrmals falsch eingegeben)";
                            break;
                        case 110:
                            Status = "Tankvorgang vom System abgebrochen\n\n"
                                     + "(Keine ausreichende Deckung)";
                            break;
                        case 111:
                            Status = "Tankvorgang vom System abgebrochen\n\n"
                                     + "(Karte nicht vorhanden, oder gesperrt)";
                            break;
                        case 181:
                            Status = "Tankvorgang vom System abgebrochen\n\n"
                                     + "(Karte ist gesperrt)";
                            break;
                        case 10002:
                            Status = "Tankvorgang vom System abgebrochen\n\n"
                                     + "(Gewählte Zapfsäule wird gerade genutzt, bitte versuch es später nocheinmal)";
                            break;
                        case 10007:
                            Status = $"Tankvorgang vom System abgebrochen\n\n"
                                     + $"(Gewählte Zapfsäule momentan nicht verfügbar <{CurrentState.errorCode}>)";
                            break;
                        default:
                            break;
                    }
                });
            }
            // Raised after both the success and the error path, but not after the early returns
            // above.
            onTransactionFinish?.Invoke();
        }

        /// <summary>
        /// This is raised from a static event on LANTALORPay_API. Codes other than 450 and 451 get
        /// the generic server message.
        /// </summary>
        private void GetStationExceptionRecieved(string ErrorCode)
        {
            // Shows the API error panel and ends the loading state.
            NoConnectionToApi = true;
            IsLoading = false;
            ApiErrorMessage = ErrorCode switch
            {
                "450" => "Deine Ausweisnummer scheint nicht gültig zu sein\n" +
                                "Bitte setze Dich mit der Hotline in Verbindung.",
                "451" => "Der gewählte Radius ist zu groß",
                _ => "Bei der Kommunikation mit dem Server ist ein Problem aufgetreten\n" +
                                 " Bitte versuch es später noch einmal.",
            };
        }
        #endregion

        #region Transaction Status
        /// <summary>
        /// Set Status to know current pipeline of transaction.
        /// </summary>
        /// <param name="value">Transaction Status</param>
        /// <returns>Bool passing Status</returns>
        private Task<bool> SetStatus(TransactionState value)
        {
            // Statuses 3 and 4 use the nozzle icon when fueling and the charge point icon when
            // charging.
            string typeImage = "Icons/noozle.png";
            if (UserSettings.IsEmobility)
            {
                typeImage = "Icons/chargepoint.png";
            }
            CurrentState = value;

            // Maps the polled status code to an icon and a German text. Codes 1 and 2 are waiting
            // states, 3 is reserved, 4 is running, 5 and any code above 7 are finished, 6 is a
            // system abort and 7 a user abort; 0 leaves the display unchanged.
            switch (value.statusCode)
            {
                case 0:
                    break;
                case 1:
                    if (StatusImage != "Icons/waiting.gif")
                    {
                        StatusImage = "Icons/waiting.gif";
                    }
                    Status = "Einen Moment bitte";
                    break;
                case 2:

                    if (StatusImage != "Icons/waiting.gif")
                    {
                        StatusImage = "Icons/waiting.gif";
                    }
                    Status = "Initialisierung";
                    break;
                case 3:
                    if (StatusImage != typeImage)
                    {
                        StatusImage = typeImage;
                    }
                    Status = $"Säule ist reserviert, Vorgang kann gestartet werden";
                    break;
                case 4:
                    if (StatusImage != typeImage)
                    {
                        StatusImage = typeImage;
                    }
                    Status = "Vorgang läuft";
                    break;
                case 5:
                    StatusImage = "Icons/ok.png";
                    if (UserSettings.IsEmobility)
                    {
                        Status = $"Vorgang beendet.\n\n Wir wünschen weiterhin gute Fahrt!";
                    }
                    else
                    {
                        // Uses the amount of the state just assigned to CurrentState.
                        Status = $"Vorgang über {CurrentState.amount}€ abgeschlossen und Lieferschein erstellt.\n\n Wir wünschen weiterhin gute Fahrt!";
                    }
                    break;
                case 6:
                    StatusImage = "Icons/cancel.png";
                    Status = $"Vorgang vom System abgebrochen (Fehler {CurrentState.errorCode})";
                    break;
                case 7:
                    StatusImage = "Icons/cancel.png";
                    Status = $"Vorgang vom Benutzer abgebrochen";
                    break;
                default:
                    if (value.statusCode > 7)
                    {
                        StatusImage = "Icons/ok.png";
                        Status = $"Vorgang über {CurrentState.amount}€ abgeschlossen und Lieferschein erstellt.\n\n Wir wünschen weiterhin gute Fahrt!";
                    }
                    break;
            }

            // The cancel-transaction button shows only for codes 1 to 3; for example, code 4
            // (running) hides it again.
            if (value.statusCode > 0 && value.statusCode < 4)
            {
                ShowCancelTransactionButton = true;
            }
            else
            {
                ShowCancelTransactionButton = false;
            }

            // Always returns true; the result is only awaited and never checked.
            return Task.FromResult(true);
        }
        #endregion
    }
}
