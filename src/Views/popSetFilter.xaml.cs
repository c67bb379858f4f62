/*
 * Popup page bound to its injected view model: it wires load callbacks to three templates, reloads
 * the view model's data whenever the page appears, and plays a short press animation on tapped
 * buttons.
 */
using Mopups.Pages;
using System.Runtime.CompilerServices;
using TorroRel.ViewModels;

namespace TorroRel.Views;

public partial class popSetFilter : PopupPage
{
	private readonly popSetFilter_VM _vm;
	public popSetFilter(popSetFilter_VM vm)
	{
		_vm = vm;
		InitializeComponent();
        // Runs after InitializeComponent, which creates these named templates, and before
        // BindingContext is set.
        ButtonTemplate.LoadTemplate = CreateFilterItemButton;
        ImageButtonTemplateWithText.LoadTemplate = new ServiceTileTemplate().LoadDataTemplate;
        ImageButtonTemplate.LoadTemplate = LoadPaymentTileTemplate().LoadTemplate;
        BindingContext = _vm;
        Appearing += OnAppearing;
    }
    private void OnAppearing(object? sender, EventArgs e)
    {
        // Runs on every appearance, not only the first.
        _vm.GetData();
    }

	private async void ImageButton_Clicked(object sender, EventArgs e)
	{
        // Exact type comparison, so subclasses of Button or ImageButton are not animated.
        if (sender.GetType() == typeof(Button))
        {
            Button layout = (Button)sender;
            // Animate the scaling of the layout
            await layout.ScaleTo(0.8, 50);
            await layout.ScaleTo(1, 50);
        }

        if (sender.GetType() == typeof(ImageButton))
        {
            ImageButton layout = (ImageButton)sender;
            // Animate the scaling of the layout
            await layout.ScaleTo(0.8, 50);
            await layout.ScaleTo(1, 50);
        }
    }
}
