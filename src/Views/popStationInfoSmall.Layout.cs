/*
 * Builds the small station popup entirely in code and defines an SVG canvas control.
 * InitializeComponent sets a centred scale-in/out animation and registers styles, a shared
 * no-connection view and four price data templates in the page resources. It then builds a station
 * card bound to the view model: address, opening text, distance, a price cell, a loading spinner
 * and the route, info and waypoint buttons. SkiaSvgImage redraws its SVG whenever Source or either
 * requested size changes.
 */
using System.Diagnostics;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Mopups.Animations;
using Mopups.Enums;
using Mopups.Services;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using TorroRel.Controls;
using TorroRel.Helper;
using TorroRel.ViewModels;

namespace TorroRel.Views;

public partial class popStationInfoSmall : Mopups.Pages.PopupPage
{
    /// <summary>
    /// The same instance that is registered under "ProductTemplateSelector" in Resources.
    /// </summary>
    ProductTemplateSelector productTemplateSelector;
    /// <summary>
    /// Created empty inside priceBorder at row 0, column 2; no children are added here.
    /// </summary>
    Grid priceGrid;

    /// <summary>
    /// "NoConnectionTemplate" must be in Resources before the DataTrigger reads it, because the
    /// trigger replaces the whole card with that view while NoConnection is true. Card columns are
    /// fixed 100, star and auto. The logo takes the default cell at row 0, column 0. The spinner
    /// spans rows 0–1 of column 2 and covers the price cell while IsLoading is true. The distance
    /// label hides only when Distance equals the double 0. The waypoint button switches to a red
    /// "-" while IsWaypoint is true.
    /// </summary>
    private void InitializeComponent()
    {
        BackgroundInputTransparent = false;
        Animation = new ScaleAnimation
        {
            PositionIn = MoveAnimationOptions.Center,
            PositionOut = MoveAnimationOptions.Center,
            ScaleIn = 0.8,
            ScaleOut = 0.8,
            DurationIn = 150,
            DurationOut = 150,
            EasingIn = Easing.SinOut,
            EasingOut = Easing.SinIn,
            HasBackgroundAnimation = true
        };

        Resources.Add(new Style(typeof(Border))
        {
            BasedOn = (Style)Application.Current.Resources["BaseFrame"]
        });

        var noConnectionGrid = new Grid { HorizontalOptions = LayoutOptions.Fill };
        noConnectionGrid.Resources.Add(new Style(typeof(Label))
        {
            Setters =
            {
                new Setter { Property = Label.TextColorProperty, Value = Colors.Black },
                new Setter { Property = Label.FontSizeProperty, Value = 15d }
            }
        });
        var noConnectionStack = new StackLayout { VerticalOptions = LayoutOptions.Start };
        var noConnectionName = new Label
        {
            LineBreakMode = LineBreakMode.TailTruncation,
            FontFamily = "LatoBold"
        };
        noConnectionName.SetBinding(Label.TextProperty, "SelectedStation.Name");
        noConnectionStack.Children.Add(noConnectionName);
        var noConnectionStreet = new Label
        {
            FontSize = 14,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(0, -5, 0, -5)
        };
        noConnectionStreet.SetBinding(Label.TextProperty, "SelectedStation.Street");
        noConnectionStack.Children.Add(noConnectionStreet);
        var noConnectionCity = new Label
        {
            FontSize = 14,
            VerticalOptions = LayoutOptions.Start,
            LineBreakMode = LineBreakMode.TailTruncation,
            FormattedText = CreateZipCityText()
        };
        noConnectionStack.Children.Add(noConnectionCity);
        noConnectionGrid.Children.Add(noConnectionStack);
        Resources.Add("NoConnectionTemplate", new ContentView { Content = noConnectionGrid });

        Resources.Add("NoFavorit", new DataTemplate(LoadNoFavoritTemplate));
        Resources.Add("FuelNoPrice", new DataTemplate(LoadFuelNoPriceTemplate));
        Resources.Add("Fuels", new DataTemplate(LoadFuelsTemplate));
        Resources.Add("Plug", new DataTemplate(LoadPlugTemplate));
        productTemplateSelector = new ProductTemplateSelector();
        Resources.Add("ProductTemplateSelector", productTemplateSelector);
        Resources.Add("BoolConverter", new InverseBoolConverter());

        var pageGrid = new Grid
        {
            VerticalOptions = LayoutOptions.Center,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            },
            HorizontalOptions = LayoutOptions.Fill,
            Margin = new Thickness(0, 50, 0, 0)
        };

