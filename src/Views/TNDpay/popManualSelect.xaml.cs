/*
 * Content page whose constructor only loads its compiled XAML layout, adding no state or behavior.
 */
using Mopups.Pages;
using Mopups.Services;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace TorroRel.Views.TNDpay;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class popManualSelect : ContentPage
{
	public popManualSelect()
	{
		InitializeComponent();
	}
}
