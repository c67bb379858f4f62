// Stand-in for the NuGet package Microsoft.Maui.Controls.Maps (not served here); not the package itself.
// There is no map on screen: the Map keeps its pins, drawn elements and visible region, and the host
// raises clicks with SendMapClick / Pin.SendMarkerClick.
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Maps;

namespace Microsoft.Maui.Controls.Maps;

public class Map : View
{
    public static readonly BindableProperty IsShowingUserProperty =
        BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

    MapSpan? _visibleRegion;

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

    /// <summary>Shows the region at once (there is no camera to fly), raising PropertyChanged "VisibleRegion".</summary>
    public void MoveToRegion(MapSpan mapSpan)
    {
        ArgumentNullException.ThrowIfNull(mapSpan);
        VisibleRegion = mapSpan;
    }

    /// <summary>A tap on the map at <paramref name="location"/>: raises MapClicked. For the host.</summary>
    public void SendMapClick(Location location) => MapClicked?.Invoke(this, new MapClickedEventArgs(location));
}

public class MapClickedEventArgs : EventArgs
{
    public MapClickedEventArgs(Location location) => Location = location;

    public Location Location { get; }
}
