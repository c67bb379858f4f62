/*
 * Loads the product list from the database once, when the view model is constructed, and exposes
 * it sorted by each product's Order value. Picking a product by ID stores it as the user's
 * favorite in UserSettings, tells popSelectFavoriteProduct_VM about the change and closes the
 * topmost popup.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TorroRel.Data;
using TorroRel.Models;
using TorroRel.Services.Interfaces;

namespace TorroRel.ViewModels;

public partial class popFirstRun_VM : ObservableObject
{
    private readonly IDatabase _database;
    private readonly IPopupController _messageService;

    [ObservableProperty]
    public partial ObservableCollection<Product> ListOfProducts { get; set; }

    [ObservableProperty]
    public partial Product SelectedProduct { get; set; }

    [RelayCommand]
    async Task SelectFavorit(int i)
    {
        // First throws if no product has this ID, and the lookup also fails if the asynchronous
        // load has not yet filled ListOfProducts.
        UserSettings.FavoriteProduct = ListOfProducts.First(x => x.ID == i);
        popSelectFavoriteProduct_VM.FavoriteChanged();
        await _messageService.PopLastPopup();
    }

    public popFirstRun_VM(IRepositoryFactory _repositoryFactory, IPopupController messageService)
    {
        _database = _repositoryFactory.Database;
        _messageService = messageService;
        // FetchData is async void, so the constructor returns before the products arrive and
        // ListOfProducts stays null until then.
        FetchData();
    }

    private async void FetchData()
    {
        List<Product> products = await _database.GetListOfProducts();
        ObservableCollection<Product> observableCollection = new ObservableCollection<Product>();
        // OrderBy is a stable sort, so products with equal Order values keep the order the
        // database returned.
        foreach (Product item in products.OrderBy((Product x) => x.Order))
        {
            observableCollection.Add(item);
        }

        // The whole collection is assigned at once, so the bound view gets a single property
        // change.
        ListOfProducts = observableCollection;
    }
}
