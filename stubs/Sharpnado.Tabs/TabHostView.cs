// Stand-in for the NuGet package Sharpnado.Tabs (not served here); not the package itself.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Sharpnado.Tabs;

/// <summary>
/// The tab bar: a Grid with one equal column per tab item, in the order given. SelectedIndex counts
/// only the selectable tabs (BottomTabItem); a TabButton takes a column but no index. Tap a tab with
/// <see cref="TabItem.Tap"/>.
/// </summary>
public class TabHostView : Grid
{
    public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
        nameof(SelectedIndex), typeof(int), typeof(TabHostView), -1, BindingMode.TwoWay,
        propertyChanged: (b, _, _) => ((TabHostView)b).MarkSelected());

    public static readonly BindableProperty SegmentedOutlineColorProperty = BindableProperty.Create(
        nameof(SegmentedOutlineColor), typeof(Color), typeof(TabHostView), null);

    public int SelectedIndex
    {
        get => (int)GetValue(SelectedIndexProperty);
        set => SetValue(SelectedIndexProperty, value);
    }

    public Color? SegmentedOutlineColor
    {
        get => (Color?)GetValue(SegmentedOutlineColorProperty);
        set => SetValue(SegmentedOutlineColorProperty, value);
    }

    /// <summary>The tab items in order, TabButtons included.</summary>
    public IReadOnlyList<TabItem> Tabs => Children.OfType<TabItem>().ToList();

    /// <summary>The index SelectedIndex gives this tab, or -1 for a tab that cannot be selected.</summary>
    public int IndexOf(TabItem tab) =>
        tab.IsSelectable ? Tabs.Where(t => t.IsSelectable).ToList().IndexOf(tab) : -1;

    protected override void OnChildAdded(Element child)
    {
        base.OnChildAdded(child);
        if (child is BindableObject view)
        {
            ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            Grid.SetColumn(view, ColumnDefinitions.Count - 1);
        }
        MarkSelected();
    }

    void MarkSelected()
    {
        foreach (var tab in Tabs)
            tab.IsSelected = tab.IsSelectable && IndexOf(tab) == SelectedIndex;
    }
}
