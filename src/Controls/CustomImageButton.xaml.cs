/*
 * Stores an icon source, a selected flag, a command and its parameter as bindable properties so
 * XAML can bind them, each read and written through a property wrapper. Tapping the image plays a
 * press animation that shrinks it and grows it back.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System;
using System.Windows.Input;
namespace TorroRel.Controls;

public partial class CustomImageButton
{
    public static readonly BindableProperty IconSourceProperty = BindableProperty.Create(
    nameof(IconSource), typeof(string), typeof(Image));

    public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(
        nameof(IsSelected), typeof(bool), typeof(CustomImageButton));

    public static readonly BindableProperty CommandProperty = BindableProperty.Create(
        nameof(Command), typeof(ICommand), typeof(CustomImageButton));

    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
        nameof(CommandParameter), typeof(object), typeof(CustomImageButton));

    public string IconSource
    {
        get => (string)GetValue(IconSourceProperty);
        set => SetValue(IconSourceProperty, value);
    }

    public bool IsSelected
    {
        get => (bool)GetValue(IsSelectedProperty);
        set => SetValue(IsSelectedProperty, value);
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    public CustomImageButton()
    {
        InitializeComponent();
    }

    private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        // The cast expects the gesture to sit on an Image; any other sender throws
        // InvalidCastException.
        var layout = (Microsoft.Maui.Controls.Image)sender;
        // Awaiting each step runs them in sequence: 150 ms down to 70% scale, then 150 ms back to
        // full size.
        await layout.ScaleTo(0.7, 150, Easing.SinIn);
        await layout.ScaleTo(1, 150, Easing.SinOut);
    }


}
