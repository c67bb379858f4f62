using System;
using System.Collections.ObjectModel;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls.Xaml;
using System.Diagnostics;
using Plugin.Maui.AppRating;

#if IOS
using Photos;
#elif ANDROID 
using Android.Provider;
#endif
using Color = Microsoft.Maui.Graphics.Color;

namespace TorroRel.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class popStationInfo : Mopups.Pages.PopupPage
{
	private Trailrunner.classes.singleStop SS;
    bool isRotated = false;
    Color originalPuckColor;
    public  popStationInfo(Activity ZA, int StationLocIndex, int origStationLocIndex, string AudioCategory, bool IsTouring, bool IsVisited, DateTime VisitTime, Trailrunner.classes.singleStop TheSingle, ObservableCollection<Trailrunner.classes.singleStop> StationLists, popStationDetail detailpage, StationPage stationPage)
    {
        SS = TheSingle;
        InitializeComponent();
        LBLHeader.Text = SS.Title;
        DetailImage.Source = SS.PictureURL;
    }

    public  popStationInfo(string PictureURL, string Header, string Drawertext , Trailrunner.classes.singleStop ss, popAchieements a, bool IsVisited, ObservableCollection<Trailrunner.classes.singleStop> StationLists, popStationDetail detailpage, StationPage stationPage, int myIndex)
    {
        SS = ss;
        InitializeComponent();
        LBLHeader.Text = Header;
        DetailImage.Source = PictureURL;

    }
}
