/*
 * Drives the Card tab the way a user does, against the backend's cards. InitializeAsync saves the
 * stored cards, the card settings and the selected tab, deletes the cards and opens tab 1.
 * DisposeAsync deletes whatever the test stored, puts the saved cards and settings back, and
 * reruns Retry so the tab reloads from them. Each test taps commands with Run, which waits until
 * an async command has finished. It reaches popup view models through Open and adds cards through
 * the AddCard form. It checks view models, stored cards, settings and the platform log. Tests run
 * by method name, so Z_J18 runs last.
 */
using CommunityToolkit.Mvvm.Input;
using TorroRel.Data;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Host;
using TorroRel.ViewModels;
using TorroRel.ViewModels.CardData;
using TorroRel.Views;
using TorroRel.Views.CardData;
using CardModel = TorroRel.Models.Card;

namespace TorroRel.Tests;

/// <summary>The Card tab against the backend's cards 1001 (927600 100123 0042, PIN 4711, company wants
/// contact) and 1002 (927600 200678 7, PIN 1234, prepaid 150 €). Each test starts without stored cards.</summary>
[Collection("app")]
public class CardTabTests(AppFixture app) : IAsyncLifetime
{
    /// <summary>
    /// xunit builds a new instance for each test, so these are resolved again from the shared app's
    /// DI every time.
    /// </summary>
    readonly Card_VM card = app.Get<Card_VM>();
    readonly UserProfile_VM profile = app.Get<UserProfile_VM>();
    readonly Home_VM home = app.Get<Home_VM>();
    readonly IDatabase db = app.Get<IDatabase>();
    /// <summary>
    /// The cards stored before the test. DisposeAsync inserts them again.
    /// </summary>
    List<CardModel> storedBefore;
    (int, int, int) before;

    /// <summary>
    /// On a first launch, waits until the type popup has appeared, so that CloseAllPopups can close
    /// it. Otherwise it could open during the test.
    /// </summary>
    public async Task InitializeAsync()
    {
        // On a first launch the app asks for the product type a second after it starts: let that come first.
        if (VersionTracking.IsFirstLaunchEver && !UserSettings.TypeIsSet)
            await AppFixture.Until(() => app.Get<popSelectType>().Parent != null);
        await AppFixture.CloseAllPopups();
        storedBefore = await db.GetlistOfCards();
        // The settings and tab are read before the cards are deleted, so DisposeAsync gets back
        // exactly what the test started with.
        before = (UserSettings.LastSelectedCard, UserSettings.DefaultTNDpayCard, AppFixture.OnUi(() => home.SelectedIndex));
        foreach (var c in storedBefore)
            await db.DeleteCard(c.ID);
        // Tab 1 is the UserProfile view, where the card views are shown.
        AppFixture.OnUi(() => home.SelectedIndex = 1);
    }

    public async Task DisposeAsync()
    {
        await AppFixture.CloseAllPopups();
        foreach (var c in await db.GetlistOfCards())
            await db.DeleteCard(c.ID);
        foreach (var c in storedBefore)
            await db.InsertOrUpdateCard(c);
        (UserSettings.LastSelectedCard, UserSettings.DefaultTNDpayCard, var tab) = before;
        // Runs after the cards and settings are restored, so the reload reads the restored
        // selection.
        await Run(card.RetryCommand);
        AppFixture.OnUi(() => home.SelectedIndex = tab);
    }

    /// <summary>Taps the command and waits until it has run to its end.</summary>
    static Task Run(IAsyncRelayCommand command, object parameter = null)
    {
        // Tap returns once the UI is idle, but an async command can still be awaiting. Polling
        // IsRunning waits until it really ends.
        AppFixture.Tap(command, parameter);
        return AppFixture.Until(() => !command.IsRunning);
    }

    static async Task<TVm> Open<TPopup, TVm>(IAsyncRelayCommand command, object parameter = null) where TPopup : Mopups.Pages.PopupPage
    {
        await Run(command, parameter);
        // Polls until the top popup is of the expected type and its BindingContext holds the
        // expected view model.
        await AppFixture.Until(() => AppFixture.TopPopup<TPopup>()?.BindingContext is TVm);
        return AppFixture.OnUi(() => (TVm)AppFixture.TopPopup<TPopup>().BindingContext);
    }

