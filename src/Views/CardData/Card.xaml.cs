/*
 * Builds the card view from compiled XAML and binds it to the view model passed into the
 * constructor.
 */
using TorroRel.ViewModels.CardData;

namespace TorroRel.Views.CardData;
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Card : ContentView
{
    public Card(Card_VM vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
