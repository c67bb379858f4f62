/*
 * Declares a private sealed helper class nested in the popStationInfo popup page, with an empty
 * public constructor.
 */
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls;
using Mopups.Pages;
using Mopups.Services;
using TorroRel.ViewModels;
using TorroRel.Models;
using Microsoft.Maui.Controls.Shapes;
using System.Net.Http;
using CommunityToolkit.Maui.Core;

namespace TorroRel.Views;

public partial class popStationInfo : PopupPage
{
	private sealed partial class StationInfoHelper
    {
        /// <summary>
        /// Takes no arguments and sets no state, so creating an instance does nothing.
        /// </summary>
        public StationInfoHelper()
        {
        }
    }
}
