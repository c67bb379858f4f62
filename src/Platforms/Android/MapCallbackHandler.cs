/*
 * Runs once the Google map is ready. It subscribes to camera-idle events, turns off the zoom
 * buttons, re-applies Pins through the handler and installs the marker and info-window listeners.
 * Each later camera stop reports the new centre to Maps_VM.onCameraIdle when the centre differs
 * from the last one reported.
 */
using Android.Gms.Maps;
using Microsoft.Maui.Maps;
using TorroRel.ViewModels;

namespace TorroRel.Platforms.Android;

class MapCallbackHandler : Java.Lang.Object, IOnMapReadyCallback
{
    double currentLat =0;
    double currentLng =0;
    readonly CustomMapHandler handler;

    public MapCallbackHandler(CustomMapHandler mapHandler)
    {
        handler = mapHandler;
    }

    public void OnMapReady(GoogleMap googleMap)
    {
        googleMap.CameraIdle += Map_CameraIdle;

        handler.Map.UiSettings.ZoomControlsEnabled = false;

        // Re-applies the Pins property through the handler's mapper now that the native map
        // exists.
        handler.UpdateValue(nameof(Microsoft.Maui.Controls.Maps.Map.Pins));
        handler.Map?.SetOnMarkerClickListener(new CustomMarkerClickHandler(handler));
        handler.Map?.SetOnInfoWindowClickListener(new CustomInfoWindowClickListener(handler));
    }

    private void Map_CameraIdle(object? sender, EventArgs e)
    {
        GoogleMap googleMap = (GoogleMap)sender!;
        if (googleMap.CameraPosition != null)
        {
            double lat = googleMap.CameraPosition.Target.Latitude;
            double lng = googleMap.CameraPosition.Target.Longitude;

            // Both coordinates must differ from the last report. A move that keeps either latitude
            // or longitude equal is not reported. Because both start at 0, the first position with
            // a nonzero latitude and longitude is reported.
            if (lat != currentLat && lng != currentLng) 
            { 
                Maps_VM.onCameraIdle?.Invoke(lat, lng);
                currentLat = lat;
                currentLng = lng;
            }
        }
    }
}
