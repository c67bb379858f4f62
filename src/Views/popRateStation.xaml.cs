/*
 * Popup page that binds its XAML to the injected view model and passes a station id on to it.
 */
using Mopups.Pages;
using TorroRel.ViewModels;

namespace TorroRel.Views;

public partial class popRateStation : PopupPage
{
	private readonly popRateStation_VM _vm;
	public popRateStation(popRateStation_VM vm)
	{
		_vm = vm;
		InitializeComponent();
        BindingContext = _vm;
	}

	public void Setup(int stationId)
	{
		_vm.Setup(stationId);
	}
}
