/*
 * Lists the newest transactions of one card. Setup must run first: it clears the list, records an
 * analytics event, stores the card ID and sets IsBusy before FetchData runs. FetchData clears
 * IsBusy when it finishes. ShowTransactionDetails reads the card again before opening the details
 * popup.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Models;
using TorroRel.Services.Interfaces;

namespace TorroRel.ViewModels.CardData;

#pragma warning disable IDE0029 // Simplify Null Check
public partial class TransactionList_VM : ObservableObject
{
	private readonly ICard_API _card_API;
	private ICustomLogger _logger;
	private IPopupController _popups;
	[ObservableProperty]
	ObservableCollection<Transaction> listOfTransactions;
	[ObservableProperty]
	bool isBusy;
	[ObservableProperty]
	bool transactionsError;

	/// <summary>
	/// Stays 0 until Setup stores the card's ID.
	/// </summary>
	private int CardID;



	public TransactionList_VM(ICustomLogger logger, IPopupController popups, IRepositoryFactory repositoryFactory)
	{

		_logger = logger;
		_popups = popups;
		_card_API = repositoryFactory.Card_Api;
	}

	[RelayCommand]
	async Task Back()
	{
		await _popups.PopLastPopup();
	}

	[RelayCommand]
	async Task FetchData()
	{
		var transactions = await _card_API.GetTransactionsByCardID(CardID, 0);

		// A null result marks an error and leaves the previous list unchanged.
		if (transactions == null)
			TransactionsError = true;
		else
		{
			TransactionsError = false;
			// The list is filled while not yet bound and then assigned whole, so the view gets one
			// property change instead of one per item.
			var _transactions = new ObservableCollection<Transaction>();

			// Sorted newest first and cut to at most 20; with 35 results, only the 20 latest are
			// shown.
			foreach (var transaction in transactions.OrderByDescending(x => x.TimeOfTransaction).Take(20))
				_transactions.Add(transaction);
			ListOfTransactions = _transactions;
		}
		// This runs on both branches, so the busy state clears even when the fetch returned null.
		IsBusy = false;
	}

	[RelayCommand]
	async Task ShowTransactionDetails(Transaction transaction)
	{
		// Reads the card again so the popup gets the current e-mail verification state; a failed
		// read counts as not verified.
		Card card = await _card_API.GetCardByID(CardID);
		await _popups.GetTransactionDetails(transaction, card?.EmailIsVerified == true);
	}

	public async Task Setup(int ID)
	{
		ListOfTransactions = new();
		await _logger.TrackEvent("OpenTransactionList");

		CardID = ID;
		IsBusy = true;
		await FetchData();

	}
}
#pragma warning restore IDE0029 // Simplify Null Check
