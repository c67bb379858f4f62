using Mopups.Pages;
using TorroRel.Models.ApiResponses.Helper;
using TorroRel.ViewModels;

namespace TorroRel.Views;

public partial class popUpdateAvailable : PopupPage
{
	private readonly Update_VM _vm;

	public popUpdateAvailable(Update_VM vm)
	{
		InitializeComponent();
		BindingContext = _vm = vm;
	}

	public void Setup(AppVersion version) => _vm.Setup(version);
}
