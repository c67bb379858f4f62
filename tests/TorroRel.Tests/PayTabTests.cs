/*
 * Walks the pay tab's Pay_VM through its steps: card, nearby station, pump or charge point,
 * mileage, PIN and start. It taps commands and waits for the view or the named Border frame each
 * step should show. xUnit calls InitializeAsync before and DisposeAsync after each fact. Setup
 * stores cards 1001 and 1003 and records the open tab, the pending transaction and which cards
 * already existed. Teardown restores those and deletes only the cards it added. NewView waits for
 * a new CurrentView, Step for a frame to become visible, and PrepareStart chains the Steps. The
 * last test calls the private SetStatus through reflection.
 */
using System.Reflection;
using Mopups.Services;
using Sharpnado.Tabs;
using TorroRel.Data;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Host;
using TorroRel.Services.Interfaces;
using TorroRel.ViewModels;
using TorroRel.ViewModels.TNDpay;
using TorroRel.Views.CardData;
using TorroRel.Views.TNDpay;

namespace TorroRel.Tests;

/// <summary>The Pay tab (TNDpay) against the backend's payment stand-in: card 1001 (PIN 4711, needs
/// mileage) and 1003 (its customer is locked), fuel stations 101/102 and charging 104 near Munich.</summary>
[Collection("app")]
public class PayTabTests(AppFixture app) : IAsyncLifetime
{
    readonly Pay_VM vm = app.Get<Pay_VM>();
    readonly Home_VM home = app.Get<Home_VM>();
    readonly IDatabase db = app.Get<IDatabase>();
    /// <summary>
    /// IDs stored before the test, so teardown does not delete a card that was already there.
    /// </summary>
    List<int> storedBefore;
    int tabBefore;
    (bool, string) pendingBefore;

    public async Task InitializeAsync()
    {
        await AppFixture.CloseAllPopups();
        storedBefore = (await db.GetlistOfCards()).Select(c => c.ID).ToList();
        // The card number is kept as separate parts.
        await db.InsertOrUpdateCard(new Models.Card { ID = 1001, CardNumber = ["927600", "100123", "0042"] });
        await db.InsertOrUpdateCard(new Models.Card { ID = 1003, CardNumber = ["927600", "300543", "9"] });
        // Saved as a pair and written back together in DisposeAsync.
        pendingBefore = (UserSettings.PendingTransaction, UserSettings.PendingTransactionID);
        // Reads and sets the tab on the UI thread, because Home_VM drives the visible page.
        tabBefore = AppFixture.OnUi(() => home.SelectedIndex);
        AppFixture.OnUi(() => home.SelectedIndex = 0);
    }

    public async Task DisposeAsync()
    {
        await AppFixture.CloseAllPopups();
        // Unchecks the default-card box and restores the tab in one UI-thread call.
        HostPlatform.Ui.Invoke(() => { vm.ChkDefaultCard = false; home.SelectedIndex = tabBefore; });
        // Both settings are reset to their defaults rather than to earlier values.
        UserSettings.DefaultTNDpayCard = 0;
        UserSettings.IsEmobility = false;
        (UserSettings.PendingTransaction, UserSettings.PendingTransactionID) = pendingBefore;
        // Except keeps any card that existed before the test.
        foreach (var id in new[] { 1001, 1003 }.Except(storedBefore))
            await db.DeleteCard(id);
    }

    /// <summary>Taps the command and waits until Pay_VM has put a new view of that type in CurrentView.</summary>
    async Task NewView<T>(System.Windows.Input.ICommand command, object parameter)
    {
        bool changed = false;
        // Sets the flag on any CurrentView change.
        System.ComponentModel.PropertyChangedEventHandler seen = (_, e) => changed |= e.PropertyName == nameof(Pay_VM.CurrentView);
        vm.PropertyChanged += seen;
        try
        {
            AppFixture.Tap(command, parameter);
            // The flag, the type and !IsLoading are all required. A CurrentView that is already of
            // type T from an earlier step therefore cannot end the wait before the tap takes
            // effect.
            await AppFixture.Until(() => changed && vm.CurrentView is T && !vm.IsLoading);
        }
        finally { vm.PropertyChanged -= seen; }
    }

    /// <summary>
    /// Reads the visibility of a named Border in the current view on the UI thread.
    /// </summary>
    bool Shows(string frame) => AppFixture.OnUi(() => vm.CurrentView.FindByName<Border>(frame).IsVisible);

    async Task Step(System.Windows.Input.ICommand command, object parameter, string nextFrame)
    {
        AppFixture.Tap(command, parameter);
        // Each step counts as done only when the next frame is visible.
        await AppFixture.Until(() => Shows(nextFrame));
    }

