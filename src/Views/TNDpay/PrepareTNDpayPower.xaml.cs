/*
 * Walks the user through a payment form one step at a time. Each step has an input frame and a
 * summary frame that replaces it once the value is chosen. Static events on the view model move
 * the form forward by fading one frame out and the next one in. The constructor subscribes these
 * handlers and removes them when the view leaves its parent, and a background task reveals the
 * first input frame after a delay. Editing a field hides every input frame and reopens the one for
 * that field, while missing-content events briefly flash a warning frame.
 */
using TorroRel.ViewModels;

namespace TorroRel.Views.TNDpay;

public partial class PrepareTNDpayPower : ContentView
{
    public PrepareTNDpayPower()
    {
        InitializeComponent();

        // AddPumpView sleeps, so it runs on a pool thread to keep the constructor from blocking
        // the UI thread.
        Task.Run(AddPumpView);

        // Handlers are static subscriptions on Pay_VM; Pay_VM builds a new view for each payment,
        // so the view it replaces (taken off the screen) leaves them.
        Pay_VM.onEvseSelected += EvseSelected;
        Pay_VM.onMileageSelected += MileageSelected;
        Pay_VM.onAdditionalInfoSelected += AdditionalInfoSelected;
        Pay_VM.onPinSelected += PinSelected;
        Pay_VM.onStartSelected += StartSelected;
        Pay_VM.onFieldEdited += EditField;
        Pay_VM.onMissingContent += ShowMissingContentFrame;
        ParentChanged += (s, e) =>
        {
            // ParentChanged also fires when the view is attached, and only the detach (Parent
            // null) should unsubscribe.
            if (Parent != null) return;
            Pay_VM.onEvseSelected -= EvseSelected;
            Pay_VM.onMileageSelected -= MileageSelected;
            Pay_VM.onAdditionalInfoSelected -= AdditionalInfoSelected;
            Pay_VM.onPinSelected -= PinSelected;
            Pay_VM.onStartSelected -= StartSelected;
            Pay_VM.onFieldEdited -= EditField;
            Pay_VM.onMissingContent -= ShowMissingContentFrame;
        };
    }

    /// <summary>
    /// Every child added to the main stack is cast to Layout, so any other element type makes this
    /// throw.
    /// </summary>
    private void StackMain_ChildAdded(object sender, ElementEventArgs e)
    {
        var layout = (Layout)e.Element;
        layout.IsVisible = true;
        layout.FadeTo(1, 500);
    }

    public void AddPumpView()
    {
        // The one-second pause happens off the UI thread, so the frame changes must be marshalled
        // back to the main thread.
        Thread.Sleep(1000);
        MainThread.BeginInvokeOnMainThread(() =>
        {
            frmSelectPump.IsVisible = true;
            frmSelectPump.FadeTo(1, 500);
        });
    }

    /// <summary>
    /// After the pump, the next step is mileage if requested, else additional info if the view
    /// model needs it, else the PIN. A step's input frame opens only while its summary frame is
    /// hidden, so a value already given is not asked for again.
    /// </summary>
    private async void EvseSelected(bool NeedMileage)
    {
        await HideFrame("frmSelectPump");
        await ShowFrame("frmPump");

        if(NeedMileage)
        {
            if (!frmMileage.IsVisible)
            {
                await ShowFrame("frmSelectMileage");
                entMileage.Focus();
            }
        } else
        {
            if(Pay_VM.NeedAdditionInformation)
            {
                if (!frmAdditionalInfo.IsVisible)
                {
                    await ShowFrame("frmSelectAdditionInfos");
                    entInfo.Focus();
                }
            } else
            {
                if (!frmPIN.IsVisible)
                {
                    await ShowFrame("frmSelectPin");
                    entPin.Focus();
                }
            }
        }
    }

    /// <summary>
    /// The same branching as EvseSelected, starting after mileage.
    /// </summary>
    private async void MileageSelected()
    {
        await HideFrame("frmSelectMileage");
        await ShowFrame("frmMileage");

        if (Pay_VM.NeedAdditionInformation)
        {
            if (!frmAdditionalInfo.IsVisible)
            {
                await ShowFrame("frmSelectAdditionInfos");
                entInfo.Focus();
            }
        }
        else
        {
            if (!frmPIN.IsVisible)
            {
                await ShowFrame("frmSelectPin");
                entPin.Focus();
            }
        }
    }

