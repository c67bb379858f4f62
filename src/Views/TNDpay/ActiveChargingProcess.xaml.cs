using TorroRel.ViewModels.TNDpay;
namespace TorroRel.Views.TNDpay;

public partial class ActiveChargingProcess : ContentView
{
    private readonly ActiveChargingProcess_VM _vm;
    public ActiveChargingProcess(ActiveChargingProcess_VM vm)
    {
        _vm = vm;
        InitializeComponent();
        // Bindings such as IsIncomplete and OkCommand resolve against this view model.
        BindingContext = vm;
    }

    /// <summary>
    /// async void, so an exception thrown by _vm.StartObserver is not returned to the caller.
    /// </summary>
    public async void StartObserver()
    {
        await _vm.StartObserver();
    }
}
