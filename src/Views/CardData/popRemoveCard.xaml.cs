/*
 * Popup page whose injected view model is prepared for an ID by Setup, then bound.
 */
using Mopups.Pages;
using TorroRel.ViewModels.CardData;

namespace TorroRel.Views.CardData;

public partial class popRemoveCard : PopupPage
{
	private readonly popRemoveCard_VM _vm;
	public popRemoveCard(popRemoveCard_VM vm)
	{
		_vm = vm;
		InitializeComponent();
	}

    public void Setup( int ID)
    {
		_vm.Setup( ID);
        // Bound only after setup, so bindings first read the prepared state.
        BindingContext = _vm;
    }
}
