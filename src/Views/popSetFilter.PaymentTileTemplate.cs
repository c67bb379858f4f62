/*
 * Builds the item template for the popup's filter list, where each item shows as a fixed 70x70
 * bordered tile with its IconPath image. Tapping a tile passes that tile's item to
 * SelectFilterItemCommand on the nearest ancestor binding context of type popSetFilter_VM.
 */
using Mopups.Pages;
using TorroRel.Models;
using TorroRel.ViewModels;

namespace TorroRel.Views;
public partial class popSetFilter : PopupPage {
    DataTemplate LoadPaymentTileTemplate() {
        // The factory runs once for each tile, so every tile gets its own border, recognizer and
        // image.
        return new DataTemplate(() => {
            var border = new Border {
                Padding=5,
                Stroke=Brush.LightGray,
                Margin = new Thickness(2),
                HeightRequest = 70,
                WidthRequest=70
            };

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.SetBinding(
                TapGestureRecognizer.CommandProperty, new Binding {
                    Source = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(popSetFilter_VM)),
                    Path = "SelectFilterItemCommand"
                });
            // The "." path makes the command parameter the tile's own data item.
            tapGestureRecognizer.SetBinding(
                TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            border.GestureRecognizers.Add(tapGestureRecognizer);

            var image = new Image();
            image.SetBinding(Image.SourceProperty, new Binding("IconPath"));
            // Both axes fill the tile.
            image.HorizontalOptions = image.VerticalOptions = LayoutOptions.Fill;
            image.Margin = 2;

            border.Content = image;
            return border;
        });
    }
}
