using TorroRel.ViewModels;

namespace TorroRel.Views;

public partial class popStationInfo : Mopups.Pages.PopupPage
{
    /// <summary>
    /// Parameterless constructor; the XAML layout supplies all content.
    /// </summary>
    public popStationInfo()
    {
        // Must run first so named XAML elements exist before use.
        InitializeComponent();
    }
}
