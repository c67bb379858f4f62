/*
 * Popup page that loads its XAML layout and binds it to the view model passed to its constructor.
 */
using TorroRel.ViewModels;
using Mopups.Pages;

namespace TorroRel.Views;

public partial class popSelectType : PopupPage
{
	public popSelectType(popSelectType_VM vm)
	{
		InitializeComponent();
		BindingContext = vm;
	}
}
