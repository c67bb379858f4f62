using CommunityToolkit.Mvvm.Input;
using FonoApi;
using TorroRel.ViewModels;
using TorroRel.Models.Transactions;

namespace TorroRel.Views.TNDpay;

public partial class PrepareTNDpayFuel : ContentView
{
    public PrepareTNDpayFuel()
    {
        // Builds the XAML-declared elements; named elements are null until this runs.
        InitializeComponent();
    }
}
