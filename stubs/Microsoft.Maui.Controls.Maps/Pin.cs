// Stand-in for the NuGet package Microsoft.Maui.Controls.Maps (not served here); not the package itself.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;

namespace Microsoft.Maui.Controls.Maps;

public enum PinType
{
    Generic,
    Place
}

public class Pin : Element
{
    public static readonly BindableProperty LabelProperty =
        BindableProperty.Create(nameof(Label), typeof(string), typeof(Pin), default(string));

    public static readonly BindableProperty AddressProperty =
        BindableProperty.Create(nameof(Address), typeof(string), typeof(Pin), default(string));

    public static readonly BindableProperty LocationProperty =
        BindableProperty.Create(nameof(Location), typeof(Location), typeof(Pin), default(Location));

    public static readonly BindableProperty TypeProperty =
        BindableProperty.Create(nameof(Type), typeof(PinType), typeof(Pin), PinType.Generic);

    public string? Label
    {
        get => (string?)GetValue(LabelProperty);
        set => SetValue(LabelProperty, value);
    }

    public string? Address
    {
        get => (string?)GetValue(AddressProperty);
        set => SetValue(AddressProperty, value);
    }

    public Location? Location
    {
        get => (Location?)GetValue(LocationProperty);
        set => SetValue(LocationProperty, value);
    }

    public PinType Type
    {
        get => (PinType)GetValue(TypeProperty);
        set => SetValue(TypeProperty, value);
    }

    public event EventHandler<PinClickedEventArgs>? MarkerClicked;

    public event EventHandler<PinClickedEventArgs>? InfoWindowClicked;

    /// <summary>A tap on the pin's marker: raises MarkerClicked and returns whether a handler asked to hide the info window.</summary>
    public bool SendMarkerClick()
    {
        var args = new PinClickedEventArgs();
        MarkerClicked?.Invoke(this, args);
        return args.HideInfoWindow;
    }

    /// <summary>A tap on the pin's info window: raises InfoWindowClicked and returns HideInfoWindow.</summary>
    public bool SendInfoWindowClick()
    {
        var args = new PinClickedEventArgs();
        InfoWindowClicked?.Invoke(this, args);
        return args.HideInfoWindow;
    }
}

public class PinClickedEventArgs : EventArgs
{
    public bool HideInfoWindow { get; set; }
}
