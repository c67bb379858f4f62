using TorroRel.ViewModels.TNDpay;
namespace TorroRel.Views.TNDpay;

public partial class ActiveChargingProcess : ContentView
{
    private readonly ActiveChargingProcess_VM vm;
    public ActiveChargingProcess(ActiveChargingProcess_VM _vm)
    {
        vm = _vm;
        InitializeComponent();
        // Bindings such as IsIncomplete and OkCommand resolve against this view model.
        BindingContext = vm;
    }

    /// <summary>
    /// async void, so an exception thrown by vm.StartObserver is not returned to the caller.
    /// </summary>
    public async void StartObserver()
    {
        await vm.StartObserver();
    }
}
