using Microsoft.Extensions.DependencyInjection;
using CommunityToolkit.Maui.Views;
using SQLite;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using TorroRel.Helpers;
using TorroRel.Models.Auth;
using TorroRel.Models.Database;
using TorroRel.Models.Fuel;
using TorroRel.Models.Items;
using TorroRel.Models.Maps;
using TorroRel.Models.Transactions;
using TorroRel.Services.GottaGo;
using TorroRel.Services.LANTALOR;
using TorroRel.ViewModels;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Controls.Xaml;
using Map = Microsoft.Maui.Controls.Maps.Map;
using TorroRel.CustomControls;
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Core.Primitives;
using Location = Microsoft.Maui.Devices.Sensors.Location;
using Sentry;

namespace TorroRel.Views.TNDpay;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PrepareTNDpayPower : ContentView
{
    #region Location Tracking Fields

    private readonly object _locationLock = new();
    private Microsoft.Maui.Devices.Sensors.Location _lastLightLocation, _lastHeavyLocation;
    private readonly IJournalLoggingService _jouranLoging;
    private readonly IGoogleApiService _googleApiService;

    // How far we must move before we call the API again
    private double _lightLocationDistanceMeters = 10;
    private double _heavyLocationDistanceMeters = 50000;
    private static Models.Location.Location? _currentLocation;

    #endregion



    #region Initialization

    public PrepareTNDpayPower()
    {
        InitializeComponent();

        // Resolved from the app container rather than injected, because XAML creates this view
        // through its parameterless constructor.
        _jouranLoging = App.Container.GetRequiredService<IJournalLoggingService>();
        _googleApiService = App.Container.GetRequiredService<IGoogleApiService>();

        // Subscribe to pump collection changes
        Pay_VM.Pumps.CollectionChanged += OnPumpsCollectionChanged;
        Pay_VM.FuelPerPumpsTable.CollectionChanged += OnFuelPerPumpsCollectionChanged;

        // Not awaited: the constructor cannot await, so this load and the media load run side by
        // side. The media load may read Pay_VM.Pumps before the pumps have been pulled.
        LoadTableAsync();
        // Overwrites SelectedStation and SelectedPump with fresh defaults. Any earlier selection
        // is lost each time the view is built.
        LoadSelectedMakediaAsync();

        // Copies the toast text into ToastText on every Text change. Changes to other toast
        // properties are ignored.
        Toast.PropertyChanged += (s, e) =>
        {
            if (e.PropertyName == nameof(Toast.Text))
                ToastText = Toast.Text;
        };
        PopUpMapHelper.SetMap(Map);

        // Distance thresholds for location refresh: a light update after 10 m of movement, a heavy
        // one after 50 000 m.
        StartLightLocationUpdatesIfNeeded();
    }

    #endregion

    #region Values

    public static Models.Location.Location CurrentLocation { get; set; }
    public static ObservableCollection<LANTALORStation> LantalorStations { get; set; } = [];

    #region Database Async

    #region Database Init
    /// <summary>
    /// Opens one connection for pump status, table creation and the pump pull, and closes it in the
    /// finally block, including after the early return when no connection is available.
    /// </summary>
    public async Task LoadTableAsync()
    {
        var dbHelper = new DatabaseHelper();
        try
        {
            var connection = dbHelper.GetConnection();

            if (connection == null)
            {
                await App.Container.GetRequiredService<IPopupService>()
                    .ShowAlertAsync(
                        "Connection Problem|Please re-open the room",
                        AlertType.Warning);
                return;
            }
            // async void, so this call is not awaited. The table read inside it can overlap with
            // CreateTableAsync and PullPumpsAsync on the same connection.
            UpdateStatuse(connection);

            // ImplicitPK and ImplicitIndex let sqlite-net infer the key and indexes from property
            // names. The call does nothing harmful if the table already exists.
            _ = await connection.CreateTableAsync<DB_Pump_Operations>(CreateFlags.ImplicitPK | CreateFlags.ImplicitIndex);

            await PullPumpsAsync();
        }
        finally
        {
            await dbHelper.CloseAsync();
        }
    }

