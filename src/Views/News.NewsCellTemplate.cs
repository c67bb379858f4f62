/*
 * Builds the item template for a news list: each read of NewsCellTemplate returns a new
 * DataTemplate whose factory assembles one card per item, wrapped in a ViewCell. The card has a
 * tappable header, a body with an image and text, and a bottom label. The item set as the cell's
 * BindingContext feeds the bindings. Taps reach the ClickCommand of the nearest ancestor whose
 * BindingContext is a News_VM. Styles are fetched by key from the News view's resources each time
 * a cell is built.
 */
using Microsoft.Maui.Controls.Xaml;

using TorroRel.ViewModels;
using TorroRel.Models;

namespace TorroRel.Views;

public partial class News : ContentView
{
    /// <summary>
    /// The property is expression-bodied, so every read creates a new DataTemplate, and the factory
    /// lambda runs once for each cell the list creates.
    /// </summary>
    public DataTemplate NewsCellTemplate => new DataTemplate(() =>
    {
        var tapGesture = new TapGestureRecognizer();
        tapGesture.Tapped += TapGestureRecognizer_Tapped;
        // The cell's own BindingContext is the news item, so the command has to be found by
        // walking up to an ancestor whose context is a News_VM.
        tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding
        {
            Source = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(News_VM)),
            Path = nameof(News_VM.ClickCommand)
        });
        // Path "." passes the whole item bound to the cell as the command parameter.
        tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding
        {
            Path = "."
        });

        // Inside these initializers, Resources refers to the News view's dictionary, not this
        // Grid's. A missing key makes the lookup throw while a cell is being built.
        var header = new Grid
        {
            Resources =
            {
                new Style(typeof(Label))
                {
                    Setters =
                    {
                        new Setter
                        {
                            Property = Label.TextColorProperty,
                            Value = Microsoft.Maui.Graphics.Colors.Black
                        }
                    }
                }
            },
            ColumnDefinitions = [new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto)],
            Children =
            {
                new Label{Style = (Style)Resources["NewsHeader"]},
                new Label{Style = (Style)Resources["NewsDate"]}
            },
            GestureRecognizers =
            {
                tapGesture
            }
        };
        Grid.SetRow(header, 0);

        var image = new Image
        {
            VerticalOptions = LayoutOptions.Center
        };
        // The type is qualified as Models.News because a bare News here names the enclosing view
        // class.
        image.SetBinding(Image.SourceProperty, new Binding
        {
            Path = nameof(Models.News.ImagePath)
        });

        var imageGrid = new Grid
        {
            Children =
            {
                image
            }
        };
        Grid.SetColumn(imageGrid, 0);

        var textLabel = new Label
        {
            Style = (Style)Resources["NewsText"],
            HeightRequest = 130
        };
        Grid.SetColumn(textLabel, 1);

        var moreLabel = new Label
        {
            Text = "Mehr...",
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.End,
            TextColor = Microsoft.Maui.Graphics.Colors.Gray,
            Margin = new Thickness(0, 0, 5, 0),
        };
        // This label shares column 1 with textLabel, and its End alignments overlay it on the
        // text's bottom-right corner.
        Grid.SetColumn(moreLabel, 1);

        // The 1* and 2* columns split the width one to two. For example, 300 units minus the
        // 5-unit left margin leaves about 98 for the image and 197 for the text.
        var body = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection()
            {
                new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(2, GridUnitType.Star))
            },
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(5, 0, 0, 0),
            Children =
            {
                imageGrid,
                textLabel,
                moreLabel
            }
        };
        Grid.SetRow(body, 1);

        var target = new Label{Style = (Style)Resources["NewsTarget"]};
        Grid.SetRow(target, 2);

        // Padding 1 leaves a one-unit inset between the light gray stroke and the inner grid.
        var viewElement = new Border
        {
            Margin = new Thickness(10, 0, 10, 10),
            Padding = 1,
            Stroke = Brush.LightGray,
            Background = Brush.White,
            Content = new Grid
            {
                RowDefinitions = new RowDefinitionCollection()
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)
                },
                BackgroundColor = Microsoft.Maui.Graphics.Colors.White,
                Children =
                {
                    header,
                    body,
                    target
                }
            }
        };
        // The transparent, centred StackLayout lets the list background show through the card's
        // margins.
        return new ViewCell
        {
            View = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = Colors.Transparent,
                Children =
                {
                    viewElement
                }
            }
        };
    });
}
