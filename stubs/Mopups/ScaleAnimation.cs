// Stand-in for the NuGet package Mopups (not served here); not the package itself.
using System.ComponentModel;
using System.Globalization;
using Microsoft.Maui;
using Mopups.Enums;
using Mopups.Interfaces;

namespace Mopups.Animations;

/// <summary>
/// Describes how a popup scales and moves in and out. Only the settings are kept: with no screen
/// there is nothing to animate. EasingIn/EasingOut take names like "SinOut" in XAML.
/// </summary>
public class ScaleAnimation : IPopupAnimation
{
    public MoveAnimationOptions PositionIn { get; set; }
    public MoveAnimationOptions PositionOut { get; set; }
    public double ScaleIn { get; set; } = 0.8;
    public double ScaleOut { get; set; } = 0.8;
    public uint DurationIn { get; set; } = 200;
    public uint DurationOut { get; set; } = 200;

    [TypeConverter(typeof(EasingNameConverter))]
    public Easing EasingIn { get; set; } = Easing.SinOut;

    [TypeConverter(typeof(EasingNameConverter))]
    public Easing EasingOut { get; set; } = Easing.SinIn;

    public bool HasBackgroundAnimation { get; set; } = true;
}

/// <summary>
/// Turns an easing name ("SinOut", "CubicIn", ...) into the Easing, using MAUI's own converter at
/// run time. Named on the properties because MAUI 10.0.100's XamlC stops with "Value cannot be
/// null. (Parameter 'type')" when it compiles Easing's own converter for an Easing set by name.
/// </summary>
public sealed class EasingNameConverter : TypeConverter
{
    static readonly Microsoft.Maui.Converters.EasingTypeConverter Maui = new();

    public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType) => sourceType == typeof(string);

    public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value) =>
        Maui.ConvertFrom(context, culture, value);
}
