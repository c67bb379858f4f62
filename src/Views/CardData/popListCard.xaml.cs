/*
 * Popup page that binds to the card-list view model it receives as its binding context.
 */
using Microsoft.Maui.Controls.PlatformConfiguration.WindowsSpecific;
using Mopups.Pages;
using TorroRel.ViewModels.CardData;

namespace TorroRel.Views.CardData;

public partial class popListCard : PopupPage
{
    public popListCard(popListCard_VM vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
