using EldeDex.TodayInEgypt.Models;
using EldeDex.TodayInEgypt.ViewModels;
using AsyncAwaitBestPractices.MVVM;
using CommunityToolkit.Maui.Core.Extensions;
using TorroRel.ViewModels;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls.Xaml;
using Mopups.Pages;


namespace TorroRel.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class popStationInfo : PopupPage
{
}
