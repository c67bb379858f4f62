using Mopups.Services;
using Mopups.Pages;
using Microsoft.Maui.Controls.Xaml;
using TorroRel.ViewModels;
using CommunityToolkit.Mvvm.Messaging;

namespace TorroRel.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class StationList : PopupPage
{
    /// <summary>
    /// Popup page; bindings resolve against StationList_VM, created fresh for each page instance.
    /// </summary>
    private readonly StationList_VM _vm;

    public StationList(StationList_VM vm)
    {
        // Set before InitializeComponent so bindings attach to the view model on first load.
        BindingContext = _vm = vm;
        InitializeComponent();
        sitesCollectionView.ItemTemplate = new DataTemplate(BuildStationItem);
    }

    /// <summary>
    /// Lists the given sites; their distances to the user were already set by the map.
    /// </summary>
    public Task Setup(List<Models.Sites.SiteInformation> sites, Microsoft.Maui.Devices.Sensors.Location location) => _vm.Setup(sites);
}