    private async void AdditionalInfoSelected()
    {
        await HideFrame("frmSelectAdditionInfos");
        await ShowFrame("frmAdditionalInfo");

        if (!frmPIN.IsVisible)
        {
            await ShowFrame("frmSelectPin");
        }
    }
    private async void PinSelected()
    {
        await HideFrame("frmSelectPin");
        await ShowFrame("frmPIN");
        // Unfocusing the PIN entry dismisses the keyboard before the start frame appears.
        entPin.Unfocus();
        if(!frmStart.IsVisible)
        {
            await ShowFrame("frmStart");
        }
    }

    private async void StartSelected()
    {
        await HideFrame("frmStart");
        await ShowFrame("frmTransactionCommunication");
    }

    /// <summary>
    /// fieldID 1 reopens pump selection, 3 mileage, 4 additional info and 5 the PIN, and any other
    /// value only hides the input frames.
    /// </summary>
    private async void EditField(int fieldID)
    {
        // This is awaited first so the reopened input frame is not hidden again right after it is
        // shown.
        await HideEntryFields();

        MainThread.BeginInvokeOnMainThread(async () =>
        {
            switch (fieldID)
            {
                // The start frame is cleared together with the pump summary.
                case 1:
                    await frmPump.FadeTo(0, 50);
                    frmStart.Opacity = 0;
                    frmStart.IsVisible = false;

                    frmPump.IsVisible = false;
                    frmSelectPump.IsVisible = true;

                    await frmSelectPump.FadeTo(1, 50);
                    break;
                case 3:
                    await frmMileage.FadeTo(0, 50);
                    frmMileage.IsVisible = false;

                    frmSelectMileage.IsVisible = true;
                    await frmSelectMileage.FadeTo(1, 50);
                    break;
                case 4:
                    await frmAdditionalInfo.FadeTo(0, 50);
                    frmAdditionalInfo.IsVisible = false;

                    frmSelectAdditionInfos.IsVisible = true;
                    await frmSelectAdditionInfos.FadeTo(1, 50);
                    break;
                // The start frame is hidden until PinSelected shows it again after the PIN is
                // re-entered.
                case 5:
                    await frmStart.FadeTo(0, 50);
                    frmStart.IsVisible = false;

                    await frmPIN.FadeTo(0, 50);
                    frmPIN.IsVisible = false;
                    frmSelectPin.IsVisible = true;

                    await frmSelectPin.FadeTo(1, 50);
                    break;
            }
        });
    }

    /// <summary>
    /// The four input frames fade out one after another, and the mileage frame uses a slower 250 ms
    /// fade.
    /// </summary>
    private async Task HideEntryFields()
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            await frmSelectAdditionInfos.FadeTo(0, 50);
            frmSelectAdditionInfos.IsVisible = false;

            await frmSelectMileage.FadeTo(0, 250);
            frmSelectMileage.IsVisible = false;

            await frmSelectPin.FadeTo(0, 50);
            frmSelectPin.IsVisible = false;

            await frmSelectPump.FadeTo(0, 50);
            frmSelectPump.IsVisible = false;
        });
    }

    private async Task HideFrame(string name)
    {
        // Names must match Border elements in the XAML, because an unknown name yields null and
        // the fade then fails.
        var frame = (Border)FindByName(name);

        await frame.FadeTo(0, 250);
        frame.IsVisible = false;
    }

    private async Task ShowFrame(string name)
    {
        var frame = (Border)FindByName(name);
        // Visibility is set before fading in, whereas HideFrame fades out first so the animation
        // is seen before the frame disappears.
        frame.IsVisible = true;
        await frame.FadeTo(1, 250);
    }

    private async void ShowMissingContentFrame(string content)
    {

        // An unmatched content string leaves this detached Border in place, so nothing on screen
        // flashes.
        var frame = new Border();
        switch (content)
        {
            case "Pin":
                frame = frmMissingPin;
                break;
            case "Mileage":
                frame = frmMissingMileage;
                break;
            case "Info":
                frame = frmMissingInformation;
                break;
        }

        frame.IsVisible = true;
        // This flashes the warning to half opacity and back to zero over 400 ms.
        await frame.FadeTo(.5, 200);
        await frame.FadeTo(0, 200);
        frame.IsVisible = false;
    }

}