    static async Task Verify(AddCard_VM vm, string block2, string block3, string pin)
    {
        // All three fields are set in one UI call, so verification sees them together.
        AppFixture.OnUi(() => (vm.Numberblock2, vm.Numberblock3, vm.PIN) = (block2, block3, pin));
        await Run(vm.VerificationCommand);
    }

    /// <summary>Adds a card as the user does: the AddCard form from the Card tab, number and PIN.</summary>
    async Task Add(string block2, string block3, string pin)
    {
        // The form closes only after a successful verification. The assert below therefore shows
        // the card was accepted.
        await Verify(await Open<AddCard, AddCard_VM>(card.AddCardCommand), block2, block3, pin);
        Assert.Null(AppFixture.TopPopup<AddCard>());
    }

    async Task AddBoth()
    {
        // 1002 is added last. Adding selects the card, so after AddBoth the current card is 1002.
        await Add("100123", "0042", "4711");
        await Add("200678", "7", "1234");
    }

    /// <summary>Leaves the Card tab and comes back, which clears its badge.</summary>
    void ReopenCardTab() => AppFixture.OnUi(() => { home.SelectedIndex = 0; home.SelectedIndex = 1; return 0; });

    static T Ui<T>(Func<T> f) => AppFixture.OnUi(f);

    /// <summary>Waits until the TNDpay status message tells the text; it arrives in the background.</summary>
    Task TNDpayStatus(string text) => AppFixture.Until(async () =>
    {
        // Each poll closes the previous message first, so the popMessage read is the new one.
        await AppFixture.CloseAllPopups();
        await Run(card.TNDpayStatusCommand);
        return Ui(() => AppFixture.TopPopup<popMessage>().FindByName<Label>("txtText").Text) == text;
    });

    [Fact]
    public async Task J10_ViewCard_NoCardWhenNone_ThenCurrentCardCreditTransactionsAndTNDpayBadge()
    {
        await Run(profile.FetchDataCommand);
        // With no stored card, fetching the data shows the NoCard view.
        Assert.IsType<NoCard>(Ui(() => profile.CurrentView));
        // The tab's model, as the app builds it, sets the view it shows on the UI thread.
        var onUi = new List<bool>();
        var built = Ui(() =>
        {
            // A fresh UserProfile_VM built like the app's one. Each PropertyChanged records
            // whether it was raised on the UI thread.
            var vm = new UserProfile_VM(app.Get<Views.CardData.Card>(), app.Get<TransactionList>(), app.Get<NoCard>(), app.Get<TorroRel.Services.Interfaces.IRepositoryFactory>());
            vm.PropertyChanged += (_, _) => onUi.Add(HostPlatform.Ui.IsUiThread);
            return vm;
        });
        await AppFixture.Until(() => built.CurrentView is NoCard);
        // Exactly one change, the switch to NoCard, and it was raised on the UI thread.
        Assert.Equal([true], onUi);

        await AddBoth();

        Assert.IsType<Views.CardData.Card>(Ui(() => profile.CurrentView));
        var current = Ui(() => card.CurrentCard);
        // 1002 is prepaid with 150. Its company comes with it from the backend.
        Assert.Equal((1002, true, 150.0), (current.ID, current.isPrepaid, current.CurrentPrepaidValue));
        Assert.Equal("Bäckerei Schmidt", current.Company.Name);
        var times = Ui(() => card.ListOfTransactions.Select(t => t.TimeOfTransaction).ToList());
        // The list shows between one and four transactions, newest first.
        Assert.InRange(times.Count, 1, 4);
        Assert.Equal(times.OrderByDescending(t => t), times);
        Assert.Equal("tndpaylogo", Ui(() => card.LantalorPayValidLogo));
        // Reads the first row the ListView built from its template: the texts of the Grid's labels
        // and the first stop of its gradient background.
        var (row, colour) = Ui(() =>
        {
            var list = ((IVisualTreeElement)profile.CurrentView).GetVisualTreeDescendants().OfType<ListView>().Single();
            var grid = (Grid)((ViewCell)((ITemplatedItemsView<Cell>)list).TemplatedItems[0]).View;
            return (grid.Children.OfType<Label>().Select(l => l.Text).ToList(), ((LinearGradientBrush)grid.Background).GradientStops[0].Color);
        });
        var first = Ui(() => card.ListOfTransactions[0]);
        // Row order: total as currency in the current culture, date as dd.MM.yy, time with " Uhr",
        // then product.
        Assert.Equal([first.Total.ToString("C"), first.TimeOfTransaction.ToString("dd.MM.yy"), first.TimeOfTransaction.ToString("HH:mm") + " Uhr", first.Product], row);
        Assert.Equal(Color.FromArgb("#FFC800"), colour);

        var stored = await db.GetCardByID(1002);
        stored.Name = "Bäckerei";
        await db.InsertOrUpdateCard(stored);
        // A name changed in the local store survives Retry: the card shown keeps "Bäckerei", and
        // loading has ended.
        await Run(card.RetryCommand);
        Assert.Equal((1002, "Bäckerei", false), Ui(() => (card.CurrentCard.ID, card.CurrentCard.Name, card.IsLoading)));

        // A selected card the server no longer knows leaves no current card: its buttons do nothing.
        UserSettings.LastSelectedCard = 9999;
        // 9999 is unknown to the backend, so after Retry there is no current card.
        await Run(card.RetryCommand);
        Assert.Null(Ui(() => card.CurrentCard));
        int shown = HostPlatform.Log.Count;
        // Each command is run with no current card. The asserts below need them to log no [error]
        // line and open no popup.
        foreach (var command in new[] { card.GetTransactionListCommand, card.OpenDeliveryNoteDispatchSettingsCommand, card.RequestCreditCommand, card.DisableCardCommand, card.CompanyFeedbackCommand })
            await Run(command);
        Assert.DoesNotContain(AppFixture.Shown(shown), l => l.StartsWith("[error]"));
        Assert.Null(AppFixture.TopPopup<Mopups.Pages.PopupPage>());
    }

