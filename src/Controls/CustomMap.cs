using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Maps;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using TorroRel.Data;
using TorroRel.Helper;
using TorroRel.Models.Sites;
using Microsoft.Maui.ApplicationModel;
using PermissionStatus = Microsoft.Maui.ApplicationModel.PermissionStatus;

namespace TorroRel.Controls;

public class CustomMap : Microsoft.Maui.Controls.Maps.Map
{
    public ObservableCollection<CustomPin> customPins { get; set; }
    public List<Location> Positions { get; set; }
    public List<Models.Sites.SiteInformation> stations { get; set; }

    public CustomMap()
    {
        // Started on a background thread without awaiting, so construction never blocks on the
        // permission prompt.
        Task.Run(CheckAndRequestLocationPermission);
        Positions = [];
        stations = [];
        customPins = [];
#if !ANDROID
        Platforms.Android.CustomMapHandler.Attach(this);
#endif

        // Opens centred on Germany with a 300 km radius.
        MoveToRegion(MapSpan.FromCenterAndRadius(new Location(51.418863, 10.206107), Distance.FromKilometers(300)));
    }

    public async Task<PermissionStatus> CheckAndRequestLocationPermission()
    {
#if ANDROID
        // Permission requests need a live activity, so this waits until one exists.
        await Platform.WaitForActivityAsync(CancellationToken.None);

        PermissionStatus status = await Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<Microsoft.Maui.ApplicationModel.Permissions.LocationWhenInUse>();
#else
        // Only Android asks for the permission; elsewhere the platform grants it.
        PermissionStatus status = PermissionStatus.Granted;
#endif

        if (status == PermissionStatus.Unknown || status == PermissionStatus.Denied)
        {
            // Only prompts when the user has not refused geolocation in the app settings.
            if (!UserSettings.ForbiddenGeolocation)
            {
                // The system prompt must be raised from the main thread.
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    status = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.LocationWhenInUse>();
                });
            }
        }

        return status;
    }

    public static Action onPinch;
}