    #endregion

    #region Handle Selected PUmp/Basket
    public static async Task<IEnumerable<DB_Fuel_Per_Pump>> GetFuelPerPumpAsync(int pumpId)
    {
        return await DbFuelPerPump.GetFuelsForPumpAsync(pumpId);
    }

    private async Task LoadSelectedMakediaAsync()
    {
        Pay_VM.SelectedStation = new LANTALORStation
        {
            stationType = MediaType.Type.LANTALOR_Fuel
        };
        // Replaced before fuels are queried, so the query below runs with this new pump's
        // pumpNumber, not one taken from Pay_VM.Pumps.
        Pay_VM.SelectedPump = new LANTALORPump(new Models.Log.SentryLogger());

        if (Pay_VM is null)
        {
            await App.Container.GetRequiredService<IPopupService>()
                .ShowAlertAsync(
                    "Loined|Wating to load...",
                    AlertType.Warning);
            return;
        }

        foreach (var item in Pay_VM.Pumps)
        {
            // A balance of -1 is kept as-is on that pump. Every other pump gets the driver's
            // wallet balance.
            item.walletBalance = item.walletBalance is -1 ? -1 : Pay_VM.SelectedDriver.wallet_balance;
            item.bunkerCapacity = Pay_VM.SelectedDriver.max_litres_per_rule;
        }

        var pump = Pay_VM.Pumps.FirstOrDefault();
        if (pump is not null)
        {
            // Stations are loaded for the first pump only and shared by the whole view, because
            // LantalorStations is static.
            var stationsForPump = await DbJournalOperations.GetStationsForPumpAsync(pump.pumpNumber);

            LantalorStations.Clear();
            foreach (var s in stationsForPump)
                LantalorStations.Add(s);
        }
        foreach (var pumx in Pay_VM.Pumps)
        {
            // Awaited one pump at a time, so the database is queried once per pump, in list order.
            pumx.immediatePump = await DbPumpOperations.IsImdediatePump(pumx.pumpNumber);
        }

        if (Pay_VM.FuelTable is not null) Pay_VM.FuelTable.Clear();
        if (Pay_VM.SpecialFuelTable is not null) Pay_VM.SpecialFuelTable.Clear();
        if (Pay_VM.FuelPerPumpsTable is not null) Pay_VM.FuelPerPumpsTable.Clear();

        var availableMedia = await DbFuelPerPump.GetAvailableFuelsAsync(Pay_VM.SelectedPump.pumpNumber);

        foreach (var media in availableMedia)
        {
            await Pay_VM.FuelPerPumpsTable.AddAsync(media);
        }

        // If the pump has no fuels, the selection defaults to an empty name and fuelStandardId 0.
        Pay_VM.SelectedPump.fuelClearText = Pay_VM.FuelPerPumpsTable.FirstOrDefault()?.Name ?? string.Empty;
        Pay_VM.SelectedPump.fuelStandardId = Pay_VM.FuelPerPumpsTable.FirstOrDefault()?.FuelStandardId ?? 0;

        var val = availableMedia.FirstOrDefault();
        // With no available fuel, litres keeps the value set by the new pump.
        if (val is not null)
            Pay_VM.SelectedPump.litres = val.UnitPrice;

        // Moves one sub-page forward even when no fuels were found.
        Pay_VM.NextSubPageIndex();
        OnPropertyChanged(nameof(Pay_VM.SelectedPump));

    }

    #region Handle Available Fuels
    public static async Task<List<DB_Available_Fuels>> LoadAvailableFuelsAsync()
    {
        var _dbHelper = new DatabaseHelper();

        try
        {
            var connection = _dbHelper.GetConnection();

            // ORDER BY name refers to a column that is not in the select list. sqlite-net maps
            // only the listed columns onto DB_Available_Fuels.
            var fuels = await connection.QueryAsync<DB_Available_Fuels>("""
            SELECT fuelId, fuelStandardId, fuelName, fuelCode, cost, unitPrice 
            FROM DB_Available_Fuels 
            ORDER BY name
            """);

            return fuels;
        }
        finally
        {
            await _dbHelper.CloseAsync();
        }
    }

