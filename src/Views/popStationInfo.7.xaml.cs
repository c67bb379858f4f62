using Mopups.Pages;
using Mopups.Services;
using TorroRel.Classes;

namespace TorroRel.Views;

public partial class popStationInfo : PopupPage
{
    /// <summary>
    /// Values are shown as given; only the water-fill flag is normalised.
    /// </summary>
    public popStationInfo(string stationName, string ditaminID, string transferBay, string flowRate, string waterFillApp)
    {
        InitializeComponent();

        // The lookup runs on a background thread and is not awaited, so SelectedStation may still
        // hold the previous station when a button is pressed right after opening.
        Task.Run(() => { Models.Stations.SelectedStation = AllVars.Db_connection.Table<Models.Station>().Where(x => x.stationName == stationName).FirstOrDefault(); });

        // Only "1" or "True" turn the water-fill setting on; any other value, including null,
        // leaves the label empty, which the submit checks treat as off.
        string validatedWaterFillApp = "";
        if(waterFillApp == "1" || waterFillApp == "True")
        {
            validatedWaterFillApp = "True";
        }

        lblStationName.Text = stationName;
        lblMachineId.Text = ditaminID;
        lblTransferBay.Text = transferBay;
        lblFlowRate.Text = flowRate;
        lblWaterFillApp.Text = validatedWaterFillApp;
    }

    private async void onSubmit(object sender, EventArgs e)
    {
        // Drivers at Bedfordview get no action and no message from this button.
        if (AllVars.loggedInDriver.driverLocationName == "Bedfordview")
        {
            
        }
        else
        {
            if (lblWaterFillApp.Text == "True")
            {
                // A bay of "" or "0" counts as no transfer bay.
                if (lblTransferBay.Text != "" && lblTransferBay.Text != "0")
                {
                    // If the lookup has not finished or found no matching name, SelectedStation is
                    // null and every check is false, so the missing-device alert shows.
                    if (Models.Stations.SelectedStation?.Measurement1 == true || Models.Stations.SelectedStation?.Measurement2 == true || Models.Stations.SelectedStation?.Measurement3 == true || Models.Stations.SelectedStation?.Measurement4 == true)
                    {
                        // The entry page is pushed before the popup is removed; both are awaited
                        // in that order.
                        await Navigation.PushAsync(new InputinfoPage()); await MopupService.Instance.PopAsync(true);
                    }
                    else
                    {
                        if (Application.Current.MainPage != null) await Application.Current.MainPage.DisplayAlert("Error", "This station doesn't have any input logging devices, please add this station somewhere else if it dosen't have this, if this is wront please get Alex to check the database", "ok");
                    }
                }
                else
                {
                    if (Application.Current.MainPage != null) await Application.Current.MainPage.DisplayAlert("Error", "You must have an transferbay before you do anything on this page", "ok");
                }
            }
            else
            {
                if (Application.Current.MainPage != null) await Application.Current.MainPage.DisplayAlert("Error", "You must have waterfill enabled in the admin page before you do anything on this page", "ok");
            }
        }
    }

    private async void onMultiSelect(object sender, EventArgs e)
    {
        // Bedfordview drivers are skipped here too, with no alert.
        if (AllVars.loggedInDriver.driverLocationName != "Bedfordview")
        {
            if (lblWaterFillApp.Text == "True")
            {
                if (lblTransferBay.Text != "" && lblTransferBay.Text != "0")
                {
                    if (Models.Stations.SelectedStation?.Measurement1 == true || Models.Stations.SelectedStation?.Measurement2 == true || Models.Stations.SelectedStation?.Measurement3 == true || Models.Stations.SelectedStation?.Measurement4 == true)
                    {
                        // Same checks as onSubmit, but the entry page is opened with "True" for
                        // the several-station mode.
                        await Navigation.PushAsync(new InputinfoPage("True")); await MopupService.Instance.PopAsync(true);
                    }
                    else
                    {
                        if (Application.Current.MainPage != null) await Application.Current.MainPage.DisplayAlert("Error", "This station doesn't have any input logging devices, please add this station somewhere else if it dosen't have this, if this is wront please get Alex to check the database", "ok");
                    }
                }
                else
                {
                    if (Application.Current.MainPage != null) await Application.Current.MainPage.DisplayAlert("Error", "You must have an transferbay before you do anything on this page", "ok");
                }
            }
            else
            {
                if (Application.Current.MainPage != null) await Application.Current.MainPage.DisplayAlert("Error", "You must have waterfill enabled in the admin page before you do anything on this page", "ok");
            }
        }
    }

    private async void onClose(object sender, EventArgs e)
    {
        await MopupService.Instance.PopAsync(true);
    }
}
