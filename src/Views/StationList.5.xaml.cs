using CommunityToolkit.Maui.Views;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Mopups.Services;
using TorroRel.Helpers.AlgoliaStationSearch;
using TorroRel.Helpers.Color;
using TorroRel.Helpers.ObjectConverter;
using TorroRel.Helpers.ObjectConverter.Highway;
using TorroRel.Helpers.ServiceTemplate;
using TorroRel.Helpers.Settings;
using TorroRel.Helpers.StaticMap;
using TorroRel.Helpers.StationStatus;
using TorroRel.Helpers.TeslaAlert;
using TorroRel.Models;
using TorroRel.ViewModels.Map;
using TorroRel.ViewModels.Station;

namespace TorroRel.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class StationList : Mopups.Pages.PopupPage
{
    public StationList(List<Station> stations, double lat, double lon)
    {
        InitializeComponent();
        // Only the list is copied, so sorting leaves the caller's order alone. The Distance
        // written below still lands on the caller's Station objects.
        var temp = new List<Station>(stations);
        temp.ForEach(x => x.Distance = Helper.GetDistance(lat, lon, Convert.ToDouble(x.Latitude), Convert.ToDouble(x.Longitude)));

        // OrderBy is stable, so stations at equal distance keep their input order.
        var sortedList = temp.OrderBy(x => x.Distance).ToList();
        stationListView.ItemsSource = sortedList;
    }

    public async void CloseListClicked(object sender, EventArgs args)
    {
        await MopupService.Instance.PopAsync();
    }

    public async void FavoriteClickedFromStationList(object sender, EventArgs args)
    {
        // Popping without animation lets the follow-up handler be attached straight after the list
        // has closed. The handler then runs on the next popup dismissal, not on this one.
        await MopupService.Instance.PopAsync(false);
        MopupService.Instance.Dismissed += FavoriteClick;
    }

    public async void FavoriteClick(object sender, EventArgs args)
    {
        // Detach first so the toggle runs once per subscription. Otherwise every later dismissal
        // would save or remove the station again.
        MopupService.Instance.Dismissed -= FavoriteClick;

        (string id, string stationName, bool isSaved) = (StationDetailsViewModel.Instance.StationId, StationDetailsViewModel.Instance.StationName, StationDetailsViewModel.Instance.IsStationSaved);

        // if not saved, save the station
        if (!isSaved)
        {
            Favorite f = new Favorite
            {
                id = id,
                stationName = stationName,
                type = "supercharger",
                trigger_alerts = new bool[]
                {
                    SettingsPreferences.SocQuickCheck100,
                    SettingsPreferences.SocQuickCheck80,
                    SettingsPreferences.SocQuickCheck50,
                    SettingsPreferences.SocQuickCheck20,
                    SettingsPreferences.PriceQuickCheckFree,
                    SettingsPreferences.PriceQuickCheckLow,
                    SettingsPreferences.Comm_threshold,
                    SettingsPreferences.Miles_threshold,
                    SettingsPreferences.Trip_start,
                    SettingsPreferences.System_Updates,
                }
            };
            await StationDetailsViewModel.Instance.FavoriteStationAsync(f);

        }
        // otherwise unfavorite the station
        else
        {
            await StationDetailsViewModel.Instance.UnfavoriteStationAsync();
        }

        await MopupService.Instance.PopAsync();

    }

    public async void StationClickedFromStationList(object sender, EventArgs args)
    {
        if (sender is Grid grid)
        {
            // ClassId must parse as an int. This conversion sits before the try below, so it is
            // not covered by it.
            TravelRep.Instance.CurrentPlaceInTheRep = Convert.ToInt32(grid.ClassId);

            try
            {
                await StationDetailsViewModel.Instance.Load(LANTALORPinInfo.Instance.Pin);
            }

            catch (Exception e)
            {
                await ErrorHandle.SendError(e.Message, e.StackTrace, "StationList.cs", "StationClickedAsync()");
            }

            // The list closes whether or not loading succeeded. A failure is only reported.
            await MopupService.Instance.PopAsync();
        }
    }

    public async void Tap1_Tabbed(object sender, EventArgs args)
    {
        await MopupService.Instance.PopAsync();
    }

    public async void Tap2_Tabbed(object sender, EventArgs args)
    {
        await MopupService.Instance.PopAsync();
    }

    public async void Tap3_Tabbed(object sender, EventArgs args)
    {

        await MopupService.Instance.PopAsync();
    }

    public async void Tap4_Tabbed(object sender, EventArgs args)
    {
        await MopupService.Instance.PopAsync();
    }

    // Row of a highway connection: motorway icon, road number and distance
    private static object LoadHighwayConnectionTemplate()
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
        numberLabel.SetBinding(Label.TextProperty, nameof(HighwayConnection.HighwayNumber));
        layout.Children.Add(numberLabel);

        var distanceSpan = new Span();
        distanceSpan.SetBinding(Span.TextProperty, nameof(HighwayConnection.Distance));

        var formattedText = new FormattedString();
        // With HighwayNumber 7 and Distance "2 km", the row shows the icon, "A", "7" and "(2 km)".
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