    [Fact]
    public async Task J10_CreditBadge_OnlyWhenTheCreditRoseSinceItWasStored_NotAfterARename()
    {
        // Only the prepaid card 1002 is added, so it is current.
        await Add("200678", "7", "1234");
        // Leaving the tab and coming back clears the badge, giving the "0" baseline.
        ReopenCardTab();
        Assert.Equal("0", Ui(() => home.ShowCardBadge));

        var stored = await db.GetCardByID(1002);
        // The stored credit is lowered to 100, below the backend's 150. Retry then sees a rise,
        // shows badge "1" and stores 150.
        stored.CurrentPrepaidValue = 100;
        await db.InsertOrUpdateCard(stored);
        await Run(card.RetryCommand);
        Assert.Equal("1", Ui(() => home.ShowCardBadge));
        Assert.Equal(150, (await db.GetCardByID(1002)).CurrentPrepaidValue);

        // Clears the badge again before the rename, so only the rename could raise it.
        ReopenCardTab();
        Assert.Equal("0", Ui(() => home.ShowCardBadge));
        var rename = await Open<popRenameCard, popRenameCard_VM>(card.RenameCardCommand);
        // The rename popup loads its card after it opens, so this waits for 1002.
        await AppFixture.Until(() => rename.CurrentCard?.ID == 1002);
        AppFixture.OnUi(() => rename.NewName = "Bäckerei");
        await Run(rename.SaveCommand);
        Assert.Equal("Bäckerei", Ui(() => card.CurrentCard.Name));
        // A rename changes the stored card but not its credit, so no badge appears.
        Assert.Equal("0", Ui(() => home.ShowCardBadge));
    }

