/*
 * Handles the popup in which the user picks the app mode. Choosing "1" turns e-mobility off. Any
 * other value turns it on, clears the stored station and transaction settings, empties the
 * database and reloads data through the site service. In both cases the type is marked as set, the
 * static onReset listeners run and the popup closes, and outside e-mobility the first-run flow
 * follows.
 */
namespace TorroRel.ViewModels;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TorroRel.Data;
using TorroRel.Services.Interfaces;
using TorroRel.Views;

public partial class popSelectType_VM : ObservableObject
{
    IPopupController _popupController;
    readonly IDatabase _database;
    readonly ISiteService _siteService;

    public popSelectType_VM(IRepositoryFactory _repositoryFactory, IPopupController _messageService, ISiteService siteService)
    {
        _siteService = siteService;
        _popupController = _messageService;
        _database = _repositoryFactory.Database;
    }

    [ObservableProperty]
    bool isBusy;

    [RelayCommand]
    async Task ChangeType(string structure)
    {
        if(structure == "1")
        {
            UserSettings.IsEmobility = false;
        }
        else
        {
            UserSettings.IsEmobility = true;
            await Reset();
        }

        UserSettings.TypeIsSet = true;

        // IsBusy is set back only here, after Reset has finished, so it stays true for the whole
        // reload.
        IsBusy = false;

        onReset?.Invoke();
        await _popupController.PopLastPopup();

        if(UserSettings.IsEmobility == false)
        {
            await _popupController.GetFirstRun();
        }
    }

    public static Action onReset;

    async Task Reset()
    {
        IsBusy = true;
        UserSettings.LastStationUpdate = new DateTime(1980, 1, 1);
        UserSettings.PendingTransaction = false;
        UserSettings.PendingTransactionID = string.Empty;

        await _database.ResetDatabase();
        // The emptied tables are filled again with the charging catalogue and stations before
        // listeners redraw from them.
        await _siteService.CheckForServiceUpdates();
        await _siteService.CheckForUpdates();
    }
}