    public static async Task<List<DB_Special_Services>> LoadSpecialServicesAsync()
    {
        var _dbHelper = new DatabaseHelper();

        try
        {
            var connection = _dbHelper.GetConnection();

            var services = await connection.QueryAsync<DB_Special_Services>("""
            SELECT specialId, serviceCode, serviceName, cost
            FROM DB_Special_Services 
            ORDER BY serviceName
            """);

            return services;
        }
        finally
        {
            await _dbHelper.CloseAsync();
        }
    }
    public Pay_VM Pay_VM
    {
        // The cast throws if BindingContext holds anything other than a Pay_VM. It returns null
        // while BindingContext is unset.
        get => (Pay_VM)BindingContext;
        set => BindingContext = value;
    }
    #endregion
    #endregion

    #endregion

    #region Pay Power Async

    private async Task PullPumpsAsync()
    {
        _ = LogResult(
                    logSeverity: LogSeverity.Info,
                    logType: LogType.BROWSER,
                    logTitle: $"Loading pumps data...",
                    logDescription: $"");

        // Pumps are fetched through the view model. An empty result shows an alert and skips the
        // fuel-frame read.
        await Pay_VM.GetPumpsAsync();

        if (Pay_VM.Pumps.Count is 0)
        {
            await App.Container.GetRequiredService<IPopupService>()
                .ShowAlertAsync(
                    "Pumps Error|No pumps available.",
                    AlertType.Warning);
            return;
        }

        _ = LogResult(
                    logSeverity: LogSeverity.Info,
                    logType: LogType.BROWSER,
                    logTitle: $"Rendering Pumps",
                    logDescription: $"");
        // Read Pumps
        _ = Pay_VM.GetFuelFrameList();
    }

    public async Task SelectPumpNumber(int pumpIndex)
    {

    }
    #endregion
    #endregion

    #region Helper Methods

    #region Helper Methods

