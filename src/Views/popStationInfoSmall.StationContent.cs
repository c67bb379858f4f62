/*
 * Builds the body of the small station popup in code and returns it as one view. It creates two
 * alternative layouts from labels, an image, an activity indicator and buttons, both bound by
 * property path to the page's binding context. A reduced layout shows only the name and address. A
 * full layout adds the logo, opening text, distance, loading state and action buttons. The
 * NoConnection flag decides which of the two layouts is visible.
 */
using Maui.Tabs;
using Mopups.PreBuilt;
using TorroRel.Models;
using TorroRel.Models.Sites;
using TorroRel.ViewModels;

namespace TorroRel.Views;


public partial class popStationInfoSmall : Mopups.Pages.PopupPage
{
    /// <summary>
    /// Each call creates a new set of controls. No binding sets a Source, so every path resolves
    /// against the BindingContext that the returned Grid inherits from the page.
    /// </summary>
    private View CreateStationContent()
    {
        // Reduced view, shown while there is no connection
        var offlineName = new Label { FontAttributes = FontAttributes.Bold };
        // The path goes through SelectedStation, so while that property is null the label has no
        // value to show.
        offlineName.SetBinding(Label.TextProperty, "SelectedStation.Name");

        var offlineStreet = new Label();
        offlineStreet.SetBinding(Label.TextProperty, "SelectedStation.Street");

        var offlineZip = new Label();
        offlineZip.SetBinding(Label.TextProperty, "SelectedStation.Zip");

        var offlineCity = new Label();
        offlineCity.SetBinding(Label.TextProperty, "SelectedStation.City");

        var offlineLayout = new VerticalStackLayout
        {
            Children =
            {
                offlineName,
                offlineStreet,
                new HorizontalStackLayout { Spacing = 4, Children = { offlineZip, offlineCity } }
            }
        };
        // The reduced layout shows while NoConnection is true and takes no space while it is
        // hidden.
        offlineLayout.SetBinding(VisualElement.IsVisibleProperty, "NoConnection");

        // Full view
        var logo = new Image { HeightRequest = 48, WidthRequest = 48 };
        logo.SetBinding(Image.SourceProperty, "SelectedStation.LogoPath");

        var name = new Label { FontAttributes = FontAttributes.Bold };
        name.SetBinding(Label.TextProperty, "SelectedStation.Name");

        var street = new Label();
        street.SetBinding(Label.TextProperty, "SelectedStation.Street");

        var zip = new Label();
        zip.SetBinding(Label.TextProperty, "SelectedStation.Zip");

        var city = new Label();
        city.SetBinding(Label.TextProperty, "SelectedStation.City");

        var openingText = new Label();
        openingText.SetBinding(Label.TextProperty, "OpeningText");
        openingText.SetBinding(Label.TextColorProperty, "OpeningTextColor");

        var headerDistance = new Label { HorizontalOptions = LayoutOptions.End };
        // N1 rounds to one decimal place, so a Distance of 3.456 shows as "3.5 km", with the
        // decimal separator of the current culture. The same value is bound again further down.
        headerDistance.SetBinding(Label.TextProperty, "Distance", stringFormat: "{0:N1} km");

        var distance = new Label();
        distance.SetBinding(Label.TextProperty, "Distance", stringFormat: "{0:N1} km");

        var loading = new ActivityIndicator();
        loading.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoading");

        var navigationButton = new Button { Text = "Navigation" };
        // The button runs the command found by this name on the binding context. The command's
        // CanExecute also controls whether the button is enabled.
        navigationButton.SetBinding(Button.CommandProperty, "StartNavigationCommand");

        var infoButton = new Button { Text = "Info" };
        infoButton.SetBinding(Button.CommandProperty, "OpenStationInfosCommand");

        var waypointButton = new Button { Text = "Waypoint" };
        // The button's visibility and the check mark's visibility are bound to separate flags, so
        // either can show without the other.
        waypointButton.SetBinding(VisualElement.IsVisibleProperty, "ShowWaypointButton");
        waypointButton.SetBinding(Button.CommandProperty, "HandleWaypointCommand");

        var waypointMark = new Label { Text = "✓", VerticalOptions = LayoutOptions.Center };
        waypointMark.SetBinding(VisualElement.IsVisibleProperty, "IsWaypoint");

        var stationLayout = new VerticalStackLayout
        {
            Spacing = 6,
            Children =
            {
                new HorizontalStackLayout { Spacing = 8, Children = { logo, name, headerDistance } },
                street,
                new HorizontalStackLayout { Spacing = 4, Children = { zip, city } },
                openingText,
                distance,
                loading,
                new HorizontalStackLayout
                {
                    Spacing = 8,
                    Children = { navigationButton, infoButton, waypointButton, waypointMark }
                }
            }
        };

        // Visibility here uses the same NoConnection flag as the reduced layout but passes it
        // through Helper.InverseBoolConverter. Whether exactly one layout shows therefore depends
        // on that converter.
        stationLayout.SetBinding(VisualElement.IsVisibleProperty, "NoConnection", converter: new Helper.InverseBoolConverter());

        // Both layouts sit in the same grid cell, with the offline one added first; only one of
        // them is visible at a time.
        return new Grid { Children = { offlineLayout, stationLayout } };
    }
}