    [Fact]
    public async Task J11_AddCard_RefusesEmptyNumberAndShortPinBeforeAsking_CountsAWrongPin_StoresTheRightOne()
    {
        await Run(profile.FetchDataCommand);
        // The form is opened from the NoCard view here, as there is no card yet.
        var vm = await Open<AddCard, AddCard_VM>(app.Get<NoCard_VM>().AddCardCommand);
        int shown = HostPlatform.Log.Count;

        // An empty number and a two-digit PIN are both refused before any server request. The
        // refusal toast is logged exactly once over the two tries, and the wrong-PIN counter stays
        // 0.
        await Verify(vm, "", "", "4711");
        await Verify(vm, "100123", "0042", "47");
        Assert.Single(AppFixture.Shown(shown), "[toast] PIN oder Ausweisnummer falsch!");
        Assert.Equal(0, UserSettings.WrongPINCounter);

        // A well-formed but wrong PIN is counted. The hint shows, and the same form stays open.
        await Verify(vm, "100123", "0042", "1111");
        Assert.Equal(1, UserSettings.WrongPINCounter);
        Assert.True(Ui(() => vm.ShowPINisWrongHint));
        Assert.Same(vm, Ui(() => AppFixture.TopPopup<AddCard>().BindingContext));

        // The third block "42", without its leading zeros, still finds card 1001. Success resets
        // the counter, stores and selects the card, and switches to the Card view.
        await Verify(vm, "100123", "42", "4711");
        Assert.Null(AppFixture.TopPopup<AddCard>());
        Assert.Equal(0, UserSettings.WrongPINCounter);
        Assert.Equal([1001], (await db.GetlistOfCards()).Select(c => c.ID));
        Assert.Equal(1001, UserSettings.LastSelectedCard);
        Assert.IsType<Views.CardData.Card>(Ui(() => profile.CurrentView));
        Assert.Equal(1001, Ui(() => card.CurrentCard.ID));
    }

    [Fact]
    public async Task J11_PinLock_ThreeWrongPinsLockTheFormForTenMinutes_ThenItOpensAgain()
    {
        var vm = await Open<AddCard, AddCard_VM>(card.AddCardCommand);
        // The counter reaches 1 and then 2 with no lock; the third wrong PIN locks the form.
        await Verify(vm, "100123", "0042", "1111");
        await Verify(vm, "100123", "0042", "2222");
        Assert.False(Ui(() => vm.IsLocked));
        await Verify(vm, "100123", "0042", "3333");
        Assert.True(Ui(() => vm.IsLocked));
        // The lock lasts ten minutes, so just after locking the remaining time starts with "9:".
        Assert.StartsWith("Bitte versuche es in 9:", Ui(() => vm.LockTime));

        await Run(vm.CancelCommand);
        // Moves the lock start nine minutes back. One minute is left, so the form reopens locked
        // and shows "0:".
        UserSettings.AddCardLockedSince = DateTime.Now.AddMinutes(-9);
        vm = await Open<AddCard, AddCard_VM>(card.AddCardCommand);
        Assert.True(Ui(() => vm.IsLocked));
        Assert.StartsWith("Bitte versuche es in 0:", Ui(() => vm.LockTime));
        Assert.Empty(await db.GetlistOfCards());

        await Run(vm.CancelCommand);
        // Just over ten minutes ago, the lock has run out. The form opens unlocked and the
        // wrong-PIN counter is back to 0.
        UserSettings.AddCardLockedSince = DateTime.Now.AddMinutes(-10.1);
        vm = await Open<AddCard, AddCard_VM>(card.AddCardCommand);
        Assert.False(Ui(() => vm.IsLocked));
        Assert.Equal(0, UserSettings.WrongPINCounter);
        await Run(vm.CancelCommand);
    }

    [Fact]
    public async Task J12_SwitchCard_ListsStoredCards_AndTheSelectedOneBecomesCurrent()
    {
        await AddBoth();
        var list = await Open<popListCard, popListCard_VM>(card.SelectCardCommand);
        // The card list loads after the popup opens, so this waits until both stored cards are
        // listed.
        await AppFixture.Until(() => list.ListOfCards?.Count == 2);

        // The command takes the chosen card object from the popup's list, not an ID.
        await Run(list.SelectCommand, Ui(() => list.ListOfCards.Single(c => c.ID == 1001)));

        Assert.Null(AppFixture.TopPopup<popListCard>());
        Assert.Equal(1001, UserSettings.LastSelectedCard);
        // The company and prepaid flag now come from card 1001.
        Assert.Equal(("Spedition Huber GmbH", false), Ui(() => (card.CurrentCard.Company.Name, card.CurrentCard.isPrepaid)));
    }

