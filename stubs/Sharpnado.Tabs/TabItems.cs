// Stand-in for the NuGet package Sharpnado.Tabs (not served here); not the package itself.
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Sharpnado.Tabs;

/// <summary>A tab in a TabHostView.</summary>
public abstract class TabItem : ContentView
{
    public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(
        nameof(IsSelected), typeof(bool), typeof(TabItem), false);

    public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(
        nameof(IconImageSource), typeof(ImageSource), typeof(TabItem), null);

    public bool IsSelected
    {
        get => (bool)GetValue(IsSelectedProperty);
        set => SetValue(IsSelectedProperty, value);
    }

    public ImageSource? IconImageSource
    {
        get => (ImageSource?)GetValue(IconImageSourceProperty);
        set => SetValue(IconImageSourceProperty, value);
    }

    /// <summary>Whether tapping it selects it (and it counts in TabHostView.SelectedIndex).</summary>
    public abstract bool IsSelectable { get; }

    /// <summary>What a finger on the tab does. The host calls this: there is no touch screen.</summary>
    public abstract void Tap();
}

/// <summary>A selectable tab: icon, optional label and an optional badge.</summary>
public class BottomTabItem : TabItem
{
    public static readonly BindableProperty IconSizeProperty = BindableProperty.Create(
        nameof(IconSize), typeof(double), typeof(BottomTabItem), 30.0);

    /// <summary>
    /// Only stored in this stub: no view reads this colour or SelectedTabColor, and IsSelected
    /// changes nothing on screen. In Sharpnado.Tabs the tab colours its icon with these two colours
    /// according to whether it is selected.
    /// </summary>
    public static readonly BindableProperty UnselectedIconColorProperty = BindableProperty.Create(
        nameof(UnselectedIconColor), typeof(Color), typeof(BottomTabItem), null);

    public static readonly BindableProperty SelectedTabColorProperty = BindableProperty.Create(
        nameof(SelectedTabColor), typeof(Color), typeof(BottomTabItem), null);

    public static readonly BindableProperty IsTextVisibleProperty = BindableProperty.Create(
        nameof(IsTextVisible), typeof(bool), typeof(BottomTabItem), true);

    public static readonly BindableProperty LabelProperty = BindableProperty.Create(
        nameof(Label), typeof(string), typeof(BottomTabItem), null);

    public static readonly BindableProperty BadgeProperty = BindableProperty.Create(
        nameof(Badge), typeof(BadgeView), typeof(BottomTabItem), null,
        propertyChanged: (b, oldValue, newValue) => ((BottomTabItem)b).SwapBadge((BadgeView?)oldValue, (BadgeView?)newValue));

    readonly Grid _layout = new();

    public BottomTabItem()
    {
        var icon = new Image();
        icon.SetBinding(Image.SourceProperty, new Binding(nameof(IconImageSource), source: this));
        icon.SetBinding(HeightRequestProperty, new Binding(nameof(IconSize), source: this));
        icon.SetBinding(WidthRequestProperty, new Binding(nameof(IconSize), source: this));

        var label = new Microsoft.Maui.Controls.Label();
        label.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, new Binding(nameof(Label), source: this));
        label.SetBinding(IsVisibleProperty, new Binding(nameof(IsTextVisible), source: this));

        _layout.Add(icon);
        _layout.Add(label);
        Content = _layout;
    }

    public double IconSize
    {
        get => (double)GetValue(IconSizeProperty);
        set => SetValue(IconSizeProperty, value);
    }

    public Color? UnselectedIconColor
    {
        get => (Color?)GetValue(UnselectedIconColorProperty);
        set => SetValue(UnselectedIconColorProperty, value);
    }

    public Color? SelectedTabColor
    {
        get => (Color?)GetValue(SelectedTabColorProperty);
        set => SetValue(SelectedTabColorProperty, value);
    }

    public bool IsTextVisible
    {
        get => (bool)GetValue(IsTextVisibleProperty);
        set => SetValue(IsTextVisibleProperty, value);
    }

    public string? Label
    {
        get => (string?)GetValue(LabelProperty);
        set => SetValue(LabelProperty, value);
    }

    /// <summary>Shown over the tab; it takes the tab's BindingContext.</summary>
    public BadgeView? Badge
    {
        get => (BadgeView?)GetValue(BadgeProperty);
        set => SetValue(BadgeProperty, value);
    }

    public override bool IsSelectable => true;

    /// <summary>Selects this tab in its TabHostView.</summary>
    public override void Tap()
    {
        if (Parent is TabHostView host)
            host.SelectedIndex = host.IndexOf(this);
    }

    void SwapBadge(BadgeView? oldBadge, BadgeView? newBadge)
    {
        if (oldBadge is not null)
            _layout.Remove(oldBadge);
        if (newBadge is not null)
            _layout.Add(newBadge);
    }
}

/// <summary>A button in the tab bar: tapping runs TapCommand and selects nothing.</summary>
public class TabButton : TabItem
{
    public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(
        nameof(TapCommand), typeof(ICommand), typeof(TabButton), null);

    public TabButton()
    {
        var icon = new Image();
        icon.SetBinding(Image.SourceProperty, new Binding(nameof(IconImageSource), source: this));
        Content = icon;
    }

    public ICommand? TapCommand
    {
        get => (ICommand?)GetValue(TapCommandProperty);
        set => SetValue(TapCommandProperty, value);
    }

    public override bool IsSelectable => false;

    public override void Tap()
    {
        if (TapCommand?.CanExecute(null) == true)
            TapCommand.Execute(null);
    }
}

/// <summary>A label over a tab; hidden while Text is empty or "0".</summary>
public class BadgeView : Microsoft.Maui.Controls.Label
{
    public BadgeView() => UpdateVisibility();

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName == TextProperty.PropertyName)
            UpdateVisibility();
    }

    void UpdateVisibility() => IsVisible = !string.IsNullOrEmpty(Text) && Text != "0";
}