    /// <summary>
    /// Sets an Entry's text on the UI thread, where the next command can read it.
    /// </summary>
    void Type(string entry, string text) => AppFixture.OnUi(() => vm.CurrentView.FindByName<Entry>(entry).Text = text);

    /// <summary>From the pump (or charge point) to the start button: mileage 121000, PIN 4711 (none: stop at the PIN).</summary>
    async Task PrepareStart(object pumpOrEvse, string pin = "4711")
    {
        // Branches on the current view. Fuel goes pump, then fuel with goods code 4, then mileage.
        // Charging goes charge point, then mileage.
        var fuel = vm.CurrentView is PrepareTNDpayFuel;
        await AppFixture.Until(() => Shows("frmSelectPump"));
        if (fuel)
        {
            await Step(vm.SelectPumpCommand, pumpOrEvse, "frmSelectFuel");
            await Step(vm.SelectFuelCommand, 4, "frmSelectMileage");
        }
        else await Step(vm.SelectChargePointCommand, pumpOrEvse, "frmSelectMileage");
        Type("entMileage", "121000");
        await Step(vm.SelectMileageCommand, null, "frmSelectPin");
        // With no PIN, the flow stops at the PIN frame with the entry left empty.
        if (pin == null) return;
        Type("entPin", pin);
        await Step(vm.SelectPinCommand, null, "frmStart");
    }

    async Task StartAndCancel()
    {
        int shown = HostPlatform.Log.Count;
        await Step(vm.StartTransactionCommand, null, "frmTransactionCommunication");
        // Cancels only once the view model offers the cancel button.
        await AppFixture.Until(() => vm.ShowCancelTransactionButton);
        AppFixture.Tap(vm.CancelTransactionCommand);
        await AppFixture.Until(() => vm.Status == "Vorgang vom Benutzer abgebrochen", 30);
        Assert.Contains("[toast] Vorgang wurder abgebrochen", AppFixture.Shown(shown));
        // After a cancel, the view returns to the station list.
        Assert.IsType<SelectStation>(AppFixture.OnUi(() => vm.CurrentView));
    }

    [Fact]
    public async Task J22_PayLogo_OpensTheTab_WithTheStoredCards_DefaultCard_AddAndRequestCard()
    {
        UserSettings.DefaultTNDpayCard = 4242;  // a default card no longer stored: the card list shows
        // Taps the pay logo tab button of the main page on the UI thread.
        HostPlatform.Ui.Invoke(() => app.Window.Page.FindByName<TabButton>("logo").Tap());
        await AppFixture.Until(() => vm.NoDefaultCard && vm.ListOfCards?.Count > 0);

        // Index 4 is the pay tab, and its view must be visible.
        Assert.True(AppFixture.OnUi(() => home.SelectedIndex == 4 && app.Get<Views.Pay>().IsVisible));
        Assert.All(new[] { 1001, 1003 }, id => Assert.Contains(vm.ListOfCards, c => c.ID == id));

        // Checking the box before choosing a card stores that card as the default.
        AppFixture.OnUi(() => vm.ChkDefaultCard = true);
        await NewView<SelectStation>(vm.SelectCardCommand, 1001);
        Assert.Equal(1001, UserSettings.DefaultTNDpayCard);
        // Changing the card clears the default back to 0 and shows the list again.
        AppFixture.Tap(vm.ChangeCardCommand);
        await AppFixture.Until(() => vm.NoDefaultCard && UserSettings.DefaultTNDpayCard == 0);

        AppFixture.Tap(vm.AddCardCommand);
        await AppFixture.Until(() => AppFixture.TopPopup<AddCard>() != null);
        await AppFixture.CloseAllPopups();
        AppFixture.Tap(vm.RequestCardCommand);
        await AppFixture.Until(() => AppFixture.TopPopup<Views.popGettingCustomer>() != null);
    }

    [Fact]
    public async Task J23_LockedCustomer_ShowsCardNotValid_AndAnUnboundCardIsBoundToThisDevice()
    {
        // Card 1003 leads to the not-valid view instead of the station list.
        await NewView<CardNotValidForTNDpay>(vm.SelectCardCommand, 1003);
        var notValid = AppFixture.OnUi(() => vm.CurrentView);
        Assert.Contains("TNDpay gesperrt", AppFixture.OnUi(() => notValid.FindByName<Label>("txtText").Text));

        // The view has a single button, which leads back to the card list.
        HostPlatform.Ui.Invoke(() => ((IVisualTreeElement)notValid).GetVisualTreeDescendants().OfType<Button>().Single().SendClicked());
        await AppFixture.Until(() => vm.NoDefaultCard && vm.ListOfCards?.Count > 0);

        await NewView<SelectStation>(vm.SelectCardCommand, 1001);
        // Choosing card 1001 binds it to this device: the service reports the local identifier as
        // the card's IMEI.
        var status = await app.Get<ITNDPay_API>().GetCardSecurityStatusAsync(1001);
        Assert.Equal(await db.GetLocalIdentifier(), status.IMEI);
    }

