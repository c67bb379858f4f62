using Microsoft.Maui.Animations;
using TorroRel.ViewModels;

namespace TorroRel.Views.TNDpay;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PrepareTNDpayFuel : ContentView
{
    /// <summary>
    /// Validation runs only for registered accounts, and its task is not awaited, so the view
    /// appears while validation may still be running.
    /// </summary>
    public PrepareTNDpayFuel(bool isRegisteredAccount)
    {
        InitializeComponent();
        if (isRegisteredAccount)
        {
            CheckTransactionValidity();
        }
        CrossThreadUtilities.ExecuteSafe(() =>
        {
            // Falls back to preference 1 when there is no current view model, wallet or stored
            // preference.
            SetCurrentFuelType(Pay_VM.Current?.UserWallet?.fuelPreference ?? 1);
        });
    }

    private async Task CheckTransactionValidity()
    {
        //disable pay button until we validate transaction
        PayFuelButton.IsEnabled = false;
        PayFuelButton.IsVisible = false;

        MinimumPurchaseTXTLBL.IsEnabled = false;
        MinimumPurchaseTXTLBL.IsVisible = false;
        MinimumPurchaseTXTLBL.Text = "";

        // The button and label are hidden before this await, so they cannot be used while the
        // request is pending.
        var result = await Pay_VM.Current.HttpWallet.ValidateFuel();

         // On any failure the payment stack is swapped for the failure panel, and the pay button
         // stays disabled and hidden.
         if(!result || Pay_VM.Current.SelectedFuel?.minimum_amount == null|| Pay_VM.Current.SelectedFuel?.minimum_amount == null)
        {
            FuelPaymentStackLayout.IsVisible = false;
            FailedValidationStackLayout.IsVisible = true;
            return;
        }
        FailedValidationStackLayout.IsVisible = false;

        PayFuelButton.IsEnabled = true;
        PayFuelButton.IsVisible = true;

        MinimumPurchaseTXTLBL.IsEnabled = true;
        MinimumPurchaseTXTLBL.IsVisible = true;
        MinimumPurchaseTXTLBL.Text = $"Minimum: {Pay_VM.Current.SelectedFuel?.minimum_amount} TNDbux";

        var fuelwallet = Pay_VM.Current.HttpWallet.GetWallet(TNDid.currentWalletType.FUEL);

        //color picture based on prefernece
        CrossThreadUtilities.ExecuteSafe(() =>
        {
            switch (fuelwallet.fuelPreference)
            {
                case 0: //shell
                    break;
                case 1://conoco
                    break;
                case 2://exxon
                    break;
                case 3://lukoil
                    break;
            }
        });
    }
    private void SetCurrentFuelType(int fuelTypeID)
    {
        // Negative ids are ignored, and ids above 3 match no case.
        if (fuelTypeID < 0)
            return;
        switch (fuelTypeID)
        {
            case 0: //shell
                break;
            case 1://conoco
                break;
            case 2://exxon
                break;
            case 3://lukoil
                break;
        }
    }
    private void RadioButton_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        // CheckedChanged also fires for the button being unchecked, so only the newly checked one
        // is handled.
        if (!e.Value)
            return;
        // The cast requires each radio button's Value to hold a boxed int.
        SetCurrentFuelType((int)((RadioButton)sender).Value);
    }
}
