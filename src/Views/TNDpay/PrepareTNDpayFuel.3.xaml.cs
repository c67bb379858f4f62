using CommunityToolkit.Maui.Views;
using Mopups.Pages;
using TorroRel.Models.Transactions;
using TorroRel.ViewModels;

namespace TorroRel.Views.TNDpay
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrepareTNDpayFuel : ContentView
    {
        public PrepareTNDpayFuel()
        {
            // Builds the controls declared in the XAML; must run before anything reads or changes
            // them.
            InitializeComponent();
            // Runs after InitializeComponent so the shared font sizes reach the controls it
            // created.
            Shared.LoadFontSizeDefaults(this);
        }
    }
}