        var stationBorder = new Border
        {
            Padding = new Thickness(10),
            Stroke = Brush.LightGray,
            Margin = new Thickness(5),
            BackgroundColor = Colors.White,
            VerticalOptions = LayoutOptions.Center
        };
        var noConnectionTrigger = new DataTrigger(typeof(Border))
        {
            Binding = new Binding("NoConnection"),
            Value = true
        };
        noConnectionTrigger.Setters.Add(new Setter
        {
            Property = Border.ContentProperty,
            Value = Resources["NoConnectionTemplate"]
        });
        stationBorder.Triggers.Add(noConnectionTrigger);

        var stationGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(100)),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        stationGrid.Resources.Add(new Style(typeof(Label))
        {
            Setters =
            {
                new Setter { Property = Label.TextColorProperty, Value = Colors.Black },
                new Setter { Property = Label.FontSizeProperty, Value = 16d },
                new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.TailTruncation }
            }
        });
        stationGrid.Resources.Add(new Style(typeof(Button))
        {
            Setters =
            {
                new Setter { Property = VisualElement.HeightRequestProperty, Value = 30d },
                new Setter { Property = VisualElement.BackgroundColorProperty, Value = Application.Current.Resources["LANTALOR_Yellow"] },
                new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Fill },
                new Setter { Property = Button.TextColorProperty, Value = Colors.Black },
                new Setter { Property = View.MarginProperty, Value = new Thickness(0) },
                new Setter { Property = Button.PaddingProperty, Value = new Thickness(0, -5) }
            }
        });

        var logoImage = new Image
        {
            Aspect = Aspect.AspectFit,
            HorizontalOptions = LayoutOptions.Fill,
            Margin = new Thickness(0, 0, 10, 0)
        };
        logoImage.SetBinding(Image.SourceProperty, "SelectedStation.LogoPath");
        stationGrid.Children.Add(logoImage);

        var addressStack = new StackLayout { VerticalOptions = LayoutOptions.Center };
        Grid.SetRow(addressStack, 0);
        Grid.SetColumn(addressStack, 1);
        var nameLabel = new Label { FontFamily = "LatoBold" };
        nameLabel.SetBinding(Label.TextProperty, "SelectedStation.Name");
        addressStack.Children.Add(nameLabel);
        var streetLabel = new Label
        {
            VerticalOptions = LayoutOptions.Center,
            FontSize = 14
        };
        streetLabel.SetBinding(Label.TextProperty, "SelectedStation.Street");
        addressStack.Children.Add(streetLabel);
        var cityLabel = new Label
        {
            VerticalOptions = LayoutOptions.Start,
            FontSize = 14,
            FormattedText = CreateZipCityText()
        };
        addressStack.Children.Add(cityLabel);
        stationGrid.Children.Add(addressStack);

        var openingLabel = new Label { FontFamily = "LatoBold" };
        openingLabel.SetBinding(Label.TextProperty, "OpeningText");
        Grid.SetRow(openingLabel, 1);
        Grid.SetColumn(openingLabel, 1);
        openingLabel.SetBinding(Label.TextColorProperty, "OpeningTextColor");
        stationGrid.Children.Add(openingLabel);

        var distanceSpan = new Span();
        distanceSpan.SetBinding(Span.TextProperty, "Distance");
        var distanceLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            Margin = new Thickness(0, -5, 0, 0),
            VerticalOptions = LayoutOptions.End,
            FontSize = 14,
            FormattedText = new FormattedString
            {
                Spans =
                {
                    distanceSpan,
                    new Span { Text = " km" }
                }
            }
        };
        Grid.SetRow(distanceLabel, 1);
        Grid.SetColumn(distanceLabel, 2);
        var noDistanceTrigger = new DataTrigger(typeof(Label))
        {
            Binding = new Binding("Distance"),
            Value = 0d
        };
        noDistanceTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
        distanceLabel.Triggers.Add(noDistanceTrigger);
        stationGrid.Children.Add(distanceLabel);

        priceGrid = new Grid
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill
        };
        var priceBorder = new Border
        {
            Margin = new Thickness(0, 5, 0, 0),
            Stroke = Brush.Transparent,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            Content = priceGrid
        };
        Grid.SetRow(priceBorder, 0);
        Grid.SetColumn(priceBorder, 2);
        stationGrid.Children.Add(priceBorder);

        var loadingBorder = new Border
        {
            Padding = new Thickness(0, 2, 0, 2),
            Margin = new Thickness(0, 5, 0, 0),
            BackgroundColor = Colors.White,
            Stroke = Brush.Transparent,
            HeightRequest = 20,
            WidthRequest = 20,
            Content = new ActivityIndicator
            {
                IsRunning = true,
                Color = Colors.Gray,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 20,
                WidthRequest = 20
            }
        };
        Grid.SetRow(loadingBorder, 0);
        Grid.SetRowSpan(loadingBorder, 2);
        Grid.SetColumn(loadingBorder, 2);
        loadingBorder.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");
        stationGrid.Children.Add(loadingBorder);

        var routeButton = new Button
        {
            Text = "ROUTE",
            Margin = new Thickness(0, 10, 10, 0)
        };
        Grid.SetRow(routeButton, 3);
        Grid.SetColumn(routeButton, 0);
        routeButton.SetBinding(Button.CommandProperty, "StartNavigationCommand");
        stationGrid.Children.Add(routeButton);

        var buttonGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            },
            HorizontalOptions = LayoutOptions.Fill,
            Margin = new Thickness(0, 10, 0, 0)
        };
        Grid.SetRow(buttonGrid, 3);
        Grid.SetColumn(buttonGrid, 1);
        Grid.SetColumnSpan(buttonGrid, 2);

        var stationInfoButton = new Button { Text = "STATIONSINFO" };
        stationInfoButton.SetBinding(Button.CommandProperty, "OpenStationInfosCommand");
        buttonGrid.Children.Add(stationInfoButton);

        var waypointButton = new Button
        {
            Text = "+",
            BackgroundColor = Colors.GreenYellow,
            WidthRequest = 30,
            HeightRequest = 30,
            Padding = new Thickness(-5),
            HorizontalOptions = LayoutOptions.End
        };
        waypointButton.SetBinding(VisualElement.IsVisibleProperty, "ShowWaypointButton");
        Grid.SetColumn(waypointButton, 1);
        waypointButton.SetBinding(Button.CommandProperty, "HandleWaypointCommand");
        var isWaypointTrigger = new DataTrigger(typeof(Button))
        {
            Binding = new Binding("IsWaypoint"),
            Value = true
        };
        isWaypointTrigger.Setters.Add(new Setter { Property = Button.TextProperty, Value = "-" });
        isWaypointTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.IndianRed });
        waypointButton.Triggers.Add(isWaypointTrigger);
        buttonGrid.Children.Add(waypointButton);

        stationGrid.Children.Add(buttonGrid);
        stationBorder.Content = stationGrid;
        pageGrid.Children.Add(stationBorder);
        Content = pageGrid;
    }

    /// <summary>
    /// Price views for FillPriceField, bound to the view model: no favourite chosen, a favourite
    /// without a price, the favourite's price, and the plug status in e-mobility mode.
    /// </summary>
    private static object LoadNoFavoritTemplate()
    {
        return new Label { Text = "Kein Favorit", FontSize = 14, HorizontalOptions = LayoutOptions.Center };
    }

    /// <summary>
    /// Shows the favourite fuel name above a fixed "kein Preis" label.
    /// </summary>
    private static object LoadFuelNoPriceTemplate()
    {
        var name = new Label { FontSize = 14, HorizontalOptions = LayoutOptions.Center };
        name.SetBinding(Label.TextProperty, "FavouritFuelName");
        return new VerticalStackLayout { Children = { name, new Label { Text = "kein Preis", FontSize = 14, HorizontalOptions = LayoutOptions.Center } } };
    }

    private static object LoadFuelsTemplate()
    {
        var name = new Label { FontSize = 14, HorizontalOptions = LayoutOptions.Center };
        name.SetBinding(Label.TextProperty, "FavouritFuelName");
        var price = new Span { FontFamily = "LatoBold", FontSize = 20 };
        // Both spans bind the same FavouritProductPrice through different converters, drawn at
        // sizes 20 and 12, before a fixed " €" span.
        price.SetBinding(Span.TextProperty, new Binding("FavouritProductPrice", converter: new PriceConverter()));
        var tenth = new Span { FontSize = 12 };
        tenth.SetBinding(Span.TextProperty, new Binding("FavouritProductPrice", converter: new PriceConverterTenth()));
        var priceLabel = new Label { HorizontalOptions = LayoutOptions.Center, FormattedText = new FormattedString { Spans = { price, tenth, new Span { Text = " €" } } } };
        return new VerticalStackLayout { Children = { name, priceLabel } };
    }

    /// <summary>
    /// Stacks the bound plug image above the bound EvseStatus text.
    /// </summary>
    private static object LoadPlugTemplate()
    {
        var plug = new Image { HeightRequest = 30 };
        plug.SetBinding(Image.SourceProperty, "PlugImageSource");
        var status = new Label { FontSize = 14, HorizontalOptions = LayoutOptions.Center };
        status.SetBinding(Label.TextProperty, "EvseStatus");
        return new VerticalStackLayout { Children = { plug, status } };
    }

    /// <summary>
    /// Returns a new FormattedString on every call, so the no-connection view and the card each get
    /// their own spans, which resolve against their label's BindingContext.
    /// </summary>
    private static FormattedString CreateZipCityText()
    {
        var zipSpan = new Span();
        zipSpan.SetBinding(Span.TextProperty, "SelectedStation.Zip");
        var citySpan = new Span();
        citySpan.SetBinding(Span.TextProperty, "SelectedStation.City");
        return new FormattedString
        {
            Spans =
            {
                zipSpan,
                new Span { Text = " " },
                citySpan
            }
        };
    }
}

