using Microsoft.Maui.Controls.Xaml;

namespace TorroRel.Views;

using Mopups.Pages;

public partial class popStationInfo : PopupPage
{
    private sealed partial class ct
    {
        /// <summary>
        /// Empty constructor; only code inside popStationInfo can create a ct.
        /// </summary>
        public ct()
        {
        }
    }
}
