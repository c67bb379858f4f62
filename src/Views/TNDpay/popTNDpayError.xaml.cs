/*
 * Popup page that binds its layout to an injected view model and passes the message given to Setup
 * on to that view model.
 */
using Mopups.Pages;
using CommunityToolkit.Maui.Converters;
using TorroRel.ViewModels;
using Microsoft.Maui.Controls;

namespace TorroRel.Views.TNDpay;

public partial class popTNDpayError : Mopups.Pages.PopupPage
{
    private readonly popTNDpayError_VM _vm;

    public popTNDpayError(popTNDpayError_VM vm)
    {
        _vm = vm;
        InitializeComponent();

        BindingContext = _vm;
    }

    public void Setup(string message)
    {
        _vm.Setup(message);
    }
}
