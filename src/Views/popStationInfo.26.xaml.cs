using Mopups.Pages;
using Newtonsoft.Json;
using TorroRel.Dto;
using TorroRel.Models;
using TorroRel.ViewModels;

namespace TorroRel.Views;

public partial class popStationInfo : PopupPage
{
    #region Constructors

    /// <summary>
    /// Parameterless constructor; creates the page with no station data assigned here.
    /// </summary>
    public popStationInfo()
    {
        // Must run first so XAML-defined controls exist before any later access.
        InitializeComponent();
    }

    #endregion
}
