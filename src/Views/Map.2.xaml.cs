namespace TorroRel.Views;

public partial class Map : ContentView
{
	public Map()
	{
		// Sets no BindingContext; the XAML bindings expect a Maps_VM instance.
		InitializeComponent();
	}
}
