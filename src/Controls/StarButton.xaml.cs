/*
 * A favorite-star control whose image switches between the "favorit_red" and "favorit" sources
 * according to the bindable isSelected flag. Changing isSelected runs a property-changed callback
 * that swaps the icon at once. A tap plays a shrink-and-grow animation and reapplies the icon at
 * its midpoint. Command and CommandParameter are bindable for the hosting page.
 */
using System.Runtime.CompilerServices;
using System.Windows.Input;
using CommunityToolkit.Maui.Views;
using TorroRel.ViewModels;

namespace TorroRel.Controls;

public partial class StarButton : ContentView
{
    public static readonly BindableProperty IconSourceProperty =
        BindableProperty.Create(nameof(IconSource), typeof(string), typeof(Image), null, BindingMode.TwoWay);

    public string IconSource
    {
        get => (string)GetValue(IconSourceProperty);
        set => SetValue(IconSourceProperty, value);
    }

    /// <summary>
    /// OnIsSelectedChanged is registered as the change callback, so every new value updates the
    /// icon.
    /// </summary>
    public static readonly BindableProperty isSelectedProperty = BindableProperty.Create(nameof(isSelected),
        typeof(bool), typeof(Image), null, BindingMode.TwoWay, null, OnIsSelectedChanged, null, null);

    /// <summary>
    /// Routes the static callback to the instance method so subclasses can override the reaction.
    /// </summary>
    private static void OnIsSelectedChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((StarButton)bindable).OnIsSelectedChanged((bool)oldValue, (bool)newValue);
    }

    protected virtual void OnIsSelectedChanged(bool oldValue, bool newValue)
    {
        ChangeIcon(newValue);
    }

    public bool isSelected
    {
        get => (bool)GetValue(isSelectedProperty);
        set => SetValue(isSelectedProperty, value);
    }

    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CustomImageButton), null, BindingMode.TwoWay);

    public static readonly BindableProperty CommandParameterProperty =
        BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(CustomImageButton), null,
            BindingMode.TwoWay);

    /// <summary>
    /// Expose Command so it can be bound and passed on to the internal button
    /// </summary>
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

    public StarButton()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Shrinks the tapped image to 70% over 150 ms, sets the icon from the current isSelected, then
    /// grows it back over 150 ms. It does not toggle isSelected itself.
    /// </summary>
    private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        // The sender must be an Image, or the cast throws.
        var layout = (Image)sender;
        // Perform available animation
        await layout.ScaleTo(0.7, 150, Easing.SinIn);
        ChangeIcon(isSelected);
        await layout.ScaleTo(1, 150, Easing.SinOut);
    }

    /// <summary>
    /// The parameter shadows the property, so the passed value alone decides the icon.
    /// </summary>
    private void ChangeIcon(bool isSelected)
    {
        if (isSelected)
            image.Source = "favorit_red";
        else
            image.Source = "favorit";
    }
}
