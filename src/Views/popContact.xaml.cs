using Mopups.Pages;
using TorroRel.ViewModels;

namespace TorroRel.Views;

public partial class popContact : PopupPage
{
	private readonly Contact_VM _vm;

	public popContact(Contact_VM vm)
	{
		InitializeComponent();
		BindingContext = _vm = vm;
	}

	/// <summary>
	/// A card id above zero opens the form for the card operator, otherwise for app feedback.
	/// </summary>
	public void Setup(int cardID) => _vm.Setup(cardID);
}
