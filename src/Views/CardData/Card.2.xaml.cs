using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
namespace TorroRel.Views.CardData;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Card : ContentView
{
    /// <summary>
    /// Code-behind only loads the XAML; all behavior comes from the bound Card_VM.
    /// </summary>
    public Card()
    {
        InitializeComponent();
    }
}
