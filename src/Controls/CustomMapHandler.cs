using System.Collections.Specialized;
using Microsoft.Maui.Controls.Maps;
#if ANDROID
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Microsoft.Maui.Maps;
using Microsoft.Maui.Maps.Handlers;
using TorroRel.Helper;
#endif

namespace TorroRel.Platforms.Android;

/// <summary>
/// The platform side of CustomMap. A tapped station marker is handed on through onSiteClicked
/// with the pin's label, which holds the station id.
/// </summary>
public partial class CustomMapHandler
#if ANDROID
    : MapHandler
#endif
{
    public static Action<string> onSiteClicked;
    public static Action onMapPinched;

#if ANDROID
    public static readonly IPropertyMapper<IMap, IMapHandler> CustomMapper =
        new PropertyMapper<IMap, IMapHandler>(Mapper) { [nameof(IMap.Pins)] = MapCustomPins };

    /// <summary>
    /// Each MAUI pin with the native marker drawn for it, so marker clicks find their pin.
    /// </summary>
    public List<(Pin, Marker)> Markers { get; } = new();

    public CustomMapHandler() : base(CustomMapper, CommandMapper)
    {
    }

    protected override void ConnectHandler(MapView platformView)
    {
        base.ConnectHandler(platformView);
        platformView.GetMapAsync(new MapCallbackHandler(this));
    }

    static void MapCustomPins(IMapHandler handler, IMap map)
    {
        if (handler is not CustomMapHandler mapHandler || mapHandler.Map is null)
            return;

        foreach (var (_, marker) in mapHandler.Markers)
            marker.Remove();
        mapHandler.Markers.Clear();

        foreach (var pin in map.Pins.OfType<Pin>())
        {
            var options = new MarkerOptions();
            options.SetPosition(new LatLng(pin.Location.Latitude, pin.Location.Longitude));
            options.SetTitle(pin is CustomPin customPin ? customPin.Name : pin.Label);
            mapHandler.Markers.Add((pin, mapHandler.Map.AddMarker(options)));
        }
    }
#else
    /// <summary>
    /// Without the Android map, a marker tap arrives as the pin's MarkerClicked event.
    /// </summary>
    public static void Attach(Microsoft.Maui.Controls.Maps.Map map)
    {
        ((INotifyCollectionChanged)map.Pins).CollectionChanged += (sender, e) =>
        {
            foreach (Pin pin in e.NewItems ?? Array.Empty<Pin>())
                pin.MarkerClicked += (tapped, args) => onSiteClicked?.Invoke(((Pin)tapped).Label);
        };
    }
#endif
}