    [Fact]
    public async Task J13_RenameCard_StoresTheNameAndShowsIt()
    {
        await Add("100123", "0042", "4711");
        // Writes a stored identifier directly, so the asserts below can show that renaming leaves
        // it alone.
        await db.UpdateItem(new Models.CardDBModel { ID = 1001, Name = "927600 100123 0042", Identifier = "Flotte 7" });
        var vm = await Open<popRenameCard, popRenameCard_VM>(card.RenameCardCommand);
        // The popup fills in the current name, which it loads after it opens.
        await AppFixture.Until(() => vm.NewName == "927600 100123 0042");

        AppFixture.OnUi(() => vm.NewName = "Firmenwagen");
        await Run(vm.SaveCommand);

        Assert.Null(AppFixture.TopPopup<popRenameCard>());
        var stored = await db.GetCardByID(1001);
        Assert.Equal(("Firmenwagen", "Flotte 7"), (stored.Name, stored.Identifier));   // the stored identifier stays
        Assert.Equal("Firmenwagen", Ui(() => card.CurrentCard.Name));
    }

    [Fact]
    public async Task J14_RemoveCard_FallsBackToTheFirstStoredCard_AndTheLastOneLeavesNoCard()
    {
        await AddBoth();
        // 1002, the current card, is removed first. Both card settings fall back to 0, and the
        // remaining stored card, 1001, becomes current.
        await Run((await Open<popRemoveCard, popRemoveCard_VM>(card.DeleteCardCommand)).OKCommand);

        Assert.Equal([1001], (await db.GetlistOfCards()).Select(c => c.ID));
        Assert.Equal((0, 0), (UserSettings.LastSelectedCard, UserSettings.DefaultTNDpayCard));
        Assert.Equal(1001, Ui(() => card.CurrentCard.ID));

        // Removing the last card switches the tab back to the NoCard view.
        await Run((await Open<popRemoveCard, popRemoveCard_VM>(card.DeleteCardCommand)).OKCommand);
        Assert.Empty(await db.GetlistOfCards());
        Assert.IsType<NoCard>(Ui(() => profile.CurrentView));
    }

    [Fact]
    public async Task J15_TransactionHistory_NewestFirst_DetailsSendTheReceiptCopy()
    {
        await Add("100123", "0042", "4711");
        var list = await Open<TransactionList, TransactionList_VM>(card.GetTransactionListCommand);
        // The list fills in the background, so this waits until loading has ended and the list
        // holds entries.
        await AppFixture.Until(() => !list.IsBusy && list.ListOfTransactions.Count > 0);
        var times = Ui(() => list.ListOfTransactions.Select(t => t.TimeOfTransaction).ToList());
        Assert.Equal(times.OrderByDescending(t => t), times);
        var tour = Ui(() => list.ListOfTransactions.Single(t => t.ReceiptID == 77003));
        Assert.Equal(("LANTALOR München Mitte", "Tour 17"), (tour.StationName, tour.Information));

        var details = await Open<popTransactionDetails, popTransactionDetails_VM>(list.ShowTransactionDetailsCommand, tour);
        // Waits until the details have loaded this transaction and know the e-mail address is
        // verified.
        await AppFixture.Until(() => details.SelectedTransaction == tour && details.EMailIsVerified);
        // Tap rather than Run: Run would wait for the command to end, and the popup would be gone
        // before the banner could be checked.
        AppFixture.Tap(details.SendNoteCommand);
        // The banner shows while the popup pauses before it closes.
        await AppFixture.Until(() => details.RequestSuccess && AppFixture.TopPopup<popTransactionDetails>() != null);
        await AppFixture.Until(() => !details.SendNoteCommand.IsRunning);

        Assert.Null(AppFixture.TopPopup<popTransactionDetails>());
        var other = Ui(() => list.ListOfTransactions.First(t => t != tour));
        // The details view model is reused: it now shows the other transaction, and the success
        // flag from the last send is back to false.
        await Open<popTransactionDetails, popTransactionDetails_VM>(list.ShowTransactionDetailsCommand, other);
        await AppFixture.Until(() => details.SelectedTransaction == other);
        Assert.False(Ui(() => details.RequestSuccess));
        // Closing the details returns to the transaction list, which closes only through Back.
        await Run(details.CloseCommand);
        Assert.NotNull(AppFixture.TopPopup<TransactionList>());
        await Run(list.BackCommand);
        Assert.Null(AppFixture.TopPopup<TransactionList>());

        // Transactions of a card the server does not answer for: the error shows and the list stops its busy sign.
        await Ui(() => list.Setup(9999));
        Assert.Equal((true, false), Ui(() => (list.TransactionsError, list.IsBusy)));
    }

