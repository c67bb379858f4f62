/*
 * Code-behind for a content view whose layout is defined in XAML.
 */
using TorroRel.ViewModels;

namespace TorroRel.Views.Templates.SiteInformation;

public partial class OpeningTimes_DifferentTimes : ContentView
{
	public OpeningTimes_DifferentTimes()
	{
		// Builds the controls declared in the paired XAML markup.
		InitializeComponent();
	}
}
