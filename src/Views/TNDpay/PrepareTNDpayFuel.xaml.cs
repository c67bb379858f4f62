/*
 * Drives the step-by-step fuel payment screen. Each static Pay_VM event hides the input frame of
 * the step just finished, fades in its summary frame and then opens the next input frame. The
 * steps run pump, fuel, optional mileage, optional additional information, PIN, start, then
 * transaction communication. EditField turns one summary back into its input. HideFrame and
 * ShowFrame look frames up by XAML name, so every nameof argument must match a Border in the
 * markup.
 */
using Microsoft.Maui.Layouts;
using TorroRel.Controls;
using TorroRel.ViewModels;

namespace TorroRel.Views.TNDpay;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PrepareTNDpayFuel : ContentView
{
	/// <summary>
	/// Frames start hidden and are revealed in order; the constructor subscribes to static Pay_VM
	/// events, which the view leaves when Pay_VM replaces it with the next payment's view.
	/// </summary>
	public PrepareTNDpayFuel()
	{
        InitializeComponent();

        // The selector comes from the view's resources and is filled in here: fuel pumps get the
        // bindable fuel list, while both indoor cases share one DataTemplate from a single
        // IndoorPayTemplate.
        var selector = (SelectProductTemplateSelector)Resources["SelectProductTemplateSelector"];
        selector.SelectableFuel = new DataTemplate(CreateFuelList);
        selector.IndoorNoTransaction = selector.IndoorWithTransaction = new DataTemplate(new IndoorPayTemplate().LoadDataTemplate);

        // Runs on the thread pool so the one-second wait in AddPumpView does not block the UI
        // thread during construction.
        Task.Run(AddPumpView);

        Pay_VM.onPumpSelected += PumpSelected;
        Pay_VM.onFuelSelected += FuelSelected;
        Pay_VM.onMileageSelected += MileageSelected;
        Pay_VM.onAdditionalInfoSelected += AdditionalInfoSelected;
        Pay_VM.onPinSelected += PinSelected;
        Pay_VM.onStartSelected += StartSelected;

        Pay_VM.onFieldEdited += EditField;
        Pay_VM.onMissingContent += ShowMissingContentFrame;
        ParentChanged += (s, e) =>
        {
            // A non-null Parent means the view was attached or moved, so the handlers stay
            // subscribed; only detaching removes them.
            if (Parent != null) return;
            Pay_VM.onPumpSelected -= PumpSelected;
            Pay_VM.onFuelSelected -= FuelSelected;
            Pay_VM.onMileageSelected -= MileageSelected;
            Pay_VM.onAdditionalInfoSelected -= AdditionalInfoSelected;
            Pay_VM.onPinSelected -= PinSelected;
            Pay_VM.onStartSelected -= StartSelected;
            Pay_VM.onFieldEdited -= EditField;
            Pay_VM.onMissingContent -= ShowMissingContentFrame;
        };
    }

    /// <summary>
    /// The fuels of the selected pump, one tile each.
    /// </summary>
    private View CreateFuelList()
    {
        var fuels = new FlexLayout { Wrap = FlexWrap.Wrap, JustifyContent = FlexJustify.Center };
        // The path resolves against the layout's BindingContext, which PumpSelected sets to the
        // Pay_VM instance after creating the content.
        fuels.SetBinding(BindableLayout.ItemsSourceProperty, nameof(Pay_VM.ListOfFuels));
        BindableLayout.SetItemTemplate(fuels, new DataTemplate(CreateFuelTile));
        return fuels;
    }

    private void StackMain_ChildAdded(object? sender, ElementEventArgs e)
    {
        // Each added child is treated as a layout, made visible and faded to full opacity over 500
        // ms.
        VisualElement visualElement = (e.Element as Layout)!;
        visualElement.IsVisible = true;
        visualElement.FadeTo(1, 500);
    }

    public void AddPumpView()
    {
        // Pump selection appears about one second after construction; the UI change is marshalled
        // to the main thread.
        Thread.Sleep(1000);
        MainThread.BeginInvokeOnMainThread(() =>
        {
            frmSelectPump.IsVisible = true;
            frmSelectPump.FadeTo(1, 500);
        });
    }