    [Fact]
    public async Task J24_NearbyStations_SortedByDistance_NoneInRange_AndOneThatCannotLoadShowsTheError()
    {
        await NewView<SelectStation>(vm.SelectCardCommand, 1001);
        // Only the two nearby fuel stations are listed, nearest first.
        Assert.Equal([101, 102], vm.StationList.Select(s => s.stationID));
        Assert.True(vm.StationList[0].distance < vm.StationList[1].distance);
        var listed = vm.StationList[0].distance;
        await NewView<PrepareTNDpayFuel>(vm.SelectStationCommand, 101);
        // The distance shown in the list is carried over to the selected station.
        Assert.Equal(listed, vm.SelectedStation.distance);
        await NewView<PrepareTNDpayFuel>(vm.SelectStationCommand, 201);  // a Tokheim terminal needs the PIN, the next one not
        Assert.True(vm.NeedPin);
        await NewView<PrepareTNDpayFuel>(vm.SelectStationCommand, 101);
        // Selecting station 101 again resets NeedPin, so the flag does not stay from the previous
        // station.
        Assert.False(vm.NeedPin);

        HostPlatform.Options.Location = new Location(53.55, 9.99); // Hamburg: nothing within 50 km
        try
        {
            // Reloads the stations at the new location, which leads to the no-site view. The
            // finally puts Munich back for later tests.
            await NewView<NoSiteInRange>(vm.ResetStationCommand, null);
        }
        finally { HostPlatform.Options.Location = AppFixture.Munich; }

        await NewView<SelectStation>(vm.SelectStationCommand, 103); // not a pay station: the service cannot load it
        // The error appears in a popup on the Mopups stack.
        await AppFixture.Until(() => MopupService.Instance.PopupStack.OfType<popTNDpayError>().Any());
        Assert.Equal("Aktuell besteht keine Verbindung zu dieser Station, bitte versuche es später.", app.Get<popTNDpayError_VM>().Message);
        // The view stays on the station list, and this failure does not set the connection-error
        // flag.
        Assert.True(AppFixture.OnUi(() => vm.CurrentView is SelectStation && !vm.NoConnectionToApi));

        // A direct call with radius 200 returns nothing. The number is card 1001's three parts
        // joined.
        Assert.Empty(await app.Get<ITNDPay_API>().GetStationsNearby(AppFixture.Munich, 200, 9276001001230042));   // 451
        // That call still reaches Pay_VM, which shows the API's error text.
        Assert.True(AppFixture.OnUi(() => vm.NoConnectionToApi && vm.ApiErrorMessage == "Der gewählte Radius ist zu groß"));
        // Cleared so the flag does not leak into later tests.
        AppFixture.OnUi(() => vm.NoConnectionToApi = false);
    }

    [Fact]
    public async Task J25_Fuel_RunsFromPumpToSuccessWithTheStandInsAmount_AndOneIsCancelled()
    {
        await NewView<SelectStation>(vm.SelectCardCommand, 1001);
        await NewView<PrepareTNDpayFuel>(vm.SelectStationCommand, 101);
        await PrepareStart(1);
        Assert.Equal(3, AppFixture.OnUi(() => ((Layout)vm.CurrentView.FindByName<Grid>("grdSelectFuel").Children[0]).Count));
        var prices = AppFixture.OnUi(() => ((IVisualTreeElement)vm.CurrentView.FindByName<Grid>("grdSelectFuel")).GetVisualTreeDescendants()
            .OfType<Label>().Where(l => l.FormattedText != null).Select(l => string.Concat(l.FormattedText.Spans.Select(s => s.Text))).ToList());
        Assert.Contains("1.659 €", prices);

        await Step(vm.StartTransactionCommand, null, "frmTransactionCommunication");
        // Allows up to 40 for the whole flow to complete.
        await AppFixture.Until(() => vm.Status == "Tankvorgang abgeschlossen", 40);
        // Status code 5 marks success, here with 35.0 as the dispensed value.
        Assert.Equal((5, 35.0), (vm.CurrentState.statusCode, vm.CurrentState.value));
        // The amount is the value times the listed price of 1.659, compared to two decimals.
        Assert.Equal(Math.Round(35 * 1.659, 2), vm.CurrentState.amount, 2);
        // A finished transaction clears the pending flag.
        Assert.False(UserSettings.PendingTransaction);

        await NewView<PrepareTNDpayFuel>(vm.SelectStationCommand, 101);
        // Only one PrepareTNDpayFuel may still be subscribed, so each new view has replaced the
        // handler of the one before.
        Assert.Single(Pay_VM.onPumpSelected.GetInvocationList(), d => d.Target is PrepareTNDpayFuel); // earlier views left
        await PrepareStart(2);
        await StartAndCancel();
    }

