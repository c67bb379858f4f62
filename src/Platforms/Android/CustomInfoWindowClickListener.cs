/*
 * Forwards Google Maps info-window taps to the paired pin, found in the handler's Markers list.
 */
using Android.Gms.Maps;
using Android.Gms.Maps.Model;

namespace TorroRel.Platforms.Android;

class CustomInfoWindowClickListener : Java.Lang.Object, GoogleMap.IOnInfoWindowClickListener
{
    readonly CustomMapHandler handler;

    public CustomInfoWindowClickListener(CustomMapHandler mapHandler)
    {
        handler = mapHandler;
    }

    public void OnInfoWindowClick(Marker marker)
    {
        // Matches by marker Id, the same key that CustomMarkerClickHandler uses.
        var pin = handler.Markers.FirstOrDefault(x => x.Item2.Id == marker.Id).Item1;
        pin?.SendInfoWindowClick();
    }
}
