/*
 * Popup page that binds its XAML to an injected view model and passes a given Id on to that view
 * model's Setup.
 */
using Mopups.Interfaces;
using Mopups.Pages;
using TorroRel.ViewModels.CardData;

namespace TorroRel.Views.CardData;

public partial class popRenameCard : PopupPage
{

    #region Member Variablen

    private readonly popRenameCard_VM _vm;

    #endregion Ende -> Member Variablen
    
    
    #region Konstruktoren

    public popRenameCard(popRenameCard_VM vm)
	{
        _vm = vm;
		InitializeComponent();
        BindingContext = _vm;
    }

    #endregion Ende -> Konstruktoren
 
    #region Methoden

    /// <summary>
    /// Being async void, this returns to the caller before the view model's Setup has finished.
    /// </summary>
    public async void Setup(int Id)
    {
        await _vm.Setup(Id);
    }
    #endregion Ende -> Methoden
}
