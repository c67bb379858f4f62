/*
 * Reusable MAUI content view whose code only loads its XAML-defined layout.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using TorroRel.ViewModels;

namespace TorroRel.Views.Templates.SiteInformation;

public partial class OpeningTimes_ShopDifferentTimes : ContentView
{
	public OpeningTimes_ShopDifferentTimes()
	{
		// Builds the controls declared in the paired XAML; without it the view renders empty.
		InitializeComponent ();
    }
}
