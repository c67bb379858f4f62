using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Layouts;
using TorroRel.Api;

namespace TorroRel.Views.TNDpay;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PrepareTNDpayFuel : ContentView
{
	public PrepareTNDpayFuel()
	{
		// Builds the XAML element tree, so it must run before FindAndAddAllBindings.
		InitializeComponent();
        FindAndAddAllBindings();
    }
}
