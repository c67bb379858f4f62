/*
 * Popup page that gets its view model through the constructor; Setup passes an ID to it, then
 * binds the page to it.
 */
using Mopups.Animations;
using Mopups.Enums;
using Mopups.Pages;
using TorroRel.ViewModels.CardData;

namespace TorroRel.Views.CardData;

public partial class popDisableCard : PopupPage
{
    private readonly popDisableCard_VM _vm;
    
    public popDisableCard(popDisableCard_VM vm)
    {
        _vm = vm;
        InitializeComponent();
    }
    public void Setup(int ID)
    {
        // The view model is set up before it becomes the BindingContext, so bindings first read
        // its state after setup.
        _vm.Setup(ID);
        this.BindingContext = _vm;
    }
}
