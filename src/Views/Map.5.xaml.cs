using Android.Gms.Maps.Model;
using AptabaseSDK;
using Google.Android.Material.Tabs;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Maps;
using Microsoft.Maui.Platform;
using Microsoft.VisualBasic.FileIO;
using Mopups.Services;
using Org.Apache.Http.Conn;
using System.Net.NetworkInformation;
using TorroRel.Data;
using TorroRel.ViewModels;
using TorroRel.Views.Nationals;
namespace TorroRel.Views;

public partial class Map : ContentView
{
    public Map()
    {
        InitializeComponent();
    }

    private static DataTemplate CreateTextItemTemplate()
    {
        // The factory runs per row, giving each row its own label.
        return new DataTemplate(() =>
        {
            var label = new Label
            {
                FontSize = 18,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Colors.Gray,
                Margin = new Thickness(0, 5, 0, 5)
            };
            // The "." path binds to the item itself, so each entry must already be its display
            // text.
            label.SetBinding(Label.TextProperty, ".");

            var layout = new VerticalStackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                MinimumHeightRequest = 30,
                HorizontalOptions = LayoutOptions.Fill
            };
            layout.Children.Add(label);

            // Cell-based lists such as ListView need a Cell, not a bare View, from the template.
            return new ViewCell { View = layout };
        });
    }
}
