/*
 * Reusable content view whose constructor just builds its layout from the paired XAML markup.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
namespace TorroRel.Views.Templates.SiteInformation;
public partial class OpeningTimes_247Service : ContentView
{
	public OpeningTimes_247Service()
	{
		InitializeComponent();
	}
}
