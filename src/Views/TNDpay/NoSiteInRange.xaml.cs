/*
 * Content view that only loads its XAML layout, with no other logic.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace TorroRel.Views.TNDpay;

public partial class NoSiteInRange : ContentView
{
	public NoSiteInRange()
	{
		InitializeComponent();
	}
}
