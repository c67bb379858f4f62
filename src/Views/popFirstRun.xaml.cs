/*
 * Popup page that binds its XAML to the view model passed into its constructor.
 */
using Mopups.Animations;
using Mopups.Pages;
using TorroRel.ViewModels;

namespace TorroRel.Views;

public partial class popFirstRun : PopupPage
{
	public popFirstRun(popFirstRun_VM vm)
	{
		InitializeComponent();
		BindingContext = vm;
    }
}
