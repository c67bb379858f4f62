/*
 * Declares a private nested class with an empty constructor inside the popup page.
 */
using Microsoft.Maui.Controls.Xaml;
using Mopups.Pages;

namespace TorroRel.Views;

public partial class popStationInfo : PopupPage
{
    private sealed partial class EmptyTemplate1
    {
        public EmptyTemplate1()
        {
        }
    }
}
