/*
 * Handles the OK button of this popup page by dismissing the topmost Mopups popup.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls.Xaml;
using Mopups.Pages;
using Mopups.Services;
using TorroRel.Models;
using TorroRel.ViewModels;

namespace TorroRel.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class popStationInfo : PopupPage
{
    private async void OKClicked(object sender, EventArgs e)
    {
        // Removes the topmost popup, which is this page only while no other popup sits above it.
        await MopupService.Instance.PopAsync();
    }
}