    private async void PumpSelected(Pay_VM vm)
    {
        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            // The created content replaces whatever grdSelectFuel held, so choosing a pump again
            // rebuilds the product list.
            if (((SelectProductTemplateSelector)Resources["SelectProductTemplateSelector"]).SelectTemplate(vm, this).CreateContent() is View productTemplate)
            {
                productTemplate.BindingContext = vm;
                grdSelectFuel.Children.Clear();
                grdSelectFuel.Children.Add(productTemplate);
            }
        });

        await HideFrame(nameof(frmSelectPump));
        await ShowFrame(nameof(frmPump));

        // Fuel input reopens only while no fuel summary is shown; editing the pump (field 1) hides
        // frmFuel, so the fuel is asked again.
        if (!frmFuel.IsVisible)
        {
            await ShowFrame(nameof(frmSelectFuel));
        }
    }

    private async void FuelSelected(bool needMileage)
    {
        await HideFrame(nameof(frmSelectFuel));
        await ShowFrame(nameof(frmFuel));

        // Mileage when the event asks for it, else additional information when
        // Pay_VM.NeedAdditionInformation is set, else PIN. Each input opens only while its summary
        // is hidden, so after re-editing the fuel with PIN already done and no extras needed, the
        // flow stops once frmFuel is shown.
        if (needMileage)
        {
            if (!frmMileage.IsVisible)
            {
                await ShowFrame(nameof(frmSelectMileage));

                entMileage.Focus();
            }
        }
        else if (Pay_VM.NeedAdditionInformation)
        {
            if (!frmAdditionalInfo.IsVisible)
            {
                await ShowFrame(nameof(frmSelectAdditionInfos));

                entInfo.Focus();
            }
        }
        else if (!frmPIN.IsVisible)
        {
            await ShowFrame(nameof(frmSelectPin));

            entPin.Focus();
        }
    }

    private async void MileageSelected()
    {
        await HideFrame(nameof(frmSelectMileage));
        await ShowFrame(nameof(frmMileage));

        // Same chain as FuelSelected without mileage: additional information if required,
        // otherwise PIN, each skipped when its summary is already visible.
        if (Pay_VM.NeedAdditionInformation)
        {
            if (!frmAdditionalInfo.IsVisible)
            {
                await ShowFrame(nameof(frmSelectAdditionInfos));

                entInfo.Focus();
            }
        }
        else if (!frmPIN.IsVisible)
        {
            await ShowFrame(nameof(frmSelectPin));

            entPin.Focus();
        }
    }

    private async void AdditionalInfoSelected()
    {
        await HideFrame(nameof(frmSelectAdditionInfos));
        await ShowFrame(nameof(frmAdditionalInfo));

        if (!frmPIN.IsVisible)
        {
            await ShowFrame(nameof(frmSelectPin));
        }
    }

    private async void PinSelected()
    {
        await HideFrame(nameof(frmSelectPin));
        await ShowFrame(nameof(frmPIN));

        // The PIN entry loses focus once its value shows as a summary.
        entPin.Unfocus();

        if (!frmStart.IsVisible)
        {
            await ShowFrame(nameof(frmStart));
        }
    }

    private async void StartSelected()
    {
        await HideFrame(nameof(frmStart));
        await ShowFrame(nameof(frmTransactionCommunication));
    }

    private async void EditField(int fieldID)
    {
        // All input frames are faded out and awaited first, so the switch below starts with only
        // summaries visible.
        await HideEntryFields();

        MainThread.BeginInvokeOnMainThread(async () =>
        {
            // Field IDs are 1 pump, 2 fuel, 3 mileage, 4 additional info and 5 PIN. Editing the
            // pump also hides fuel and start, and editing the PIN hides start, so those steps must
            // be passed again. Any other ID leaves just the inputs hidden.
            switch (fieldID)
            {
                case 1:
                    await frmPump.FadeTo(0, 50);
                    await frmFuel.FadeTo(0, 50);

                    frmStart.Opacity = 0;
                    frmStart.IsVisible = false;

                    frmFuel.IsVisible = false;
                    frmPump.IsVisible = false;

                    frmSelectPump.IsVisible = true;
                    await frmSelectPump.FadeTo(1, 50);
                    break;
                case 2:
                    await frmFuel.FadeTo(0, 50);
                    frmFuel.IsVisible = false;

                    frmSelectFuel.IsVisible = true;
                    await frmSelectFuel.FadeTo(1, 50);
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

    private async Task HideEntryFields()
    {
        // The fades run one after another, about 450 ms in total: 50 ms each except 250 ms for
        // mileage.
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            await frmSelectAdditionInfos.FadeTo(0, 50);
            frmSelectAdditionInfos.IsVisible = false;

            await frmSelectFuel.FadeTo(0, 50);
            frmSelectFuel.IsVisible = false;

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
        var item = (Border)FindByName(name);
        await item.FadeTo(0, 250);
        // Visibility drops only after the fade completes, so the animation is seen.
        item.IsVisible = false;
    }

    private async Task ShowFrame(string name)
    {
        var item = (Border)FindByName(name);
        // Made visible before fading in, since a hidden element would not show the animation.
        item.IsVisible = true;
        await item.FadeTo(1, 250);
    }

    private async void ShowMissingContentFrame(string content)
    {
        Border item = new();
        // Pin, Mileage and Info select a warning border, which flashes to half opacity and back
        // over 400 ms, then hides again.
        switch (content)
        {
            case "Pin":
                item = frmMissingPin;
                break;
            case "Mileage":
                item = frmMissingMileage;
                break;
            case "Info":
                item = frmMissingInformation;
                break;
        }

        item.IsVisible = true;
        await item.FadeTo(0.5, 200);
        await item.FadeTo(0, 200);
        item.IsVisible = false;
    }
}