    [Fact]
    public async Task J16_DeliveryNoteSettings_FailureKeepsTheForm_NeedConformationAsksToConfirm_SuccessCloses()
    {
        await Add("200678", "7", "1234");
        var vm = await Open<DeliveryNoteDispatchSettings, DeliveryNoteDispatch_VM>(card.OpenDeliveryNoteDispatchSettingsCommand);

        // An empty address with automatic dispatch on fails. The form stays open and asks for no
        // confirmation.
        AppFixture.OnUi(() => (vm.SelectedCard.EMailAdress, vm.SelectedCard.AutomatedDeliveryNoteDispatch) = ("", true));
        await Run(vm.ChangeEMailAdressCommand);
        Assert.False(Ui(() => vm.ShowConfirmation));
        Assert.NotNull(AppFixture.TopPopup<DeliveryNoteDispatchSettings>());

        // A valid address with dispatch off succeeds, and the form shows the confirmation step.
        AppFixture.OnUi(() => (vm.SelectedCard.EMailAdress, vm.SelectedCard.AutomatedDeliveryNoteDispatch) = ("anna@baeckerei-schmidt.example", false));
        await Run(vm.ChangeEMailAdressCommand);
        Assert.True(Ui(() => vm.ShowConfirmation));
        await Run(vm.CloseCommand);

        vm = await Open<DeliveryNoteDispatchSettings, DeliveryNoteDispatch_VM>(card.OpenDeliveryNoteDispatchSettingsCommand);
        // Reopening the form starts without the confirmation step.
        Assert.False(Ui(() => vm.ShowConfirmation));
        var entry = Ui(() => ((IVisualTreeElement)AppFixture.TopPopup<DeliveryNoteDispatchSettings>()).GetVisualTreeDescendants().OfType<Entry>().Single());
        AppFixture.OnUi(() => entry.Text = "anna@baeckerei-schmidt.example");
        // Deleting the address clears both the view model's address and the Entry's text.
        await Run(vm.DeleteAdressCommand);
        Assert.Equal(("", ""), Ui(() => (vm.SelectedCard.EMailAdress, entry.Text)));
        AppFixture.OnUi(() => vm.SelectedCard.EMailAdress = "");
        // An empty address saved this time succeeds, and the form closes.
        await Run(vm.ChangeEMailAdressCommand);
        Assert.Null(AppFixture.TopPopup<DeliveryNoteDispatchSettings>());
    }

    [Fact]
    public async Task J17_RequestCredit_OkAsksTheIssuerAndCloses_CancelCloses()
    {
        await Add("200678", "7", "1234");
        AppFixture.Tap(card.RequestCreditCommand);
        // The request popup is already on top once Tap returns, so its view model is read straight
        // away.
        var vm = Ui(() => (popRequestCredit_VM)AppFixture.TopPopup<popRequestCredit>().BindingContext);
        int shown = HostPlatform.Log.Count;

        AppFixture.Tap(vm.cmdOK);
        // OK closes the popup only after the request has gone out, so this polls.
        await AppFixture.Until(() => AppFixture.TopPopup<popRequestCredit>() == null);
        // The first toast is the backend's acceptance of the company message.
        Assert.Equal(["[toast] Vielen Dank für Dein Feeback!", "[toast] Deine Anfrage wurde an Deinen Kartenherausgeber weiter geleitet."], AppFixture.Shown(shown));

        AppFixture.Tap(card.RequestCreditCommand);
        // Close shuts the popup at once, with no request.
        AppFixture.Tap(Ui(() => ((popRequestCredit_VM)AppFixture.TopPopup<popRequestCredit>().BindingContext).cmdClose));
        Assert.Null(AppFixture.TopPopup<popRequestCredit>());
    }