    [Fact]
    public async Task J25_IndoorPump_ShowsTheOpenAmountToPay()
    {
        await NewView<SelectStation>(vm.SelectCardCommand, 1001);
        await NewView<PrepareTNDpayFuel>(vm.SelectStationCommand, 102);
        await AppFixture.Until(() => Shows("frmSelectPump"));
        // Station 102 is post-pay, so the pump offers to pay an open amount.
        Assert.True(vm.IsPostPay);

        await Step(vm.SelectPumpCommand, 4, "frmSelectFuel");
        var texts = AppFixture.OnUi(() => ((IVisualTreeElement)vm.CurrentView.FindByName<Grid>("grdSelectFuel"))
            .GetVisualTreeDescendants().OfType<Button>().Select(b => b.Text).ToList());
        // Pump 4 offers only the pay-now button in the fuel grid.
        Assert.Equal(["JETZT BEZAHLEN"], texts);
        // The fuel is selected by the goods group code taken from the pump's transaction.
        await Step(vm.SelectFuelCommand, vm.SelectedPump.transactionDetails.goodsGroupCode, "frmSelectMileage");
        Assert.Equal("Diesel", vm.SelectedFuel.name);
    }

    [Fact]
    public async Task J25_MissingPin_ShowsTheFrame_AndAWrongPinReopensPinEntry()
    {
        await NewView<SelectStation>(vm.SelectCardCommand, 1001);
        await NewView<PrepareTNDpayFuel>(vm.SelectStationCommand, 101);
        await PrepareStart(3, pin: null);
        Assert.False(Shows("frmStart"));

        var missingPin = AppFixture.OnUi(() => vm.CurrentView.FindByName<Border>("frmMissingPin"));
        bool flashed = false;
        // Records whether the missing-PIN frame ever became visible, because it may hide again
        // before a poll could see it.
        missingPin.PropertyChanged += (_, e) => flashed |= e.PropertyName == nameof(Border.IsVisible) && missingPin.IsVisible;
        AppFixture.Tap(vm.SelectPinCommand);
        await AppFixture.Until(() => flashed);

        Type("entPin", "1111");
        // A wrong PIN still passes the entry step and is rejected only at start.
        await Step(vm.SelectPinCommand, null, "frmStart");
        int shown = HostPlatform.Log.Count;
        AppFixture.Tap(vm.StartTransactionCommand);
        // After the rejection, the PIN frame shows again and the start frame is hidden.
        await AppFixture.Until(() => Shows("frmSelectPin") && !Shows("frmStart"));
        Assert.Contains("[toast] Falscher PIN", AppFixture.Shown(shown));
        Assert.False(vm.IsCommunicating);

        // A PIN that is no number, and a start the service refuses with its own text, leave the fields editable too.
        foreach (var (pin, mileage, toast) in new[] { ("47a1", "121000", "Ups, da hat was nicht funktioniert..."), ("4711", "0", "MILEAGE MISSING") })
        {
            Type("entPin", pin);
            Type("entMileage", mileage);
            await Step(vm.SelectPinCommand, null, "frmStart");
            shown = HostPlatform.Log.Count;
            AppFixture.Tap(vm.StartTransactionCommand);
            await AppFixture.Until(() => AppFixture.Shown(shown).Contains("[toast] " + toast) && !vm.IsCommunicating);
        }
    }

