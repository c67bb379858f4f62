using TorroRel.ViewModels;
using Mopups.Services;

namespace TorroRel.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class popStationInfo : Mopups.Pages.PopupPage
{
	/// <summary>
	/// The caller supplies the view model that the popup's bindings display.
	/// </summary>
	public popStationInfo(popStationInfo_VM Binding)
	{
		// Builds the XAML elements before the binding context is assigned.
		InitializeComponent();
		BindingContext = Binding;
	}
}
