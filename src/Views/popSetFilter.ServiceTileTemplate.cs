/*
 * Builds the visual tree for one tile of a data template in the filter popup: a 70 by 70 bordered
 * box with an image above a caption. Each call creates a fresh set of controls, so each shown item
 * gets its own tile. Bindings without a source read from the item the tile shows, while the tap
 * command comes from the enclosing view model, which receives the tapped item.
 */
namespace TorroRel.Views;

using System.Collections.Generic;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

public partial class popSetFilter : global::Mopups.Pages.PopupPage {
    
    private sealed partial class ServiceTileTemplate {
        
        /// <summary>
        /// Creates every control first, then wires them up. The Border is returned as object
        /// without a parent, so placing it is left to whatever hosts the template.
        /// </summary>
        internal object LoadDataTemplate() {
            global::Microsoft.Maui.Controls.TapGestureRecognizer tapGestureRecognizer = new global::Microsoft.Maui.Controls.TapGestureRecognizer();
            global::Microsoft.Maui.Controls.Image image = new global::Microsoft.Maui.Controls.Image();
            global::Microsoft.Maui.Controls.Label label = new global::Microsoft.Maui.Controls.Label();
            global::Microsoft.Maui.Controls.Grid grid = new global::Microsoft.Maui.Controls.Grid();
            global::Microsoft.Maui.Controls.Border border = new global::Microsoft.Maui.Controls.Border();
            border.SetValue(global::Microsoft.Maui.Controls.Border.PaddingProperty, new global::Microsoft.Maui.Thickness(5, 5, 5, 5));
            border.SetValue(global::Microsoft.Maui.Controls.Border.StrokeProperty, global::Microsoft.Maui.Controls.Brush.LightGray);
            border.SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(2, 2, 2, 2));
            // These are size requests of 70 each. With 5 padding on each side, about 60 by 60 is
            // left for the grid, before the stroke.
            border.SetValue(global::Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, 70.0);
            border.SetValue(global::Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 70.0);
            // Row 0 is Star and row 1 is Auto. The label's row takes only the height its text
            // needs, and the image gets the rest.
            grid.SetValue(global::Microsoft.Maui.Controls.Grid.RowDefinitionsProperty, new global::Microsoft.Maui.Controls.RowDefinitionCollection(new global::Microsoft.Maui.Controls.RowDefinition[] {
                        new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Star),
                        new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto)}));
            grid.SetValue(global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, global::Microsoft.Maui.Graphics.Colors.Transparent);
            // The tile's own BindingContext is the item, so the command is looked up on the
            // nearest ancestor whose BindingContext is a popSetFilter_VM.
            global::Microsoft.Maui.Controls.RelativeBindingSource viewModelSource = new global::Microsoft.Maui.Controls.RelativeBindingSource(global::Microsoft.Maui.Controls.RelativeBindingSourceMode.FindAncestorBindingContext, typeof(global::TorroRel.ViewModels.popSetFilter_VM));
            tapGestureRecognizer.SetBinding(global::Microsoft.Maui.Controls.TapGestureRecognizer.CommandProperty, new global::Microsoft.Maui.Controls.Binding("SelectFilterItemCommand", source: viewModelSource));
            // The "." path passes the whole bound item, so the command learns which item was
            // tapped.
            tapGestureRecognizer.SetBinding(global::Microsoft.Maui.Controls.TapGestureRecognizer.CommandParameterProperty, new global::Microsoft.Maui.Controls.Binding("."));
            // The recognizer is on the grid, so taps on either the image or the label reach it.
            grid.GestureRecognizers.Add(tapGestureRecognizer);
            image.SetBinding(global::Microsoft.Maui.Controls.Image.SourceProperty, new global::Microsoft.Maui.Controls.Binding("IconPath"));
            image.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Fill);
            image.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Fill);
            grid.Children.Add(image);
            label.SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(1, 0, 1, 0));
            label.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, new global::Microsoft.Maui.Controls.Binding("Name"));
            label.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
            label.SetValue(global::Microsoft.Maui.Controls.Label.FontSizeProperty, 10.0);
            // Puts the caption in the Auto row; the image has no row set, so it stays in row 0.
            label.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 1);
            label.SetValue(global::Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, global::Microsoft.Maui.TextAlignment.Center);
            // Long names end in an ellipsis instead of wrapping, keeping the caption on one line
            // in the fixed-height tile.
            label.SetValue(global::Microsoft.Maui.Controls.Label.LineBreakModeProperty, global::Microsoft.Maui.LineBreakMode.TailTruncation);
            grid.Children.Add(label);
            border.SetValue(global::Microsoft.Maui.Controls.Border.ContentProperty, grid);
            return border;
        }
    }
}
