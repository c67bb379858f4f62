/*
 * A popup offering two choices: open the app's system settings page, or tap to set the
 * geolocation-forbidden user setting. Either choice then closes the top popup.
 */
using System;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Mopups.Animations;
using Mopups.Services;
using TorroRel.Data;

namespace TorroRel.Views;

public partial class popPermissionNeeded : Mopups.Pages.PopupPage
{
    public popPermissionNeeded()
    {
        InitializeComponent();
    }

    private async void Settings_Clicked(object sender, EventArgs e)
    {
        AppInfo.Current.ShowSettingsUI();

        // The count check means nothing is popped when no popup is on the stack.
        if (MopupService.Instance.PopupStack.Count > 0)
        {
            await MopupService.Instance.PopAsync(true);
        }
    }

    private async void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        // The flag is set before the popup closes, so it is stored even if closing fails.
        UserSettings.ForbiddenGeolocation = true;

        if (MopupService.Instance.PopupStack.Count > 0)
        {
            await MopupService.Instance.PopAsync(true);
        }
    }
}
