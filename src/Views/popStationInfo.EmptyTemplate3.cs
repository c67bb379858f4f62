/*
 * Declares a private sealed class nested inside the popup page, with a parameterless public
 * constructor that runs no code.
 */
using CommunityToolkit.Maui.Core.Platform;
using TorroRel.Services;
using Mopups.Pages;
using Mopups.Services;

namespace TorroRel.Views;

public partial class popStationInfo : PopupPage
{
    private sealed partial class EmptyTemplate3
    {
        public EmptyTemplate3()
        {
        }
    }
}
