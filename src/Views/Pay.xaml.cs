using TorroRel.ViewModels;

namespace TorroRel.Views;

/// <summary>
/// The pay tab: card choice, then the view Pay_VM puts in CurrentView (stations, pump or charge
/// point, status).
/// </summary>
public partial class Pay : ContentView
{
	public Pay(Pay_VM vm)
	{
		InitializeComponent();
		BindingContext = vm;
	}
}
