/*
 * Builds its XAML content, then binds it to the supplied NoCard_VM.
 */
using TorroRel.ViewModels.CardData;

namespace TorroRel.Views;

public partial class NoCard : ContentView
{
    public NoCard(NoCard_VM vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
