using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TorroRel.Data;
using TorroRel.Services.Interfaces;
using TorroRel.Views;
using TorroRel.Views.CardData;


namespace TorroRel.ViewModels.CardData;
public partial class UserProfile_VM : ObservableObject
{
	private readonly Card _cardView;
	private readonly TransactionList _transactionList;
	private readonly NoCard _noCard;
	private readonly IDatabase _database;

	[ObservableProperty]
	View currentView;

	public UserProfile_VM(Card cardView, TransactionList transactionList, NoCard noCard, IRepositoryFactory repoFactory)
	{
		_cardView = cardView;
		_transactionList = transactionList;
		_noCard = noCard;
		_database = repoFactory.Database;

		// These handlers attach to static events, so each instance of this view model stays
		// subscribed for the life of the app.
		AddCard_VM.CardVerified += () => CurrentView = _cardView;
		Card_VM.DeletedLastCard += () => CurrentView = _noCard;
		Card_VM.onFetchDataException += () => CurrentView = _noCard;


		// Started through the command without awaiting so construction does not block; it runs on
		// the constructing (UI) thread, and an error surfaces as the command's.
		FetchDataCommand.Execute(null);
	}

	[RelayCommand]
	async Task FetchData()
	{
		var cards = await _database.GetlistOfCards();
		// A null or empty card list both lead to the no-card view.
		if (cards == null || cards.Count == 0)
			CurrentView = _noCard;
		else
			CurrentView = _cardView;
	}

}
