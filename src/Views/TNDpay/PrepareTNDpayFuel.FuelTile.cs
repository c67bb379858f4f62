/*
 * Builds, in code, the view for one fuel tile and binds it to the properties of a fuel item in its
 * binding context: name, lastKnownPrice, lastPriceUpdate, isValid and fuelID. A tap runs
 * SelectFuelCommand, taken from the nearest ancestor binding context of type Pay_VM, and passes
 * the item's fuelID. The tile stacks the name, a price assembled from three spans and an update
 * time, then lays an overlay whose visibility follows isValid over them. Resources come from
 * FindStaticResource, which checks this view's dictionary before the application's.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using TorroRel.ViewModels;

namespace TorroRel.Views.TNDpay
{
    public partial class PrepareTNDpayFuel : ContentView
    {
        private View CreateFuelTile()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            // The command is looked up on an ancestor because the tile's own binding context is
            // the fuel item, while the command parameter below still binds to that item.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("SelectFuelCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(Pay_VM))));
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("fuelID"));

            var nameLabel = new Label();
            nameLabel.SetBinding(Label.TextProperty, new Binding("name"));
            // If the key is in neither resource dictionary, FindStaticResource returns null and
            // null is assigned as the background.
            nameLabel.SetValue(VisualElement.BackgroundColorProperty, FindStaticResource("LANTALOR_Yellow"));
            nameLabel.FontSize = 20;
            nameLabel.VerticalOptions = LayoutOptions.Center;
            nameLabel.HorizontalOptions = LayoutOptions.Fill;

            var priceLabel = new Label
            {
                FontSize = 18,
                HorizontalOptions = LayoutOptions.Center
            };
            // The trigger applies its setters while lastKnownPrice matches the value "0" and
            // reverts them once it no longer matches.
            var noPriceTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("lastKnownPrice"),
                Value = "0"
            };
            noPriceTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "Kein Preis übertragen" });
            // The value is written as a double literal to match the double type of
            // FontSizeProperty.
            noPriceTrigger.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 18.0 });
            priceLabel.Triggers.Add(noPriceTrigger);

            var priceSpan = new Span();
            // The PriceConverter cuts the price after two decimals, so 1.659 shows as "1.65".
            priceSpan.SetBinding(Span.TextProperty,
                new Binding("lastKnownPrice", converter: (IValueConverter)FindStaticResource("PriceConverter")));
            // This span binds the same lastKnownPrice through a different converter and uses a
            // smaller font (14 against the label's 18), so its text renders smaller right after
            // the first span.
            var priceTailSpan = new Span();
            priceTailSpan.SetBinding(Span.TextProperty,
                new Binding("lastKnownPrice", converter: (IValueConverter)FindStaticResource("SubstringConverter")));
            priceTailSpan.FontSize = 14;
            var currencySpan = new Span { Text = " €" };

            // Spans render in the order they are added: main price part, tail part, then the
            // currency sign.
            var formattedPrice = new FormattedString();
            formattedPrice.Spans.Add(priceSpan);
            formattedPrice.Spans.Add(priceTailSpan);
            formattedPrice.Spans.Add(currencySpan);
            priceLabel.FormattedText = formattedPrice;

            var updateLabel = new Label();
            // The pattern gives a two-digit day, month and year separated by dots, then 24-hour
            // hours and minutes.
            updateLabel.SetBinding(Label.TextProperty, new Binding("lastPriceUpdate", stringFormat: "{0:dd.MM.yy HH:mm}"));
            updateLabel.FontSize = 14;
            updateLabel.HorizontalOptions = LayoutOptions.Center;
            // The negative vertical margin pulls the label 5 units closer to its neighbours.
            updateLabel.Margin = new Thickness(0, -5);
            var noUpdateTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("lastKnownPrice"),
                Value = "0"
            };
            // The same "0" condition as the price trigger hides the timestamp when there is no
            // price.
            noUpdateTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            updateLabel.Triggers.Add(noUpdateTrigger);

            var stackLayout = new StackLayout();
            stackLayout.Children.Add(nameLabel);
            stackLayout.Children.Add(priceLabel);
            stackLayout.Children.Add(updateLabel);

            var invalidOverlay = new Border
            {
                BackgroundColor = Colors.White,
                Opacity = 0.8
            };
            invalidOverlay.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("isValid", converter: (IValueConverter)FindStaticResource("BoolConverter")));
            invalidOverlay.VerticalOptions = LayoutOptions.Fill;
            invalidOverlay.HorizontalOptions = LayoutOptions.Fill;
            // The negative margin lets the overlay extend 11 units past the grid cell on every
            // side.
            invalidOverlay.Margin = new Thickness(-11);

            var grid = new Grid();
            grid.Children.Add(stackLayout);
            // Both children share the single grid cell, and the overlay, added second, is drawn
            // above the stack.
            grid.Children.Add(invalidOverlay);

            var border = new Border
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                WidthRequest = 130,
                HeightRequest = 70,
                Margin = new Thickness(5)
            };
            // The recognizer is attached to the outer border, so a tap anywhere on the 130 by 70
            // tile triggers it.
            border.GestureRecognizers.Add(tapGestureRecognizer);
            border.Content = grid;
            return border;
        }

        private object FindStaticResource(string key)
        {
            // Checking local resources first lets this view's entries override application entries
            // with the same key.
            if (Resources.TryGetValue(key, out var value))
                return value;
            // If Application.Current is null, only the local dictionary is searched.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
