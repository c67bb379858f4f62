/*
 * Mopups popup page whose XAML bindings read from the view model passed in.
 */
using Mopups.Pages;


namespace TorroRel.Views;

public partial class popRateApp : PopupPage
{
	#region Konstruktor
	public popRateApp(ViewModels.popRateApp_VM vm)
	{
		InitializeComponent();
		this.BindingContext = vm;
	}
    #endregion
}
