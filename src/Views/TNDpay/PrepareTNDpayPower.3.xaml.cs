using TorroRel.Models.TNDpay;
using TorroRel.ViewModels.TNDpay;


namespace TorroRel.Views.TNDpay;


[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PrepareTNDpayPower : ContentView
{
    /// <summary>
    /// Code-behind for the power payment view; layout comes from its XAML.
    /// </summary>
    public PrepareTNDpayPower()
    {
        // Builds the XAML-defined controls; must run before touching named elements.
        InitializeComponent();
    }
}
