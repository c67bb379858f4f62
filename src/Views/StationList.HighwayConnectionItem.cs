/*
 * Each call builds a new horizontal row showing a motorway image, a fixed "A" prefix, the road
 * number and the distance in parentheses. The row fills in only once its binding context is set to
 * an object with HighwayConnection's property names.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using TorroRel.Models;

namespace TorroRel.Views;

public partial class StationList : Mopups.Pages.PopupPage
{
    // Row of a highway connection: motorway icon, road number and distance
    private static object BuildHighwayConnectionItem()
    {
        var layout = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.Start,
            Margin = new Thickness(0, 0, 10, 0)
        };

        var icon = new Image
        {
            Source = ImageSource.FromFile("autobahn"),
            HeightRequest = 14
        };
        layout.Children.Add(icon);

        var prefixLabel = new Label
        {
            VerticalOptions = LayoutOptions.Center,
            Text = "A"
        };
        layout.Children.Add(prefixLabel);

        var numberLabel = new Label
        {
            VerticalOptions = LayoutOptions.Center
        };
        // nameof ties the binding path to the model property, so renaming HighwayNumber updates
        // this path too.
        numberLabel.SetBinding(Label.TextProperty, nameof(HighwayConnection.HighwayNumber));
        layout.Children.Add(numberLabel);

        var distanceSpan = new Span();
        distanceSpan.SetBinding(Span.TextProperty, nameof(HighwayConnection.Distance));

        var formattedText = new FormattedString();
        // The brackets are plain, unbound spans around the bound middle span, so a Distance of 12
        // shows as (12).
        formattedText.Spans.Add(new Span { Text = "(" });
        formattedText.Spans.Add(distanceSpan);
        formattedText.Spans.Add(new Span { Text = ")" });

        var distanceLabel = new Label
        {
            VerticalOptions = LayoutOptions.Center,
            FormattedText = formattedText
        };
        layout.Children.Add(distanceLabel);

        return layout;
    }

}
