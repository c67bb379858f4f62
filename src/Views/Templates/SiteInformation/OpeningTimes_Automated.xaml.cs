/*
 * Content view whose constructor does nothing beyond building its layout from its XAML markup.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
namespace TorroRel.Views.Templates.SiteInformation;
public partial class OpeningTimes_Automated : ContentView
{
	public OpeningTimes_Automated()
	{
		InitializeComponent();
	}
}