    [Fact]
    public async Task J26_Charging_InEmobilityMode_StartsPollsStops_AndTheActiveProcessIsShown()
    {
        UserSettings.IsEmobility = true;
        // The first status request finds nothing (an id the service does not know yet): the observer waits for one.
        var active = app.Get<ActiveChargingProcess_VM>();
        // A status request for this ID finds nothing, which the observer must wait through.
        UserSettings.PendingTransactionID = "not known yet";
        var observing = active.StartObserver();
        await Task.Delay(300);
        // After 300 ms the observer has not failed on the unknown ID.
        Assert.False(observing.IsFaulted);
        // Starts charging directly through the API. Storing the returned ID lets the running
        // observer pick it up.
        UserSettings.PendingTransactionID = (await app.Get<ITNDPay_API>().StartTNDpayPower(1001, "DE*LTR*E104*1")).Item2;
        await observing.WaitAsync(TimeSpan.FromSeconds(30));
        Assert.StartsWith("Ladevorgang ist abgeschlossen", active.StatusText);

        await NewView<SelectStation>(vm.SelectCardCommand, 1001);
        // In charging mode, only station 104 is nearby.
        Assert.Equal([104], vm.StationList.Select(s => s.stationID));
        await NewView<PrepareTNDpayPower>(vm.SelectStationCommand, 104);
        Assert.Equal(3, vm.ListOfChargePoints.Count);

        await PrepareStart("DE*LTR*E104*1");
        await Step(vm.StartTransactionCommand, null, "frmTransactionCommunication");
        await AppFixture.Until(() => vm.Status == "Tankvorgang abgeschlossen", 40);
        // The charged amount is 18.5 times 0.49, compared to two decimals.
        Assert.Equal(Math.Round(18.5 * 0.49, 2), vm.CurrentState.amount, 2);

        await NewView<PrepareTNDpayPower>(vm.SelectStationCommand, 104);
        await PrepareStart("DE*LTR*E104*2");
        await StartAndCancel();

        await NewView<PrepareTNDpayPower>(vm.SelectStationCommand, 104);
        Assert.Single(Pay_VM.onEvseSelected.GetInvocationList(), d => d.Target is PrepareTNDpayPower); // earlier views left
        await PrepareStart("DE*LTR*E104*1");
        await Step(vm.StartTransactionCommand, null, "frmTransactionCommunication");
        // Tapping the pay tab while charging must switch to the active-charging view.
        HostPlatform.Ui.Invoke(() => Home_VM.onPayTapped()); // the pay tab opened again while it charges
        await AppFixture.Until(() => vm.CurrentView is ActiveChargingProcess && active.StatusText?.StartsWith("Ladevorgang ist abgeschlossen") == true, 30);
        await AppFixture.Until(() => vm.Status == "Tankvorgang abgeschlossen", 30);
        // Confirming the finished process returns to the card list.
        AppFixture.Tap(active.OkCommand);
        await AppFixture.Until(() => vm.NoDefaultCard && vm.ListOfCards?.Count > 0);
        // Afterwards the pending flag and ID are both cleared.
        Assert.Equal((false, ""), (UserSettings.PendingTransaction, UserSettings.PendingTransactionID));
    }

    [Fact]
    public void SetStatus_Waiting_Running_SuccessWithAmount_SystemErrorCode_UserAbort()
    {
        // SetStatus is private, so it is called through reflection. Show returns the status text,
        // image and cancel-button flag for a given state.
        var setStatus = typeof(Pay_VM).GetMethod("SetStatus", BindingFlags.NonPublic | BindingFlags.Instance);
        (string, string, bool) Show(int code, double amount = 0, int error = 0) => AppFixture.OnUi(() =>
        {
            setStatus.Invoke(vm, [new Models.TransactionState { statusCode = code, amount = amount, errorCode = error }]);
            return (vm.Status, vm.StatusImage, vm.ShowCancelTransactionButton);
        });

        // Codes 1 and 3 keep the cancel button, and code 4 (running) hides it.
        Assert.Equal(("Einen Moment bitte", "Icons/waiting.gif", true), Show(1));
        Assert.Equal(("Säule ist reserviert, Vorgang kann gestartet werden", "Icons/noozle.png", true), Show(3));
        Assert.Equal(("Vorgang läuft", "Icons/noozle.png", false), Show(4));
        // Codes 5 and 10 both report success with the amount. The interpolation formats it in the
        // current culture, as the app's text does.
        Assert.StartsWith($"Vorgang über {58.07}€ abgeschlossen", Show(5, 58.07).Item1);
        Assert.StartsWith($"Vorgang über {12.5}€ abgeschlossen", Show(10, 12.5).Item1);
        // Code 6 puts the error code into the text, and code 7 marks a user abort.
        Assert.Equal(("Vorgang vom System abgebrochen (Fehler 110)", "Icons/cancel.png", false), Show(6, error: 110));
        Assert.Equal(("Vorgang vom Benutzer abgebrochen", "Icons/cancel.png", false), Show(7));
    }
}