    [Fact]
    public async Task J19_ContactOperator_PostsTheCompanyFeedback()
    {
        await Add("100123", "0042", "4711");
        // Card 1001's company wants contact, so the feedback form opens in company mode.
        Assert.True(Ui(() => card.CurrentCard.Company.ContactWanted));
        var vm = await Open<popContact, Contact_VM>(card.CompanyFeedbackCommand);
        Assert.True(Ui(() => vm.IsCompanyFeedback));
        int shown = HostPlatform.Log.Count;

        AppFixture.OnUi(() => (vm.SelectedSubject, vm.Sender, vm.Message) = ("Limit erhöhen", "Max Huber", "Bitte Tageslimit auf 800 €"));
        // Sending posts the message, shows the backend's thank-you toast and closes the form.
        await Run(vm.SendeMessageCommand);

        Assert.Contains("[toast] Vielen Dank für Dein Feeback!", AppFixture.Shown(shown));
        Assert.Null(AppFixture.TopPopup<popContact>());
    }

    [Fact]
    public async Task J20_Hotline_DialsTheNumber()
    {
        await Add("100123", "0042", "4711");
        int shown = HostPlatform.Log.Count;
        await Run(card.CallHotlineCommand);
        // The hotline is dialled through the platform and logged as [dial].
        Assert.Contains("[dial] 0800/5550100", AppFixture.Shown(shown));
    }

    [Fact]
    public async Task J21_TNDpayStatus_TellsThisPhoneIsLinkedToTheCard()
    {
        await Add("100123", "0042", "4711");
        string text = null;
        // The status arrives in the background after the card is shown: until then the message is empty.
        await AppFixture.Until(async () =>
        {
            await AppFixture.CloseAllPopups();
            await Run(card.TNDpayStatusCommand);
            text = Ui(() => AppFixture.TopPopup<popMessage>().FindByName<Label>("txtText").Text);
            // A null text means the status has not arrived yet, so polling goes on.
            return text != null;
        });
        Assert.Equal("Dein Handy ist mit diesem Ausweis verknüpft, Du kannst TNDpay nutzen.", text);

        // A prepaid card still selected but no longer stored is checked too.
        await Add("300543", "9", "2468");
        // The newly added card is current. Its status says TNDpay is blocked for it.
        await TNDpayStatus("Für diesen Ausweis ist TNDpay gesperrt. Melde Dich bitte bei Deinem Kartenherausgeber.");
        // 1002 was never stored in this test. Selected and reloaded, it gets the same linked
        // status text as card 1001.
        UserSettings.LastSelectedCard = 1002;
        await Run(card.RetryCommand);
        await TNDpayStatus(text);
    }

    /// <summary>Runs last of this class: the backend keeps card 1002 blocked for the rest of the run.</summary>
    [Fact]
    public async Task Z_J18_BlockCard_BlocksItAtTheBackendAndStoresItLocked()
    {
        await Add("200678", "7", "1234");
        var vm = await Open<popDisableCard, popDisableCard_VM>(card.DisableCardCommand);
        int shown = HostPlatform.Log.Count;

        // OK blocks the card at the backend and in the local store, and closes the popup.
        await Run(vm.OKCommand);

        Assert.Contains("[toast] Karte wurde gesperrt!", AppFixture.Shown(shown));
        Assert.Null(AppFixture.TopPopup<popDisableCard>());
        Assert.True((await db.GetCardByID(1002)).isLocked);
        // The company still shows after blocking. The ?. keeps a missing company from throwing, so
        // a missing one fails the assert instead.
        Assert.Equal("Bäckerei Schmidt", Ui(() => card.CurrentCard.Company?.Name));
        // The backend now reports 1002 as locked for the rest of the run.
        Assert.True((await app.Get<ICard_API>().GetCardByID(1002)).isLocked);
    }
}
