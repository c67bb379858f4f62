/*
 * Builds a list cell in code: a gray, word-wrapping label bound to the item, stacked vertically
 * and wrapped in a ViewCell.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace TorroRel.Views;

public partial class Map : ContentView
{
    private sealed partial class TextItemCellTemplate
    {
        internal object LoadDataTemplate()
        {
            var label = new Label
            {
                FontSize = 18d,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Colors.Gray,
                Margin = new Thickness(0, 5, 0, 5)
            };
            // SelfPath binds to the binding context itself, so each item's own value becomes the
            // label text rather than one of its properties.
            label.SetBinding(Label.TextProperty, new Binding(Binding.SelfPath));

            var layout = new VerticalStackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                MinimumHeightRequest = 30d,
                HorizontalOptions = LayoutOptions.Fill
            };
            layout.Children.Add(label);

            // The layout is placed in a ViewCell and returned as a plain object.
            var cell = new ViewCell();
            cell.View = layout;
            return cell;
        }
    }
}
