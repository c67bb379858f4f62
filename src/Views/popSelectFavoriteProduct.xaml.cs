/*
 * Popup page that binds its XAML to an injected view model, passes Setup calls to it, and on a tap
 * closes the top popup before playing a short scale bounce on the tapped control.
 */
using TorroRel.ViewModels;

namespace TorroRel.Views;

public partial class popSelectFavoriteProduct : Mopups.Pages.PopupPage
{
    popSelectFavoriteProduct_VM _vm;
	public popSelectFavoriteProduct(popSelectFavoriteProduct_VM vm)
	{
		_vm = vm;
		InitializeComponent();
		BindingContext = _vm;
    }

    public void Setup()
    {
		_vm.Setup();
    }

    private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        // Popping only when the stack holds a popup avoids calling PopAsync on an empty stack.
        if (Mopups.Services.MopupService.Instance.PopupStack.Count > 0)
            await Mopups.Services.MopupService.Instance.PopAsync();

        if (sender.GetType() == typeof(Button))
        {
            await ((Button)sender).ScaleTo(1.5, 80);
            await ((Button)sender).ScaleTo(1, 80);
        }
        else
        {
            await ((StackLayout)sender).ScaleTo(.7, 100);
            await ((StackLayout)sender).ScaleTo(1, 50);
        }
    }
}
