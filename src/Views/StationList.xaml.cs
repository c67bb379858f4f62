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
    public StationList()
    {
        // Set before InitializeComponent so bindings attach to the view model on first load.
        BindingContext = new StationList_VM();
        InitializeComponent();
    }
}
