using CommunityToolkit.Maui.Converters;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Platform;
using Mopups.Pages;
using TorroRel.Models;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;


namespace TorroRel.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class popStationInfo : PopupPage
{

    public popStationInfo()
    {
        // Builds the XAML-defined controls, so it must run before the station context is attached
        // below.
        InitializeComponent();

        // Uses the station selected when the popup is constructed.
        AddBindingContext<Station>(Global.currentStation);
    }
}
