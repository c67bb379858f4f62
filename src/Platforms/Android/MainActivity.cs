using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Mopups.Pages;
using Mopups.Services;

namespace TorroRel.Platforms.Android;

/// <summary>
/// The listed configuration changes do not recreate the activity, so the map and any open popups
/// stay in place.
/// </summary>
[Activity(Label = "LANTALOR", Theme = "@style/Maui.SplashTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
[Register("de.raldavo.MainActivity")]
public class MainActivity : MauiAppCompatActivity
{
    /// <summary>
    /// Back closes the top popup; with none open, the base handler goes back as usual.
    /// </summary>
    public override void OnBackPressed()
    {
        if (MopupService.Instance.PopupStack.Count > 0)
        {
            MopupService.Instance.PopAsync(true);
            return;
        }
        base.OnBackPressed();
    }
}