/// <summary>
/// Canvas view that loads the SVG named by Source and draws it scaled to its own WidthRequest and
/// HeightRequest.
/// </summary>
public class SkiaSvgImage : SKCanvasView
{
    public static readonly BindableProperty SourceProperty =
        BindableProperty.Create(
            nameof(Source),
            typeof(string),
            typeof(SkiaSvgImage),
            propertyChanged: OnSourceChanged);

    /// <summary>
    /// Hides VisualElement.WidthRequest with its own default of 50. The changed handler copies the
    /// value into MinimumWidthRequest, which is what reaches layout.
    /// </summary>
    public static readonly BindableProperty WidthRequestProperty =
        BindableProperty.Create(
            nameof(WidthRequest),
            typeof(double),
            typeof(SkiaSvgImage),
            50.0,
            propertyChanged: OnWidthRequestChanged);

    public static readonly BindableProperty HeightRequestProperty =
        BindableProperty.Create(
            nameof(HeightRequest),
            typeof(double),
            typeof(SkiaSvgImage),
            50.0,
            propertyChanged: OnHeightRequestChanged);

    public SkiaSvgImage()
    {
        this.PaintSurface += OnPaintSurface;
        // Keeps the minimums in line with the 50 defaults of the size properties.
        this.MinimumWidthRequest = 50;
        this.MinimumHeightRequest = 50;
    }

