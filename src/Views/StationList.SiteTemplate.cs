/*
 * Builds a DataTemplate that renders one SiteInformation per item as three tail-truncated labels
 * for name, street and city-with-ZIP, stacked inside a white, light-grey-outlined border. The
 * factory lambda creates fresh controls for each item view.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Mopups.Interfaces;
using Mopups.Pages;
using Mopups.Services;
using TorroRel.Models.Sites;
using TorroRel.ViewModels;

namespace TorroRel.Views
{
    public partial class StationList : PopupPage
{
        private static DataTemplate CreateSiteTemplate()
        {
            return new DataTemplate(() =>
            {
                var nameLabel = new Label
                {
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                // Paths have no explicit source, so they resolve against the BindingContext each
                // item view receives.
                nameLabel.SetBinding(Label.TextProperty, nameof(SiteInformation.Name));

                var streetLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 14d,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                streetLabel.SetBinding(Label.TextProperty, nameof(SiteInformation.Street));

                var cityLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Start,
                    FontSize = 14d,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                cityLabel.SetBinding(Label.TextProperty, nameof(SiteInformation.CityWithZIP));

                var stack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Start
                };
                // Adding order sets the vertical order: name, then street, then city.
                stack.Children.Add(nameLabel);
                stack.Children.Add(streetLabel);
                stack.Children.Add(cityLabel);

                // Padding indents the text 20 on the left and 5 on top, with none on the right or
                // bottom. The uniform margin of 5 keeps adjacent item borders apart.
                return new Border
                {
                    Padding = new Thickness(20d, 5d, 0d, 0d),
                    Stroke = Brush.LightGray,
                    Margin = new Thickness(5d),
                    BackgroundColor = Colors.White,
                    Content = stack
                };
            });
        }
    }
}
