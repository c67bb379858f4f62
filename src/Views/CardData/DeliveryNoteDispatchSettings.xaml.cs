/*
 * Popup bound to a dispatch view model; Setup hands it a card, and the model's static
 * invalid-email event flashes a warning label.
 */
using Mopups.Pages;
using TorroRel.ViewModels.CardData;

namespace TorroRel.Views.CardData;

public partial class DeliveryNoteDispatchSettings : PopupPage
{
	readonly DeliveryNoteDispatch_VM _vm;
	public DeliveryNoteDispatchSettings(DeliveryNoteDispatch_VM vm)
	{
		_vm = vm;
		InitializeComponent();
		this.BindingContext = _vm;
		DeliveryNoteDispatch_VM.onEnteredInvalidEmail += InvalidEmailEntered;
	}

	public void Setup(Models.Card card)
    {
		_vm.Setup(card);
    }

	async void InvalidEmailEntered()
    {
		lblWarning.Opacity = 1;
		// The warning stays fully visible for one second, then fades out over half a second.
		await Task.Delay(1000);
		await lblWarning.FadeTo(0, 500);
    }
}
