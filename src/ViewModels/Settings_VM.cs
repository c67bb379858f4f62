/*
 * Backs the settings screen, showing the favourite fuel, the search radius, fuel or e-mobility
 * mode, and whether an import is running. GetData copies these from UserSettings; it runs in the
 * background at construction and again after the favourite changes, after the first-launch type
 * choice, and after a reset. Reset clears the pending transaction state, resets the database,
 * starts the service and station updates, and then raises the static onReset. ChangeType switches
 * the mode and runs Reset only when the mode actually changes.
 */
using TorroRel.Services.Interfaces;
using TorroRel.Data;
using TorroRel.Helper;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Sentry;

namespace TorroRel.ViewModels;

public partial class Settings_VM : ObservableObject
{
    private readonly IDatabase _database;
    private readonly IPopupController _messageService;
    private readonly ISiteService _siteService;
    private readonly ICustomLogger _logger;

    public string VersionNumber { get { return VersionTracking.CurrentVersion; } }

    [ObservableProperty]
    private string favoriteFuel = string.Empty;

    [ObservableProperty]
    private bool importIsRunning;

    [ObservableProperty]
    private bool pendingImport;

    [ObservableProperty]
    private bool isBusy;

    [ObservableProperty]
    private int radius;

    [ObservableProperty]
    private bool isEmobility = UserSettings.IsEmobility;

    public Settings_VM(IRepositoryFactory _repositoryFactory, IPopupController messageService, ISiteService siteService, ICustomLogger logger)
    {
        _messageService = messageService;
        _siteService = siteService;
        _database = _repositoryFactory.Database;
        _logger = logger;

        // These handlers are attached to static events, so those events keep this instance
        // referenced for as long as they hold the handlers.
        popSelectFavoriteProduct_VM.FavoriteChanged += GetData;
        // The first-launch choice of fuel or charging changes the mode and the favourite.
        popSelectType_VM.onReset += () => { IsEmobility = UserSettings.IsEmobility; GetData(); };
        // The callbacks are assigned rather than added, so a later assignment replaces these
        // handlers.
        _siteService.onImportIsRunning = () =>
        {
            ImportIsRunning = true;
        };

        _siteService.onImportIsFinish = () =>
        {
            ImportIsRunning = false;
        };

        // Daten setzen beim ersten Start
        Task.Run(GetData);
    }

    [RelayCommand]
    private async Task SetFavoriteProduct() => await _messageService.GetSelectFavoritProduct();

    [RelayCommand]
    private void ChangeRadius(string direction)
    {
        // Any value other than "+" decreases the radius.
        if (direction == "+")
        {
            // The radius stays between 1 and 10: at 10, "+" leaves it at 10, and at 1, "-" leaves
            // it at 1. It is written back to UserSettings even when it did not change.
            if (Radius < 10) Radius++;
        }
        else
        {
            if (Radius > 1) Radius--;
        }

        UserSettings.DistanceFromRoute = Radius;
    }

    [RelayCommand]
    private async Task ShowImpressum() => await _messageService.GetImpressum();

    [RelayCommand]
    private async Task OpenContact() => await _messageService.GetCardContact(0);

    [RelayCommand]
    private async Task OpenDatenschutz()
    {
        await Launcher.OpenAsync("https://www.fuelservice.example/Datenschutz.html");
    } 

    [RelayCommand]
    private async Task GettingCostumer() => await _messageService.GetGettingCustomer();

    [RelayCommand]
    private async Task Reset()
    {
        await _logger.TrackEvent("Settings_Reset");

        IsBusy = true;

        // The last update time is set back to a fixed past value, and any pending transaction is
        // cleared before the database reset.
        UserSettings.LastStationUpdate = new DateTime(1980, 1, 1);
        UserSettings.PendingTransaction = false;
        UserSettings.PendingTransactionID = string.Empty;

        // If the database reset fails, IsBusy stays true and onReset is not raised.
        if (await _database.ResetDatabase())
        {
            await _siteService.CheckForServiceUpdates();
            // The station update is not awaited, so ImportIsRunning is set directly to show the
            // import right away.
            Task.Run(_siteService.CheckForUpdates).IgnoreAwait();

            ImportIsRunning = true;
            GetData();

            IsBusy = false;

            // Liste neu laden
            onReset?.Invoke();
        }
    }

    /// <summary>
    /// Static, so it is raised by whichever instance runs Reset.
    /// </summary>
    public static Action onReset;

    [RelayCommand]
    private async Task ChangeType(string structure)
    {
        // "1" selects fuel; any other value selects e-mobility. Choosing the current mode only
        // refreshes the Sentry tag.
        if (structure == "1")
        {
            // Kraftstoff
            if (UserSettings.IsEmobility)
            {
                UserSettings.IsEmobility = false;
                IsEmobility = false;
                await Reset();
            }
        }
        else
        {
            // eMobility
            if (!UserSettings.IsEmobility)
            {
                UserSettings.IsEmobility = true;
                IsEmobility = true;
                await Reset();
            }
        }

        SentrySdk.ConfigureScope(scope => { scope.SetTag("isEmobility", UserSettings.IsEmobility.ToString()); });
    }

    [RelayCommand]
    private async Task ResetDefaultCard()
    {
        UserSettings.DefaultTNDpayCard = 0;

        await Messages.DefaultCardReset();
    }

    private void GetData()
    {
        try
        {
            // If FavoriteProduct is null, the exception jumps to the catch before Radius is set,
            // so the radius keeps its old value.
            FavoriteFuel = UserSettings.FavoriteProduct.Name;
            Radius = UserSettings.DistanceFromRoute;

            if (string.IsNullOrWhiteSpace(FavoriteFuel))
            {
                FavoriteFuel = "Kein Favorit";
            }
        }
        catch (Exception)
        {
            FavoriteFuel = "Kein Favorit";
        }
    }
}
