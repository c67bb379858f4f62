// Stand-in for the NuGet package Sharpnado.Tabs (not served here); not the package itself.
using Microsoft.Maui.Controls;

[assembly: XmlnsDefinition("http://sharpnado.com", "Sharpnado.Tabs")]

namespace Sharpnado.Tabs;

/// <summary>
/// A Grid whose children are stacked on one another; only the child at SelectedIndex is visible.
/// </summary>
public class ViewSwitcher : Grid
{
    public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
        nameof(SelectedIndex), typeof(int), typeof(ViewSwitcher), 0, BindingMode.TwoWay,
        propertyChanged: (b, _, _) => ((ViewSwitcher)b).ShowSelected());

    public int SelectedIndex
    {
        get => (int)GetValue(SelectedIndexProperty);
        set => SetValue(SelectedIndexProperty, value);
    }

    protected override void OnChildAdded(Element child)
    {
        base.OnChildAdded(child);
        ShowSelected();
    }

    protected override void OnChildRemoved(Element child, int oldLogicalIndex)
    {
        base.OnChildRemoved(child, oldLogicalIndex);
        ShowSelected();
    }

    void ShowSelected()
    {
        for (int i = 0; i < Children.Count; i++)
            if (Children[i] is VisualElement view)
                view.IsVisible = i == SelectedIndex;
    }
}
