/*
 * Lets the user pick or clear a favorite product from a popup. Setup loads the stored products
 * into ListOfProducts for display, leaving out three IDs. Select and Clear both write the choice
 * to UserSettings, clear every stored product's isSelected flag, mark the chosen product when
 * there is one, and save the whole list back. Both then raise the static FavoriteChanged event so
 * other listeners can refresh.
 */
namespace TorroRel.ViewModels;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using TorroRel.Data;
using TorroRel.Models;
using TorroRel.Services.Interfaces;

public partial class popSelectFavoriteProduct_VM : ObservableObject
{

	IPopupController _popupController;
	ICustomLogger _logger;
	readonly IDatabase _database;

	public popSelectFavoriteProduct_VM(
		IRepositoryFactory _repositoryFactory,
		IPopupController messageService,
        ICustomLogger _logger)
	{

		_popupController = messageService;
        this._logger = _logger;
		_database = _repositoryFactory.Database;
	}

    [ObservableProperty]
    private ObservableCollection<Product> listOfProducts;

	[ObservableProperty]
	private FilterItem selectedProduct;

    public static Action FavoriteChanged;

    [RelayCommand]
    async Task Clear(object? obj)
    {

        // A placeholder product with ID 0 is stored rather than null.
        UserSettings.FavoriteProduct = new Product
        {
            ID = 0,
            Name = "Kein Favorit"
        };

        // Products are reloaded from the database rather than taken from ListOfProducts, so the
        // three filtered-out products are unmarked as well.
        List<Product> products = await _database.GetListOfProducts();

        foreach (Product product in products)
        {
            product.isSelected = false;
        }


        await _database.UpdateRange(products);

        

        FavoriteChanged.Invoke();
    }

    [RelayCommand]
    async Task Select(Product? favorite)
    {

        UserSettings.FavoriteProduct = new Product()
        {
            ID = favorite.ID,
            Name = favorite.Name
        };

        List<Product> products = await _database.GetListOfProducts();

        foreach (Product product in products)
        {
            product.isSelected = false;
        }


        // First throws if the favorite's ID is not among the stored products.
        Product favoriteProduct = products.First(x => x.ID == favorite.ID);

        favoriteProduct.isSelected = true;


        await _database.UpdateRange(products);

        FavoriteChanged.Invoke();
        await _popupController.PopAll();
    }

    public void Setup()
    {
        // Blocks the calling thread until loading finishes; the load runs on a pool thread, so its
        // awaits do not wait for a blocked UI thread. Load errors are logged inside GetData, not
        // thrown here.
        Task.Run(GetData)
        .Wait();
    }



    async Task GetData()
    {
        try
        {
            List<Product> _locListOfProducts = await _database.GetListOfProducts();

            // A new collection is assigned rather than the old one being cleared, so the generated
            // property raises a change notification for bindings.
            ListOfProducts = new ObservableCollection<Product>();

            foreach (Product product in _locListOfProducts)
            {
                // Products with these three IDs are never offered for selection.
                if(product.ID != 9 && product.ID != 12 && product.ID != 16)
                {
                    ListOfProducts.Add(product);
                }
            }
        }
        catch (Exception ex)
        {
            await _logger.LogError(ex);
        }
    }
}
