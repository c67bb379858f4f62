/*
 * Declares a private sealed class nested in the popup page, holding no state.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls.Xaml;
using Mopups.Pages;
using System.Security.Cryptography;

namespace TorroRel.Views;

public partial class popStationInfo : PopupPage
{
	private sealed partial class EmptyTemplate2
	{
        /// <summary>
        /// Construction does no work and takes no arguments.
        /// </summary>
        public EmptyTemplate2()
        {
        }
	}
}
