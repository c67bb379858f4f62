/*
 * Shows a popup bound to the given view model and moves focus to txtNum6 once an entry reaches six
 * characters.
 */
using Mopups.Pages;
using TorroRel.ViewModels.CardData;

namespace TorroRel.Views.CardData;

public partial class AddCard : PopupPage
{
    public AddCard(AddCard_VM vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }

    private void Entry_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Fires only at exactly six, so text that jumps past six, such as a paste, leaves focus
        // where it is.
        if(e.NewTextValue.Length == 6)
        {
            txtNum6.Focus();
        }
    }

}
