/*
 * Forwards Google Maps marker taps to the paired pin, found by marker Id, and then opens the info
 * window itself.
 */
using Android.Gms.Maps;
using Android.Gms.Maps.Model;

namespace TorroRel.Platforms.Android;

class CustomMarkerClickHandler : Java.Lang.Object, GoogleMap.IOnMarkerClickListener
{
    readonly CustomMapHandler handler;

    public CustomMarkerClickHandler(CustomMapHandler mapHandler)
    {
        handler = mapHandler;
    }

    public bool OnMarkerClick(Marker marker)
    {
        var pin = handler.Markers.FirstOrDefault(x => x.Item2.Id == marker.Id).Item1;
        pin?.SendMarkerClick();
        marker.ShowInfoWindow();
        // Returning true consumes the tap, so the map's default marker behaviour does not run.
        return true;
    }
}
