/*
 * Code-behind for a profile view that builds its XAML controls and binds them to a caller-supplied
 * view model.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using TorroRel.ViewModels.CardData;
using Microsoft.Maui.Controls.Shapes;

namespace TorroRel.Views;

[Microsoft.Maui.Controls.Xaml.XamlCompilation(Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
public partial class UserProfile : ContentView
{
	public UserProfile(UserProfile_VM vm)
	{
		InitializeComponent();
		// Set after the controls exist, so XAML bindings resolve against vm.
		this.BindingContext = vm;
	}
}
