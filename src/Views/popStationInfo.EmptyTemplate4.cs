using Microsoft.Maui.Controls.Xaml;

namespace TorroRel.Views;

using Mopups.Pages;

public partial class popStationInfo : PopupPage
{
    private sealed partial class EmptyTemplate4
    {
        /// <summary>
        /// Empty constructor; only code inside popStationInfo can create an EmptyTemplate4.
        /// </summary>
        public EmptyTemplate4()
        {
        }
    }
}
