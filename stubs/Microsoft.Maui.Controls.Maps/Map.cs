// Stand-in for the NuGet package Microsoft.Maui.Controls.Maps (not served here); not the package itself.
// There is no map on screen: the Map keeps its pins, drawn elements and visible region, and the host
// raises clicks with SendMapClick / Pin.SendMarkerClick. As on a phone, a move changes the visible
// region only after the camera's flight, once MoveToRegion has returned.
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Maps;

namespace Microsoft.Maui.Controls.Maps;

public class Map : View
{
    public static readonly BindableProperty IsShowingUserProperty =
        BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

    static readonly TimeSpan FlightTime = TimeSpan.FromMilliseconds(300);

    MapSpan? _visibleRegion;
    MapSpan? _flyingTo;

    public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();

    public IList<MapElement> MapElements { get; } = new ObservableCollection<MapElement>();

    public bool IsShowingUser
    {
        get => (bool)GetValue(IsShowingUserProperty);
        set => SetValue(IsShowingUserProperty, value);
    }

    /// <summary>The region shown; null until the first MoveToRegion.</summary>
    public MapSpan? VisibleRegion
    {
        get => _visibleRegion;
        private set
        {
            _visibleRegion = value;
            OnPropertyChanged(nameof(VisibleRegion));
        }
    }

    public event EventHandler<MapClickedEventArgs>? MapClicked;

    /// <summary>
    /// Flies to the region: after the flight, on the dispatcher, VisibleRegion changes and raises
    /// PropertyChanged "VisibleRegion". A later move cancels a flight that has not landed. A map not
    /// yet on screen has no camera and opens on the region at once.
    /// </summary>
    public void MoveToRegion(MapSpan mapSpan)
    {
        ArgumentNullException.ThrowIfNull(mapSpan);
        if (!IsLoaded)
        {
            VisibleRegion = mapSpan;
            return;
        }
        _flyingTo = mapSpan;
        Dispatcher.DispatchDelayed(FlightTime, () =>
        {
            if (_flyingTo == mapSpan) VisibleRegion = mapSpan;
        });
    }

    /// <summary>A tap on the map at <paramref name="location"/>: raises MapClicked. For the host.</summary>
    public void SendMapClick(Location location) => MapClicked?.Invoke(this, new MapClickedEventArgs(location));
}

public class MapClickedEventArgs : EventArgs
{
    public MapClickedEventArgs(Location location) => Location = location;

    public Location Location { get; }
}