    public string Source
    {
        get => (string)GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    public new double WidthRequest
    {
        get => (double)GetValue(WidthRequestProperty);
        set => SetValue(WidthRequestProperty, value);
    }

    public new double HeightRequest
    {
        get => (double)GetValue(HeightRequestProperty);
        set => SetValue(HeightRequestProperty, value);
    }

    private void OnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
    {
        // With no Source, the surface is left as it is, without clearing.
        if (Source == null) return;

        var canvas = e.Surface.Canvas;
        canvas.Clear();

        // A new SKSvg is created and loaded on every paint.
        var svg = new SkiaSharp.Extended.Svg.SKSvg();
        svg.Load(Source);

        if (svg.Picture != null)
        {
            // Скалируем до размеров, заданных через WidthRequest/HeightRequest
            var targetWidth = (float)(WidthRequest > 0 ? WidthRequest : 50);
            // A size of zero or less falls back to 50.
            var targetHeight = (float)(HeightRequest > 0 ? HeightRequest : 50);

            // Получаем реальные размеры SVG
            var svgWidth = svg.Picture.CullRect.Width;
            var svgHeight = svg.Picture.CullRect.Height;

            // Рассчитываем масштаб
            var scaleX = targetWidth / svgWidth;
            // Scales each axis on its own, so the aspect ratio is not kept. For example, a 100×50
            // picture drawn at 50×50 gets scaleX 0.5 and scaleY 1.0.
            var scaleY = targetHeight / svgHeight;

            // Сохраняем состояние canvas
            canvas.Save();

            // Сдвигаем изображение в верхний левый угол
            canvas.Translate(-svg.Picture.CullRect.Left, -svg.Picture.CullRect.Top);

            // Масштабируем и рисуем
            canvas.Scale(scaleX, scaleY);
            canvas.DrawPicture(svg.Picture);

            // Восстанавливаем состояние canvas
            canvas.Restore();
        }
    }

    private static void OnSourceChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var svgImage = bindable as SkiaSvgImage;
        // Queues a repaint so OnPaintSurface loads the new Source.
        svgImage?.InvalidateSurface();
    }

    private static void OnWidthRequestChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Acts only on double values for this control type.
        if (bindable is SkiaSvgImage svgImage && newValue is double size)
        {
            svgImage.MinimumWidthRequest = size;
            svgImage.InvalidateSurface();
        }
    }

    private static void OnHeightRequestChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is SkiaSvgImage svgImage && newValue is double size)
        {
            svgImage.MinimumHeightRequest = size;
            svgImage.InvalidateSurface();
        }
    }
}

