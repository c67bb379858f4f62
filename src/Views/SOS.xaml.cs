/*
 * Popup page that binds the injected view model and starts its setup.
 */
using Mopups.Pages;
using TorroRel.ViewModels;

namespace TorroRel.Views;

public partial class SOS : PopupPage
{
	public SOS(SOS_VM vm)
	{
		InitializeComponent();

        this.BindingContext = vm;

        // Not awaited, so setup may still be running when the popup appears.
        Task.Run(vm.Setup);
    }
}
