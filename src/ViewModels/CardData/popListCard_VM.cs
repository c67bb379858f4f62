using System.Collections.ObjectModel;
using System.Text.Json;
using TorroRel.Models;
using TorroRel.Services.Driver;

namespace TorroRel.ViewModels.CardData;

public partial class popListCard_VM : PopupPageVM_Base
{
    #region attributes & const

    /// <summary>
    /// Interface for REST services.
    /// </summary>
    private readonly IRestService _restService;

    private readonly IPreferencesService _preferencesService;
    #endregion attributes & const

    #region properties
    [ObservableProperty]
    public ObservableCollection<Card> _listOfCards;
    #endregion properties

    #region constructor & destructor    
    
    public popListCard_VM(IRestService restService, IPreferencesService preferencesService)
    {
        this._restService = restService;
        this._preferencesService = preferencesService;

        // Trigger loading of data or setup commands
        Task.Run(async () => await LoadAsync());
    }

    private async Task LoadAsync()
    {
        try
        {
            // Replacing the whole collection raises a property change, so the bound list
            // refreshes.
            this.ListOfCards = new ObservableCollection<Card>(_preferencesService.GetCardsList());
        }
        catch (Exception ex)
        {
            Sentry.SentrySdk.CaptureException(ex);
            // The message is shown to the user; the full exception goes only to Sentry.
            await Toast.Make("Fehler beim Laden der Daten: " + ex.Message, CommunityToolkit.Maui.Core.ToastDuration.Long).Show();
        }
    }
    #endregion constructor & destructor

    #region commands

    [RelayCommand]
    private async Task Select(object card)
    {
        // A null card still closes the popup, passing null, so callers must handle no choice.
        if (card is not null)
            CloseCommand.Execute(card);
        else CloseCommand.Execute(null);
    }

    #endregion commands

}
