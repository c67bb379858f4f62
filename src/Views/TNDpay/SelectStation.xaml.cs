namespace TorroRel.Views.TNDpay;

/// <summary>
/// The nearby TNDpay stations; it takes Pay_VM from the pay view it is shown in.
/// </summary>
public partial class SelectStation : ContentView
{
	public SelectStation()
	{
		InitializeComponent();
	}
}
