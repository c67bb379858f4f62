using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using TorroRel.Helper;

namespace TorroRel.Views.TNDpay
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PrepareTNDpayFuel : ContentView
	{
	}
}
