/*
 * Builds the layout for each news entry as a DataTemplate whose factory makes a fresh view tree
 * per item: a header, a layered image area, body text, a target label and a station button.
 * Bindings without a source, such as ImagePath, NewsType and ".", resolve against the templated
 * item. The tap and button commands resolve against the element named MainView, so they reach
 * commands held outside the item. The tapped item itself is passed as the tap command parameter.
 */
using Microsoft.Maui;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using CommunityToolkit.Mvvm.Input;
using TorroRel.Services;
using CommunityToolkit.Maui.Alerts;
using TorroRel.Models;
using TorroRel.ViewModels;

namespace TorroRel.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class News : ContentView
{

      /// <summary>
      /// Each call returns a new template, and its lambda runs once per realized item. Every item
      /// therefore gets its own controls and shares only the resource styles and the MainView
      /// binding source.
      /// </summary>
      DataTemplate LoadNewsItemTemplate()
      {
        return new DataTemplate(() =>
            {
                // Looked up inside the factory, so each item's command bindings use this object as
                // their source. The result serves only as a binding source.
                var mainView = this.FindByName("MainView");

                // Create our root layout view which contains our content.
                var root = new StackLayout { HorizontalOptions = LayoutOptions.Center, BackgroundColor = Colors.Transparent };

                // Add a simple tap gesture.
                var tap = new TapGestureRecognizer();
                // ClickCommand is read as a property of the MainView object, not of the item the
                // cell displays.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ClickCommand", source: mainView));
                // The "." path passes the whole item bound to this cell, so the command receives
                // the news entry that was tapped.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                // The Tapped handler is attached as well as the bound command, so a single tap
                // reaches both.
                tap.Tapped += TapGestureRecognizer_Tapped;

                root.GestureRecognizers.Add(tap);


            var border = new Border
            {
               Margin = 10,
               Padding = 1,
               BackgroundColor = Colors.White,
            };


               // Four auto-sized rows, each as tall as its content: the header goes in row 0, the
               // body in row 1 and the station button in row 3.
               var gridMain = new Grid
                {
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition{ Height = GridLength.Auto },
                        new RowDefinition{ Height = GridLength.Auto },
                    },
                  BackgroundColor = Colors.White
            };

                var headerGrid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                   {
                       new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                       new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                   },
                };
                Grid.SetRow(headerGrid, 0);

                    var headerLabel = new Label
                    {
                        Style = (Style)Application.Current.Resources["NewsHeader"]
                };

                var imageBorder = new Border
                {
                    Stroke = Brush.LightGray,
                    Margin = new Thickness(-1, 0, -1, 0),
                    BackgroundColor = Colors.Transparent,
                };

                // Caps the image area at 200 units so a tall image cannot stretch the item. Its
                // children share one cell and stack in the order they are added.
                var imageGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    MaximumHeightRequest = 200 ,
                };
                Grid.SetRow(imageGrid, 0);

                // A faint copy of the same image. AspectFill crops it to cover the whole area, so
                // the AspectFit image on top sits over a tinted backdrop rather than empty bars.
                var backdropImage = new Image
                {
                    Aspect = Aspect.AspectFill,
                    VerticalOptions = LayoutOptions.Fill,
                    Opacity = 0.2
                };
                backdropImage.SetBinding(Image.SourceProperty,
                    new Binding
                    {
                        Path = "ImagePath"
                    });

                var image = new Image
                {
                    VerticalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFit,
                    Margin = new Thickness(1)
                }; ;
                image.SetBinding(Image.SourceProperty,
                    new Binding
                    {
                        Path = "ImagePath"
                    });

                var bodyGrid = new Grid
                {
                    RowDefinitions = new RowDefinitionCollection
                   {
                       new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                       new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                   },
                    VerticalOptions = LayoutOptions.Center,
                };
                // Row 1 of gridMain, directly below the header.
                Grid.SetRow(bodyGrid, 1);

                    var NewsText = new Label
                   {
                       Style = (Style)Application.Current.Resources["NewsText"],
                   };
                Grid.SetColumn(NewsText, 0);
                Grid.SetRow(NewsText, 2);

                var NewsTarget = new Label
                {
                    Style = (Style)Application.Current.Resources["NewsTarget"]
                };

                var stationButton = new Button
                {
                    Text = "zur Tankstelle",
                    Margin = 10,
                };
                // Uses the same MainView source as the tap command. No command parameter is bound,
                // so the button passes none.
                stationButton.SetBinding(Button.CommandProperty, new Binding("OpenStationCommand", source: mainView));
                Grid.SetRow(stationButton, 3);

                // Hides the button for items whose NewsType matches "0". Any other value leaves it
                // visible.
                stationButton.Triggers.Add(
                        new DataTrigger(typeof(Button))
                    {
                        Binding = new Binding("NewsType"),
                        Value = "0",
                        Setters = { new Setter { Property = Button.IsVisibleProperty, Value = false } }
                    }
                 );


                // Children are added only after their properties and bindings are set. Within
                // imageGrid the add order is the drawing order: border first, then backdrop, then
                // the foreground image.
                headerGrid.Children.Add(headerLabel);
                gridMain.Children.Add(headerGrid);
                imageGrid.Children.Add(imageBorder);
                imageGrid.Children.Add(backdropImage);
                imageGrid.Children.Add(image);
                bodyGrid.Children.Add(imageGrid);
                bodyGrid.Children.Add(NewsText);
                gridMain.Children.Add(bodyGrid);
                gridMain.Children.Add(NewsTarget);
                gridMain.Children.Add(stationButton);
                border.Content = gridMain;
                root.Children.Add(border);
                // The root is wrapped in a ViewCell, the cell type that ListView templates
                // produce.
                return new ViewCell { View = root };
        }); //end of root datatemplate
      }
}
