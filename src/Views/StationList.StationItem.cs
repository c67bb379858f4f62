/*
 * Builds, in code, the view for one station entry of the StationList popup. The entry is a card
 * with logo, address, open state, distance, a right-hand status slot and three action buttons,
 * with an optional strip of highway connections beneath it. Plain bindings resolve against the
 * station object used as BindingContext. Page-wide flags, the favourite fuel name and the commands
 * are reached through a relative source that climbs to the ancestor whose BindingContext is
 * StationList_VM. FindResource supplies styles, converters and colours, and several elements share
 * one grid cell, each shown or hidden by its own visibility binding.
 */
using CommunityToolkit.Maui.Converters;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Mopups.Pages;
using TorroRel.ViewModels;

namespace TorroRel.Views;
 
public partial class StationList : PopupPage
{
    /// <summary>
    /// Looks the key up in the page's own Resources first, then in the application's resources. It
    /// returns null when neither has it or when Application.Current is null, because the
    /// null-conditional yields null and "== true" is then false.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        return Application.Current?.Resources.TryGetValue(key, out value) == true ? value : null;
    }

    /// <summary>
    /// Builds a fresh relative source that finds the nearest ancestor whose BindingContext is a
    /// StationList_VM. Bindings that use it can reach view-model members from inside an item whose
    /// own BindingContext is a single station.
    /// </summary>
    private static RelativeBindingSource FromStationList()
    {
        return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(StationList_VM));
    }

    /// <summary>
    /// Every call returns a new, independent tree. Only the highway template and the
    /// relative-source bindings tie it to other code.
    /// </summary>
    private View BuildStationItem()
    {
        // Row 0 holds the station card and row 1 the highway strip. Both rows are Auto, so the
        // entry's height follows its content.
        var root = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            },
            VerticalOptions = LayoutOptions.Start,
            HorizontalOptions = LayoutOptions.Fill,
            Margin = new Thickness(0, 5, 0, 5)
        };

        // Highway connections below the station card
        var highwayBorder = new Border
        {
            Padding = new Thickness(10, 5),
            Stroke = Brush.LightGray,
            Margin = new Thickness(0, -10, 0, 0),
            BackgroundColor = Colors.White,
            VerticalOptions = LayoutOptions.Start
        };
        // The negative top margin pulls this strip up under the card's bottom edge. It is added to
        // the grid before the card, so the card is drawn over the overlap.
        Grid.SetRow(highwayBorder, 1);
        // Hides the whole strip when the bound summary string equals the empty string.
        highwayBorder.Triggers.Add(new DataTrigger(typeof(Border))
        {
            Binding = new Binding("HighwayConnectionsString"),
            Value = "",
            Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
        });

        var highwayContent = new StackLayout();
        highwayContent.Children.Add(new Label { Text = "Entfernung zur Autobahn:" });

        var highwayScroll = new ScrollView { Orientation = ScrollOrientation.Horizontal };
        var highwayConnections = new StackLayout { Orientation = StackOrientation.Horizontal };
        // The bound collection is rendered as a horizontal row inside a horizontal ScrollView, so
        // long lists scroll sideways instead of widening the card. BuildHighwayConnectionItem is
        // called to create the view for each connection.
        highwayConnections.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("HighwayConnections"));
        BindableLayout.SetItemTemplate(highwayConnections, new DataTemplate(BuildHighwayConnectionItem));
        highwayScroll.Content = highwayConnections;
        highwayContent.Children.Add(highwayScroll);

        highwayBorder.Content = highwayContent;
        root.Children.Add(highwayBorder);

        // Station card
        var stationBorder = new Border
        {
            Padding = new Thickness(10),
            Stroke = Brush.LightGray,
            Margin = new Thickness(0, 5, 0, 5),
            BackgroundColor = Colors.White,
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetRow(stationBorder, 0);

        // The columns split the card as logo, address and status. The two star columns share the
        // width left after the Auto column 1:2; for example, 300 units with a 90-unit status
        // column leaves 210, giving 70 and 140. The last row is fixed at 40 for the buttons.
        var stationGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(new GridLength(40))
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(2, GridUnitType.Star)),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        // An implicit Label style scoped to this grid gives every label inside it black 15-point
        // text. Labels that set FontSize themselves, such as street or zipCity, keep their own
        // value.
        stationGrid.Resources.Add(new Style(typeof(Label))
        {
            Setters =
            {
                new Setter { Property = Label.TextColorProperty, Value = Colors.Black },
                new Setter { Property = Label.FontSizeProperty, Value = 15d }
            }
        });

        var logo = new Image { Aspect = Aspect.AspectFit };
        // The logo spans the first two rows of column 0, next to the address block.
        Grid.SetRowSpan(logo, 2);
        logo.SetBinding(Image.SourceProperty, new Binding("LogoPath"));
        stationGrid.Children.Add(logo);

        var address = new StackLayout { VerticalOptions = LayoutOptions.Start };
        Grid.SetColumn(address, 1);

        var name = new Label { FontFamily = "LatoBold", LineBreakMode = LineBreakMode.TailTruncation };
        name.SetBinding(Label.TextProperty, new Binding("Name"));
        address.Children.Add(name);

        var street = new Label
        {
            FontSize = 14,
            VerticalOptions = LayoutOptions.Center,
            LineBreakMode = LineBreakMode.TailTruncation
        };
        street.SetBinding(Label.TextProperty, new Binding("Street"));
        address.Children.Add(street);

        // Zip and city are separate spans joined by a literal space, so one missing value does not
        // hide the other.
        var zipSpan = new Span();
        zipSpan.SetBinding(Span.TextProperty, new Binding("Zip"));
        var citySpan = new Span();
        citySpan.SetBinding(Span.TextProperty, new Binding("City"));
        var zipCity = new Label
        {
            FontSize = 14,
            VerticalOptions = LayoutOptions.Start,
            LineBreakMode = LineBreakMode.TailTruncation,
            FormattedText = new FormattedString { Spans = { zipSpan, new Span { Text = " " }, citySpan } }
        };
        address.Children.Add(zipCity);

        stationGrid.Children.Add(address);

        // The default text and colour mean "open". The trigger below replaces both while IsOpen
        // matches "False", and they return to these defaults when the trigger stops matching.
        var openState = new Label
        {
            Text = "JETZT GEÖFFNET",
            TextColor = Colors.Green,
            FontAttributes = FontAttributes.Bold
        };
        Grid.SetRow(openState, 1);
        Grid.SetColumn(openState, 1);
        openState.Triggers.Add(new DataTrigger(typeof(Label))
        {
            Binding = new Binding("IsOpen"),
            Value = "False",
            Setters =
            {
                new Setter { Property = Label.TextProperty, Value = "GESCHLOSSEN" },
                new Setter { Property = Label.TextColorProperty, Value = Colors.Red }
            }
        });
        stationGrid.Children.Add(openState);

        var distanceSpan = new Span();
        distanceSpan.SetBinding(Span.TextProperty, new Binding("DistanceToUser"));
        // Shows the bound distance followed by a literal " km" unit span in the Auto column next
        // to the open state.
        var distance = new Label
        {
            HorizontalOptions = LayoutOptions.End,
            Margin = new Thickness(0, -5, 5, 0),
            VerticalOptions = LayoutOptions.End,
            FontSize = 14,
            FormattedText = new FormattedString { Spans = { distanceSpan, new Span { Text = " km" } } }
        };
        Grid.SetRow(distance, 1);
        Grid.SetColumn(distance, 2);
        // Hides the distance while DistanceToUser matches "0".
        distance.Triggers.Add(new DataTrigger(typeof(Label))
        {
            Binding = new Binding("DistanceToUser"),
            Value = "0",
            Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
        });
        stationGrid.Children.Add(distance);

        // Favourite fuel price
        var priceBorder = new Border
        {
            Style = (Style)FindResource("BaseFrame"),
            HorizontalOptions = LayoutOptions.Fill,
            Padding = new Thickness(0, 2, 0, 2),
            Margin = new Thickness(0, 5, 0, 0),
            BackgroundColor = Colors.LightGray,
            Stroke = Brush.Transparent
        };
        // Visibility follows the view model's ShowPrices flag, not the station.
        priceBorder.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowPrices", source: FromStationList()));
        Grid.SetRow(priceBorder, 0);
        Grid.SetColumn(priceBorder, 2);
        // The content comes from the dynamic resource "FrameWithPrice". That key is only added to
        // this border's Resources further down, and a dynamic resource picks up the value once the
        // key appears.
        priceBorder.SetDynamicResource(Border.ContentProperty, "FrameWithPrice");
        priceBorder.VerticalOptions = LayoutOptions.End;

        var withPriceStack = new VerticalStackLayout
        {
            HorizontalOptions = LayoutOptions.Center,
            Padding = new Thickness(5)
        };
        var priceRow = new HorizontalStackLayout();

        var price = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
            FontFamily = "LCD"
        };
        // Both price labels bind the same FavouritProductPrice value through two different
        // converters from the resources. The second label is smaller and aligned to the top of the
        // row.
        price.SetBinding(Label.TextProperty, new Binding("FavouritProductPrice", converter: (IValueConverter)FindResource("PriceConverter")));
        priceRow.Children.Add(price);

        var priceTenth = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            FontFamily = "LCD",
            VerticalOptions = LayoutOptions.Start
        };
        priceTenth.SetBinding(Label.TextProperty, new Binding("FavouritProductPrice", converter: (IValueConverter)FindResource("PriceConverterTenth")));
        priceRow.Children.Add(priceTenth);

        withPriceStack.Children.Add(priceRow);

        var fuelName = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            Margin = new Thickness(0, -5, 0, 0)
        };
        // The fuel name comes from the view model, so every card shows the same favourite fuel
        // label.
        fuelName.SetBinding(Label.TextProperty, new Binding("FavoriteFuelName", source: FromStationList()));
        withPriceStack.Children.Add(fuelName);

        // Wrapping the stack in a ContentView gives the dynamic resource set above its value.
        priceBorder.Resources.Add("FrameWithPrice", new ContentView { Content = withPriceStack });

        var withoutPriceGrid = new Grid
        {
            HorizontalOptions = LayoutOptions.Fill,
            Padding = new Thickness(5),
            MaximumWidthRequest = 70
        };
        withoutPriceGrid.Children.Add(new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            FontSize = 12,
            Text = "Kein Favorit"
        });
        priceBorder.Resources.Add("FrameWithoutPrice", new ContentView { Content = withoutPriceGrid });

        stationGrid.Children.Add(priceBorder);

        // No favourite price available
        var noFavouriteBorder = new Border
        {
            Style = (Style)FindResource("BaseFrame")
        };
        // This border occupies the same cell as priceBorder. Its visibility comes from the
        // station's own price through PriceToBoolConverter rather than from ShowPrices.
        noFavouriteBorder.SetBinding(VisualElement.IsVisibleProperty, new Binding("FavouritProductPrice", converter: (IValueConverter)FindResource("PriceToBoolConverter")));
        Grid.SetRow(noFavouriteBorder, 0);
        Grid.SetColumn(noFavouriteBorder, 2);
        noFavouriteBorder.HorizontalOptions = LayoutOptions.Fill;
        noFavouriteBorder.Padding = new Thickness(0, 2, 0, 2);
        noFavouriteBorder.Margin = new Thickness(0, 5, 0, 0);
        noFavouriteBorder.BackgroundColor = Colors.LightGray;
        noFavouriteBorder.Stroke = Brush.Transparent;
        // CenterAndExpand centres this border vertically in the cell, whereas the price border
        // sits at the end.
        noFavouriteBorder.VerticalOptions = LayoutOptions.CenterAndExpand;

        var noFavouriteGrid = new Grid
        {
            HorizontalOptions = LayoutOptions.Fill,
            Padding = new Thickness(5),
            MaximumWidthRequest = 70
        };
        noFavouriteGrid.Children.Add(new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            FontSize = 12,
            Text = "Kein Favorit"
        });
        noFavouriteBorder.Content = noFavouriteGrid;
        stationGrid.Children.Add(noFavouriteBorder);

        // Charging plug status
        var plugBorder = new Border
        {
            Padding = new Thickness(0, 2, 0, 2),
            Margin = new Thickness(0, 5, 0, 0),
            Stroke = Brush.Transparent,
            VerticalOptions = LayoutOptions.Start
        };
        // The plug status also shares row 0, column 2 and is shown according to the view model's
        // ShowPlugStatus flag.
        plugBorder.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowPlugStatus", source: FromStationList()));
        Grid.SetRow(plugBorder, 0);
        Grid.SetColumn(plugBorder, 2);
        plugBorder.Style = (Style)FindResource("BaseFrame");

        var plugStack = new StackLayout
        {
            Orientation = StackOrientation.Vertical,
            HorizontalOptions = LayoutOptions.Center,
            Padding = new Thickness(5),
            VerticalOptions = LayoutOptions.Center
        };

        // The fixed width keeps the bound plug image at a consistent size whatever the source
        // resolution.
        var plugImage = new Image { WidthRequest = 30 };
        plugImage.SetBinding(Image.SourceProperty, new Binding("PlugImageSource"));
        plugStack.Children.Add(plugImage);

        var plugStatus = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            Margin = new Thickness(0, -4, 0, 0)
        };
        plugStatus.SetBinding(Label.TextProperty, new Binding("EvseStatus"));
        plugStack.Children.Add(plugStatus);

        plugBorder.Content = plugStack;
        stationGrid.Children.Add(plugBorder);

        // Buttons
        var buttonGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        // Placed in the fixed 40-unit bottom row and spanning all three card columns, so the
        // buttons use the full card width.
        Grid.SetRow(buttonGrid, 2);
        Grid.SetColumnSpan(buttonGrid, 3);

        // The route button and the jump button take Auto width. The info button in the middle star
        // column fills whatever remains.
        var routeButton = new Button
        {
            Text = "ROUTE",
            HeightRequest = 30,
            BackgroundColor = (Color)FindResource("LANTALOR_Yellow"),
            Padding = new Thickness(10, -5),
            HorizontalOptions = LayoutOptions.Fill
        };
        Grid.SetColumn(routeButton, 0);
        // The command is taken from the view model, and the parameter binding "." passes the
        // station object itself, so the view model knows which entry was tapped.
        routeButton.SetBinding(Button.CommandProperty, new Binding("StartNavigationCommand", source: FromStationList()));
        routeButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
        buttonGrid.Children.Add(routeButton);

        var infoButton = new Button
        {
            Text = "STATIONSINFO",
            HeightRequest = 30,
            Margin = new Thickness(10, 0),
            BackgroundColor = (Color)FindResource("LANTALOR_Yellow"),
            Padding = new Thickness(10, -5),
            HorizontalOptions = LayoutOptions.Fill
        };
        Grid.SetColumn(infoButton, 1);
        // Same pattern as the route button: view-model command with the station as its parameter.
        infoButton.SetBinding(Button.CommandProperty, new Binding("ClickStationCommand", source: FromStationList()));
        infoButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
        buttonGrid.Children.Add(infoButton);

        var jumpButton = new ImageButton
        {
            Source = ImageSource.FromFile("jumper"),
            HeightRequest = 30,
            Padding = new Thickness(5),
            BackgroundColor = (Color)FindResource("LANTALOR_Yellow")
        };
        Grid.SetColumn(jumpButton, 2);
        // Also uses the view-model command with the station as parameter. The image is loaded by
        // file name through ImageSource.FromFile.
        jumpButton.SetBinding(ImageButton.CommandProperty, new Binding("JumpToCommand", source: FromStationList()));
        jumpButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
        buttonGrid.Children.Add(jumpButton);

        stationGrid.Children.Add(buttonGrid);

        stationBorder.Content = stationGrid;
        root.Children.Add(stationBorder);

        // The root carries no BindingContext of its own. It binds to whatever station object the
        // list or template assigns to it.
        return root;
    }
}
