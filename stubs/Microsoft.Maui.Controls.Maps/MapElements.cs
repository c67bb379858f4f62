// Stand-in for the NuGet package Microsoft.Maui.Controls.Maps (not served here); not the package itself.
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls.Maps;

/// <summary>Something drawn on the map (lines, shapes).</summary>
public abstract class MapElement : Element
{
    public static readonly BindableProperty StrokeColorProperty =
        BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(MapElement), null);

    public static readonly BindableProperty StrokeWidthProperty =
        BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(MapElement), 5f);

    public Color? StrokeColor
    {
        get => (Color?)GetValue(StrokeColorProperty);
        set => SetValue(StrokeColorProperty, value);
    }

    public float StrokeWidth
    {
        get => (float)GetValue(StrokeWidthProperty);
        set => SetValue(StrokeWidthProperty, value);
    }
}

/// <summary>A line through the points of Geopath, in order.</summary>
public class Polyline : MapElement
{
    public IList<Location> Geopath { get; } = new ObservableCollection<Location>();
}
