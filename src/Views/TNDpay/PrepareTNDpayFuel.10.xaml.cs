using CommunityToolkit.Maui.Converters;
using Microsoft.Maui.Controls.Xaml;
using TorroRel.Models.Transactions;
using TorroRel.ViewModels;

namespace TorroRel.Views.TNDpay;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PrepareTNDpayFuel : ContentView
{
	public PrepareTNDpayFuel()
	{
		// Runs first because the named controls bound below are created here.
		InitializeComponent();

        #region SetDataViewBindingTriggers

        // The button is enabled only when the pump has details with a goods group code above zero.
        // With no pump, no details or a null code, it stays disabled.
        selectFuel.SetBinding
        (
            Button.IsEnabledProperty,
            static (Pay_VM b) => b.SelectedPump?.transactionDetails,
            BindingMode.OneWay,
            source: VM,
            converter: new FuncConverter<TransactionDetails, bool>(static p => p is not null && p.goodsGroupCode is > 0)
        );

        tbFuelClear.SetBinding
        (
            Entry.TextProperty,
            static (Pay_VM b) => b.SelectedPump?.transactionDetails?.goodsGroupClearText,
            BindingMode.OneWay,
            source: VM
        );

        // This expects goodsGroupClearText as litres, a space, then fuel. For "40 Diesel", this
        // box shows "Diesel" and tbLitres shows "40".
        tbFuel.SetBinding
        (
            Entry.TextProperty,
            static (Pay_VM b) => b.SelectedPump?.transactionDetails,
            BindingMode.OneWay,
            source: VM,
            converter: new FuncConverter<TransactionDetails, string>(static p => p is not null ? p.goodsGroupClearText.Split(" ")[1] : "")
        );

        tbLitres.SetBinding
        (
            Entry.TextProperty,
            static (Pay_VM b) => b.SelectedPump?.transactionDetails,
            BindingMode.OneWay,
            source: VM,
            converter: new FuncConverter<TransactionDetails, string>(static p => p is not null ? p.goodsGroupClearText.Split(" ")[0] : "")
        );

        // "F" uses the current culture's default decimal places, so 125.5 shows as "R125.50" where
        // that default is two.
        tbTotal.SetBinding
        (
            Entry.TextProperty,
            static (Pay_VM b) => b.SelectedPump?.transactionDetails?.amount,
            BindingMode.OneWay,
            source: VM,
            stringFormat: "R{0:F}"
        );

        selectFuel.SetBinding
        (
            Button.CommandProperty,
            static (Pay_VM b) => b.SelectFuelCommand,
            BindingMode.OneWay,
            source: VM
        );

        // Passes the fuel code to SelectFuelCommand, so the command receives the same value that
        // the enable check above tests.
        selectFuel.SetBinding
        (
            Button.CommandParameterProperty,
            static (Pay_VM b) => b.SelectedPump?.transactionDetails?.goodsGroupCode,
            BindingMode.OneWay,
            source: VM
        );

        selectStation.SetBinding
        (
            Button.CommandProperty,
            static (Pay_VM b) => b.SelectStationCommand,
            BindingMode.OneWay,
            source: VM
        );

        selectStation.SetBinding
        (
            Button.CommandParameterProperty,
            static (Pay_VM b) => b.SelectedStation?.stationID,
            BindingMode.OneWay,
            source: VM
        );

        #endregion
    }
}