    /// <summary>
    /// Both pump players start disabled. Only a row whose PumpNumber is "301" or "302" can enable
    /// one, so a pump without a row stays disabled with its default label. Errors are logged, never
    /// thrown, since the caller cannot await this method.
    /// </summary>
    public async void UpdateStatuse(SQLiteAsyncConnection db)
    {
        try
        {
            LANTALORMediaPlayer_Pump_1.IsEnabled = false;
            LANTALORMediaPlayer_Pump_2.IsEnabled = false;

            // This flag gates OnFuelSelected and OnSpecialSelected. Until this lookup completes it
            // keeps its previous value.
            Pay_VM.driverHasMobilePayment = await DbDriverOperations.DriverHasMobileTNDpayment(GlobalUserConstants.CurrentDriverSid);

            var pumps = await db.Table<DB_Pump_Operations>().ToListAsync();

            if (pumps is null) return;

            foreach (var item in pumps)
            {
                switch (item.PumpNumber)
                {
                    case "301":
                        LANTALORMediaPlayer_Pump_1.IsEnabled = item.Enabled;

                        // An enabled pump shows the translated "select pump" text with the
                        // highlight colour. A disabled one shows OFFLINE with the error colour.
                        Pump_1_Label.Text = item.Enabled ? ResXLoader.Translate("IDS_TXT_HOME_SELECT_PUMP") : "OFFLINE";
                        Pump_1_Label.TextColor = AppColourHelper.GetColor(
                            item.Enabled
                            ? AppColourHelper.KeyThemeHighlightColour
                            : AppColourHelper.KeyThemeErrorColour);
                        break;
                    case "302":
                        LANTALORMediaPlayer_Pump_2.IsEnabled = item.Enabled;

                        Pump_2_Label.Text = item.Enabled ? ResXLoader.Translate("IDS_TXT_HOME_SELECT_PUMP") : "OFFLINE";
                        Pump_2_Label.TextColor = AppColourHelper.GetColor(
                            item.Enabled
                            ? AppColourHelper.KeyThemeHighlightColour
                            : AppColourHelper.KeyThemeErrorColour);
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            _ = LogResult(
                    logSeverity: LogSeverity.Error,
                    logType: LogType.INTERNAL,
                    logTitle: $"UpdateStatuse Error: {ex.Message}",
                    logDescription: $"{ex}");
        }
    }


    private async void Map_MapClicked(object? sender, MapClickedEventArgs e)
    {
        Pay_VM.SelectedStation = new();

        // The pin moves to the tapped point before the popup opens, and the map is reset once the
        // popup closes.
        PopUpMapHelper.MovePinToGuestPosition(e.Location);
        var stationList = LANTALORStationPosition.ToStationList(Pay_VM.SelectedPump.pumpNumber);
        await ServiceProviderServiceExtensions.GetRequiredService<IPopupService>(App.Container)
                    .ShowAssessFuelOptionAtPopUpAsync(stationList, 2, stationList.FirstOrDefault() ?? new LANTALORStation());
        PopUpMapHelper.ResetMap();

        foreach (var item in LantalorStations)
            item.IsSelected = false;

        if (LantalorStations is null)
            return;

        // For an unknown or collectmoney brand, the selection falls back to the first loaded
        // station whose type matches the reset station's type.
        if(LANTALORStationPosition.nearestBrand == StationBrand.unknown ||
           LANTALORStationPosition.nearestBrand == StationBrand.collectmoney)
        {
            Pay_VM.SelectedStation = LantalorStations.FirstOrDefault(x =>
            x.stationType == Pay_VM.SelectedStation.stationType);

            // IndexOf returns -1 when the station is not in the list, and indexing with -1 throws.
            LantalorStations[LantalorStations.IndexOf(Pay_VM.SelectedStation)].IsSelected = true;

            Pay_VM.ToastText = LANTALORStationPosition.nearestBrand.ToString();
            Pay_VM.ToastWithTimeout($"", 2000);
            return;
        }

        Pay_VM.SelectedStation = new()
        {
            stationBrand = LANTALORStationPosition.nearestBrand.ToString(),
            stationBrand_en = LANTALORStationPosition.nearestBrand.ToString(),
            stationBrand_ar = LANTALORStationPosition.nearestBrand.ToString(),
            stationName = LANTALORStationPosition.nearestDestination,
            stationName_en = LANTALORStationPosition.nearestDestination,
            stationName_ar = LANTALORStationPosition.nearestDestination,
            stationType = MediaType.Type.LANTALOR_Fuel
        };

        // IndexOf compares with Equals. Whether this newly built station matches a list entry
        // depends on LANTALORStation's equality.
        LantalorStations[LantalorStations.IndexOf(Pay_VM.SelectedStation)].IsSelected = true;

        Pay_VM.ToastText = Pay_VM.SelectedStation.stationBrand;
        Pay_VM.ToastWithTimeout($"", 2000);
    }


    private async void OnFuelSelected(object sender, EventArgs e)
    {
        if (!Pay_VM.driverHasMobilePayment)
        {
            await ShowServiceNotAvailable();
            return;
        }

        if (sender is not Frame item || item.BindingContext is not DB_Fuel_Per_Pump selectedFuel)
            return;

        Pay_VM.SelectedPump.fuelStandardId = selectedFuel.FuelStandardId;
        Pay_VM.SelectedPump.fuelClearText = selectedFuel.Name;
        Pay_VM.SelectedPump.amount = 0;
        Pay_VM.SelectedPump.litres = 0;
        Pay_VM.SelectedPump.remainingBalance = Pay_VM.SelectedDriver.wallet_balance;

        // The limit and the default quantity both come from the driver's per-rule maximum, rounded
        // to 2 decimals.
        Pay_VM.SelectedPump.maximumFuelLimit = Math.Round(Pay_VM.SelectedDriver.max_litres_per_rule, 2);
        Pay_VM.SelectedPump.quantity = Math.Round(Pay_VM.SelectedDriver.max_litres_per_rule, 2);


        if (LANTALORStationPosition.nearestDestination.ToLower().Contains("petrol 87"))
        {
            Pay_VM.SelectedPump.maximumFuelLimit = Math.Round(Pay_VM.SelectedDriver.max_litres_per_rule, 2);
            // For a nearest destination containing "petrol 87" the default quantity is halved.
            // Example: a maximum of 60.00 gives a quantity of 30.00.
            Pay_VM.SelectedPump.quantity = Math.Round(Pay_VM.SelectedDriver.max_litres_per_rule, 2) / 2;

            // The quantity is capped at the limit so it never goes above it.
            if (Pay_VM.SelectedPump.maximumFuelLimit < Pay_VM.SelectedPump.quantity)
            {
                Pay_VM.SelectedPump.quantity = Pay_VM.SelectedPump.maximumFuelLimit;
            }
        }


        Pay_VM.SelectedPump.remainingBalance = Pay_VM.SelectedDriver.wallet_balance;
        // The map is rebound before the sub-page advances, so the station step shows this view's
        // map.
        PopUpMapHelper.SetMap(Map);

        Pay_VM.NextSubPageIndex();

        // Switch to SpecificStation now that a fuel has been selected
        Pay_VM.SelectedStationGroupType = StationGroupType.SpecificStation;
    }

    private async void OnSpecialSelected(object sender, EventArgs e)
    {
        if (!Pay_VM.driverHasMobilePayment)
        {
            await ShowServiceNotAvailable();
            return;
        }

        if (sender is not Frame item || item.BindingContext is not LANTALORStation selectedSpecial)
            return;

        Pay_VM.SelectedPump.goodsGroupClearText = selectedSpecial.stationName;
        Pay_VM.SelectedPump.goodsGroupCode = selectedSpecial.stationID;
        Pay_VM.SelectedPump.amount = 0;
        Pay_VM.SelectedPump.litres = 0;
        Pay_VM.SelectedPump.remainingBalance = Pay_VM.SelectedDriver.wallet_balance;

        _ = LogResult(
                       logSeverity: LogSeverity.Info,
                       logType: LogType.INTERNAL,
                       logTitle: $"Special Selected",
                       logDescription: $"Goods Group Clear Text{Pay_VM.SelectedStation.stationID}Goods Group Code {Pay_VM.SelectedPump.goodsGroupCode}");

        PopUpMapHelper.SetMap(Map);

        _ = LogResult(
                       logSeverity: LogSeverity.Info,
                       logType: LogType.INTERNAL,
                       logTitle: $"Map seted",
                       logDescription: $"");

        Pay_VM.NextSubPageIndex();

        // Switch to SpecificStation now that a special has been selected
        Pay_VM.SelectedStationGroupType = StationGroupType.SpecificStation;
    }

    #endregion

    /// <summary>
    /// Handles Pump Station
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void OnStationSelected(object sender, EventArgs e)
    {
        try
        {
            if (sender is not Frame item || item.BindingContext is not LANTALORStation selectedStation)
                return;

            foreach (var station in LantalorStations)
                station.IsSelected = false;
            selectedStation.IsSelected = true;

            Pay_VM.SelectedStation = selectedStation;

            Pay_VM.ToastText = Pay_VM.SelectedStation.stationBrand;

            _ = LogResult(
                       logSeverity: LogSeverity.Info,
                       logType: LogType.INTERNAL,
                       logTitle: $"Station Selected",
                       logDescription: $"Goods Group Clear Text{Pay_VM.SelectedStation.stationID}Goods Group Code {Pay_VM.SelectedPump.goodsGroupCode}");

            var cd = new ConfirmationDetails(Pay_VM.SelectedStation, Toast, Pay_VM);

            // Pre-transaction details are logged before the station options load, so the journal
            // holds the choice even if that loading fails.
            _jouranLoging.LogPretransactionDetails(cd);
            _ = LogResult(
                       logSeverity: LogSeverity.Info,
                       logType: LogType.INTERNAL,
                       logTitle: $"SelectStationCommand Cancelled", "TNDpower Select Station Command");

            CancellationTokenSource cancellationTokenSource;


            cancellationTokenSource = new();
            // The token source is never cancelled here, so the 3000 ms timeout is what ends this
            // toast.
            _ = Pay_VM.ToastWithTimeout($"Loading...", 3000, cancellationTokenSource);

            // The media type is set before the concurrent loads so that both read the chosen
            // station's type.
            Pay_VM.StationMediaModel.typeId = Pay_VM.SelectedStation.stationType;

            await Task.WhenAll(
                Pay_VM.LoadMobilesMOUvalueAsync(),
                Pay_VM.StationsOptions());
        }
        catch (OperationCanceledException)
        {
            _ = LogResult(
                       logSeverity: LogSeverity.Info,
                       logType: LogType.INTERNAL,
                       logTitle: $"SelectStationCommand Cancelled", "TNDpower Select Station Command");
        }
        catch (Exception ex)
        {
            // On failure the overlay is hidden so the page stays usable.
            Pay_VM.OverlayIsShown = false;
            _ = LogResult(
                       logSeverity: LogSeverity.Error,
                       logType: LogType.INTERNAL,
                       logTitle: $"SelectStationCommand Failed Data", $"{ex}");
        }
    }

    /// <summary>
    /// Handles the removal of a fuel per pump entry.
    /// </summary>
    /// <remarks>This method resets the selected pump and station and returns to the first sub-page.</remarks>
    /// <param name="sender">The source of the event, typically the object that triggered the removal action.</param>
    /// <param name="e">The event data.</param>
    private void OnRemoveFuel(object sender, EventArgs e)
    {
        // Get the fuel from the sender context
        if (sender is not BindableObject bindable || bindable.BindingContext is not DB_Fuel_Per_Pump fuel)
            return;

        // Remove by ID
        Pump.RemoveAll(x => x.FuelPerPumpId == fuel.FuelPerPumpId);
        Pay_VM.SelectedStation.stationName_en = string.Empty;
        Pay_VM.SelectedPump = new();
        // The reset pump gets pumpNumber "1" and the view returns to sub-page 1.
        Pay_VM.SelectedPump.pumpNumber = "1";

        CurrentSubPageIndex = 1;
    }

    #endregion
    #region LOG HANDLER

    /// <summary>
    /// Always adds a Sentry breadcrumb; a null description is stored as "". An alert popup follows
    /// only when the UnhandledJourney setting is on. Error and Critical use the error style, every
    /// other severity the success style.
    /// </summary>
    public static async Task LogResult(LogSeverity logSeverity, string logType, string logTitle, string? logDescription)
    {
        BreadcrumbHandler.AddBreadcrumb(
            message: logTitle,
            category: logType,
            data: new Dictionary<string, string> { ["Details"] = logDescription ?? "" },
            level: ToBreadcrumbLevel(logSeverity));

        if (qadirapp.Settings.Default.UnhandledJourney)
        {
            bool isError = logSeverity is LogSeverity.Error or LogSeverity.Critical;

            var result = isError
                ? await App.Container.GetRequiredService<IPopupService>()
                    .ShowAlertMessageAsync(logTitle, $"{logDescription}", AlertType.ErrorNoAction)
                : await App.Container.GetRequiredService<IPopupService>()
                    .ShowAlertMessageAsync(logTitle, $"{logDescription}", AlertType.SuccessNoAction);
            return;
        }
    }

    #endregion
}
