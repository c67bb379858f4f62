using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

#pragma warning disable

namespace TorroRel.Views.TNDpay
{
	[global::Microsoft.Maui.Controls.Xaml.XamlCompilationAttribute(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
	public partial class PrepareTNDpayPower : global::Microsoft.Maui.Controls.ContentView
	{
	}
}
