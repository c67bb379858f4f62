/*
 * Shows a Mopups popup page whose XAML bindings read from the view model handed to its
 * constructor.
 */
using TorroRel.ViewModels;
using Mopups.Services;
using Mopups.Animations;
using Mopups.Enums;
using Microsoft.Maui.Layouts;

using CommunityToolkit.Maui.Alerts;

using System.Security.Permissions;


namespace TorroRel.Views;
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class popGettingCustomer : Mopups.Pages.PopupPage
{
    public popGettingCustomer(popGettingCustomer_VM vm)
    {
        InitializeComponent();

        // Assigned after the XAML is loaded, so its bindings resolve against this view model.
        BindingContext = vm;
    }
}
