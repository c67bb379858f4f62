using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Models;
using TorroRel.Services.Interfaces;

namespace TorroRel.ViewModels.CardData;

public partial class popTransactionDetails_VM : ObservableObject
{
	private readonly ITNDPay_API _lantalorPay_API;
	private readonly IPopupController _popups;

	[ObservableProperty]
	bool isBusy;
	[ObservableProperty]
	Transaction selectedTransaction;
	[ObservableProperty]
	bool requestSuccess;
	[ObservableProperty]
	bool eMailIsVerified;

	public popTransactionDetails_VM(IRepositoryFactory repoFactory, IPopupController popups)
	{
		_lantalorPay_API = repoFactory.TNDpay_Api;
		_popups = popups;
	}

	[RelayCommand]
	async Task Close()
	{
		await _popups.PopLastPopup();
	}

	[RelayCommand]
	async Task SendNote()
	{

		IsBusy = true;
		// RequestSuccess holds whatever the API returned; the popup closes after the pause whether
		// or not the request succeeded.
		RequestSuccess = await _lantalorPay_API.RequestDeliveryNote(SelectedTransaction.ID);

		await Task.Delay(3000);

		await _popups.PopLastPopup();
		IsBusy = false;
	}

	/// <summary>
	/// Sets the transaction and the e-mail flag before the popup is shown; IsBusy and RequestSuccess
	/// are reset so the send action starts enabled and without the last banner.
	/// </summary>
	public async Task Setup(Transaction _transaction, bool eMailIsVerified)
	{
		await Task.Run(() =>
		{
			SelectedTransaction = _transaction;
			EMailIsVerified = eMailIsVerified;
			IsBusy = false;
			RequestSuccess = false;
		});
	}

}
