/*
 * Backs the station popup. Setup loads one site by ID, sets display flags, then fills the news,
 * service, payment, product, plug and opening-time collections that the view binds to. The
 * commands act on the loaded Station: open its website, dial, mail feedback, rate, toggle
 * favourite, share, switch tabs, navigate and close. Setup must finish first, because those
 * commands read Station. Most collections are built locally and assigned in one step.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Mopups.Pages;
using System.Collections.ObjectModel;
using System.Text;
using TorroRel.Data;
using TorroRel.Data.APIs;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Helper;
using TorroRel.Models;
using TorroRel.Models.Sites;
using TorroRel.Services.Interfaces;
using Location = Microsoft.Maui.Devices.Sensors.Location;

namespace TorroRel.ViewModels;

public partial class popStationInfo_VM : ObservableObject
{
	readonly ICustomLogger _logger;
	readonly ISites_API _sites_API;
	readonly Data.IDatabase _database;
	readonly IHelperClass _helperClass;
	readonly IPopupController _messageService;

	[ObservableProperty]
	private bool showHighwayConnections;

	[ObservableProperty]
	private bool hasTNDpay;

	[ObservableProperty]
	SiteInformation station;

	[ObservableProperty]
	bool isOpen;

	[ObservableProperty]
	private int templateID;

	[ObservableProperty]
	private bool isFavourit;

	[ObservableProperty]
	ObservableCollection<News> listOfNews;

	[ObservableProperty]
	bool hasNews;

	[ObservableProperty]
	double currentWidth;

	[ObservableProperty]
	string stationImageLocation;

	[ObservableProperty]
	bool hasPrices;

	[ObservableProperty]
	ObservableCollection<ProductWithPrice> listOfProducts;

	[ObservableProperty]
	ObservableCollection<Service> listOfServices;

	[ObservableProperty]
	ObservableCollection<Payment> listOfPayments;

	[ObservableProperty]
	bool showPaymentFader;

	[ObservableProperty]
	bool showServieFader;

	[ObservableProperty]
	bool showProductFader;

	[ObservableProperty]
	string lastTransferDate;

	[ObservableProperty]
	bool hasProducts;

	[ObservableProperty]
	ObservableCollection<string> stationTimes;

	[ObservableProperty]
	ObservableCollection<string> shopTimes;

	[ObservableProperty]
	ObservableCollection<CustomKeyValuePair> plugsString;

	[ObservableProperty]
	int selectedTabItemIndex;

	[ObservableProperty]
	bool hasServices;

	[ObservableProperty]
	bool loadingProducts;

	[ObservableProperty]
	bool isEmobility;

	[ObservableProperty]
	bool showInformation;

	/// <summary>
	/// Static, so every instance shares it. Navigation calls it with the station's coordinates, and
	/// only if something has assigned it.
	/// </summary>
	public static Action<Location> StartNavigation;

	public popStationInfo_VM(ICustomLogger logger,
		IRepositoryFactory _repositoryFactory,
		IHelperClass helperClass,
		IPopupController messageService)
	{
		_logger = logger;
		_sites_API = _repositoryFactory.Sites_Api;
		_database = _repositoryFactory.Database;
		_helperClass = helperClass;
		_messageService = messageService;

		// Writes the backing field directly, so no change notification is raised while the object
		// is being built.
		templateID = 3;

		// The collections start empty so that bindings have a non-null source before Setup runs.
		ListOfProducts = new ObservableCollection<ProductWithPrice>();
		ListOfServices = new ObservableCollection<Service>();
		ListOfPayments = new ObservableCollection<Payment>();
		StationTimes = new ObservableCollection<string>();
		ShopTimes = new ObservableCollection<string>();

		// HasServices can only be turned off by GetDataAsync. LoadingProducts stays true until
		// GetDataAsync reaches its end.
		HasServices = true;
		LoadingProducts = true;
	}

	[RelayCommand]
	async Task OpenWebsite(string url)
	{
		if (url.Substring(0, 3) == "www")
		{
			url = "https://" + url;
		}

		await Browser.Default.OpenAsync(url);
	}

	[RelayCommand]
	async Task CallStation(string number)
	{
		try
		{
			PhoneDialer.Open(number);
		}
		catch (FeatureNotSupportedException)
		{
			// A device without a dialer gets a message; any other error is only logged.
			await Messages.CustomError("Diese Funktion wird von Deinem Gerät nicht unterstützt");
		}
		catch (Exception e)
		{
			await _logger.LogError(e);
		}
	}

	[RelayCommand]
	async Task WriteMail(string adress)
	{
		// The body lists the station's name, street, zip with city and station number, one per
		// line. The given address is the only recipient.
		var builder = new StringBuilder();
		builder.AppendLine("Tankstelle:");
		builder.AppendLine($"{Station.Name}");
		builder.AppendLine($"{Station.Street} ");
		builder.AppendLine($"{Station.Zip} {Station.City}");
		builder.AppendLine("TstNr: " + Station.StationNumber);

		var message = new EmailMessage
		{
			Subject = "Tankstellenfeedback",
			Body = builder.ToString(),
			To = new List<string>() { adress }
		};
		try
		{
			await Email.ComposeAsync(message);
		}
		catch (FeatureNotSupportedException)
		{
			await Messages.CustomError("Diese Funktion wird von Deinem Gerät nicht unterstützt");
		}
		catch (Exception e)
		{
			await _logger.LogError(e);
		}
	}

	[RelayCommand]
	async Task RateStation()
	{
		await _messageService.CallRateStation(Station.StationID);
	}

	[RelayCommand]
	async Task FavStation()
	{
		// Toggles the favourite in the stored settings and mirrors it in IsFavourit. Only adding a
		// favourite tracks an event.
		if (!IsFavourit)
		{
			await _logger.TrackEvent("SetStationAsFavorit");
			UserSettings.AddFavoritStation(Station.StationID);
			IsFavourit = true;
		}
		else
		{
			UserSettings.RemoveFavoritStation(Station.StationID);
			IsFavourit = false;
		}
	}

	[RelayCommand]
	async Task Navigation()
	{
		// After handing the coordinates on, it pops every popup, including this one.
		var location = new Location(Station.Latitude, Station.Longitude);

		StartNavigation?.Invoke(location);

		await _messageService.PopAll();
	}

	[RelayCommand]
	async Task Close()
	{
		await _messageService.PopLastPopup();
	}

	[RelayCommand]
	async Task ShareStation()
	{
		await _logger.TrackEvent("StationShared");
		string uri = $"https://www.fuelinfo.example/Site/{Station.StationID}";

		// In e-mobility mode a query parameter is appended to the shared link.
		if (UserSettings.IsEmobility)
		{
			uri += "?structure=2";
		}

		var request = new ShareTextRequest
		{
			Text = "Schau Dir mal diese Tankstelle an:",
			Uri = uri,
			Title = "LANTALOR Tankstellen Info"
		};

		await Share.Default.RequestAsync(request);
	}

	[RelayCommand]
	void ChangeHeaderTemplate(string obj)
	{
		// The tab index arrives as a string parameter, e.g. "2" selects index 2.
		SelectedTabItemIndex = int.Parse(obj);
	}

	/// <summary>
	/// Returns false when the site is not found, or when any step throws; the exception is logged
	/// with the site ID as a tag. Returns true only after news, lists and opening times are built.
	/// </summary>
	public async Task<bool> Setup(int siteId)
	{
		try
		{
			var site = await _sites_API.GetSiteByID(siteId);
			if (site == null) return false;

			IsEmobility = UserSettings.IsEmobility;
			ShowInformation = !string.IsNullOrWhiteSpace(site.Information);

			SelectedTabItemIndex = 0;

			// HasTNDpay is true when any of the site's payment entries has ID 21.
			if(site.ListOfPayments.Exists(x=>x.ID == 21))
			{
				HasTNDpay = true;
			}
			else
			{
				HasTNDpay = false;
			}

			// The placeholder shows until FetchImage confirms that a station image exists.
			StationImageLocation = "placeholder.jpg";

			ShowHighwayConnections = !string.IsNullOrWhiteSpace(site.HighwayConnectionsString);
			SetResolution();

			// Station has to be assigned before FetchNews and GetDataAsync, since both read it.
			Station = site;
			// The news and the data are both loaded before Setup returns; a failure of either ends
			// in the catch below.
			await Task.Run(FetchNews);
			await Task.Run(GetDataAsync);
			ConvertOpeningTimes();

			IsFavourit = UserSettings.FavouritSites.Any(x => x == Station.StationID);

			return true;
		}
		catch (Exception e)
		{
			e.AddSentryTag("siteid", $"{siteId}");
			await _logger.LogError(e);
			return false;
		}
	}

	/// <summary>
	/// Resolves the station's semicolon-separated ID strings against lookup tables read from the
	/// local database.
	/// </summary>
	async Task GetDataAsync()
	{
		var services = await _database.GetListOfServices();
		var payments = await _database.GetListOfPayment();

		ListOfServices = new ObservableCollection<Service>();

		// Each entry is parsed, and IDs 30 through 38 are skipped. An entry that fails to parse or
		// has no match is dropped by the catch. E.g. "1;31;x;5" yields services 1 and 5, if both
		// exist in the table.
		foreach (var service in Station.ServicesString.Split(';'))
		{
			try
			{
				if (int.Parse(service) >= 30 && int.Parse(service) <= 38)
					continue;

				ListOfServices.Add(services.First(x => x.ID == int.Parse(service)));
			}
			catch (Exception)
			{
				continue;
			}
		}

		if (ListOfServices.Count == 0)
		{
			HasServices = false;
		}

		// A fader shows when there are more than four items; SetResolution sizes tiles as a
		// quarter of the width.
		ShowServieFader = ListOfServices.Count > 4;

		ListOfPayments = new ObservableCollection<Payment>();
		foreach (var payment in Station.PaymentsString.Split(';'))
		{
			try
			{
				ListOfPayments.Add(payments.First(x => x.ID == int.Parse(payment)));
			}
			catch (Exception)
			{
				continue;
			}
		}
		ShowPaymentFader = ListOfPayments.Count > 4;

		// Service ID "1" marks the station open without checking times. Otherwise the helper
		// decides from the shop and station times. If the helper throws, IsOpen keeps its previous
		// value.
		if (Station.ServicesString.Split(';').Any(x => x == "1"))
		{
			IsOpen = true;
		}
		else
		{
			try
			{
				IsOpen = _helperClass.isOpen(Station.ShopTimes, Station.StationTimes);
			}
			catch (Exception) { }
		}

		ListOfProducts = new ObservableCollection<ProductWithPrice>();

		try
		{
			// Waits on the task's Result. Any exception in this block leaves ListOfProducts with
			// whatever was added before the failure.
			List<ProductWithPrice> pwp = _sites_API.GetProductWithPricesForStationID(Station.StationID).Result.ToList();
			if (pwp.Count > 0 && !UserSettings.IsEmobility)
			{
				HasPrices = true;
				// Takes the latest TransferTime, formatted as "dd.MM.yy HH.mm" with a dot between
				// hour and minute.
				LastTransferDate = $"Stand: {pwp.Max(x => x.TransferTime).ToString("dd.MM.yy HH.mm")}";
				List<ProductWithPrice> productWithPriceFiltered = new List<ProductWithPrice>();

				// Removes duplicate IDs. The first occurrence keeps its position, and later ones
				// overwrite its price. E.g. A(1.70), B, A(1.80) gives A at 1.80, then B.
				foreach (var product in pwp)
				{
					if (!productWithPriceFiltered.Any(x => x.ID == product.ID))
					{
						productWithPriceFiltered.Add(product);
						continue;
					}

					var p = productWithPriceFiltered.First(x => x.ID == product.ID);
					p.Price = product.Price;
				}

				var tempListOfProducts = new ObservableCollection<ProductWithPrice>();

				foreach (var product in productWithPriceFiltered)
				{
					tempListOfProducts.Add(product);
				}
				ListOfProducts = tempListOfProducts;

			}
			else
			{
				// The fallback runs when there are no prices, or always in e-mobility mode.
				HasPrices = false;
				var tempProducts = await _database.GetListOfProducts();

				// Product IDs other than "12" are taken from ProductsString. Only Name and Order
				// are copied, so these entries carry no price.
				foreach (var id in Station.ProductsString.Split(';'))
				{
					if (id != "12")
					{
						var pw = tempProducts.FirstOrDefault(x => x.ID == int.Parse(id));

						ListOfProducts.Add(new ProductWithPrice() { Name = pw.Name, Order = pw.Order });
					}
				}
			}
		}
		catch (Exception) { }

		// Moves the user's favourite product to the front, e.g. from index 3 to 0; the items
		// before it shift down by one.
		if (ListOfProducts.Any(x => x.ID == UserSettings.FavoriteProduct.ID))
		{
			ListOfProducts.Move(ListOfProducts.IndexOf(ListOfProducts.First(x => x.ID == UserSettings.FavoriteProduct.ID)), 0);
		}

		if (ListOfProducts.Count > 0)
		{
			HasProducts = true;
		}

		ShowProductFader = ListOfProducts.Count > 4;

		// In e-mobility mode, refreshed charge-point status is stored on Station and turned into
		// key-value pairs for PlugsString.
		if(UserSettings.IsEmobility)
		{
			Station.ChargePoints = await _sites_API.GetEvseStatus(Station.StationID);

			ObservableCollection<CustomKeyValuePair> tempPlugs = new();

			foreach (var plug in await _helperClass.ChargePointListToDictionary(Station.ChargePoints))
			{
				tempPlugs.Add(plug);
			}

			PlugsString = tempPlugs;
		}

		LoadingProducts = false;

		// Not awaited, so Setup can return before the image check completes.
		FetchImage();

		IsFavourit = IsFavourit;
	}

	/// <summary>
	/// A null result from the news API is treated as an empty list. HasNews then reflects whether
	/// any news arrived.
	/// </summary>
	async Task FetchNews()
	{
		var tempApi = new News_API();

		var tempList = new ObservableCollection<News>();

		foreach (var news in await tempApi.GetNewsForStation(Station.StationID) ?? [])
		{
			tempList.Add(news);
		}
		ListOfNews = tempList;

		if (ListOfNews.Count == 0)
		{
			HasNews = false;
			return;
		}

		if (ListOfNews.Count > 0)
		{
			HasNews = true;
		}
	}

	async void FetchImage()
	{
		// A successful GET on the station's image URL replaces the placeholder. A failing status
		// keeps the placeholder, and exceptions are logged.
		var location = $"{Const.StationImage_Host}/Images/Stations/{Station.StationID}.png";

		HttpClient client = new HttpClient();

		try
		{
			var response = await client.GetAsync(location);
			if (response.IsSuccessStatusCode)
			{
				StationImageLocation = location;
			}
		}
		catch (Exception e)
		{
			await _logger.LogError(e);
		}
		finally
		{
			client.Dispose();
		}
	}

	private void SetResolution()
	{
		// Takes the first window's width minus 120, splits it into four tiles and keeps at least
		// 80. E.g. a width of 600 gives 480/4 = 120; a width of 400 gives 70, raised to 80.
		var width = Application.Current.Windows[0].Width - 120;

		var tileWidth = width / 4;

		if (tileWidth < 80)
		{
			CurrentWidth = 80;
		}
		else
		{
			CurrentWidth = tileWidth;
		}
	}

	void ConvertOpeningTimes()
	{
		if (!string.IsNullOrWhiteSpace(Station.StationTimes))
		{
			try
			{

				// There are seven day slots, and any day without an entry stays "geschlossen".
				var tempTimes = new List<string>
				{
					"geschlossen",
					"geschlossen",
					"geschlossen",
					"geschlossen",
					"geschlossen",
					"geschlossen",
					"geschlossen"
				};

				// Entries are separated by '§', each written as "day#text" with the day as index
				// 0–6. E.g. "§0#6-22§3#7-20§" fills slot 0 with "6-22" and slot 3 with "7-20". Any
				// parse error or day out of range drops the whole conversion and keeps the
				// previous StationTimes.
				var TimeArr = Station.StationTimes.Trim('§').Split('§');

				for (int i = 0; i < TimeArr.Length; i++)
				{
					var CurrentArray = TimeArr[i].Split('#');
					int day = int.Parse(CurrentArray[0]);
					tempTimes[day] = CurrentArray[1];
				}

				var tempObservable = new ObservableCollection<string>();
				foreach (var item in tempTimes)
				{
					tempObservable.Add(item);
				}

				StationTimes = tempObservable;
			}
			catch (Exception) { }
		}
		if (!string.IsNullOrWhiteSpace(Station.ShopTimes))
		{
			try
			{
				var tempTimes = new List<string>
				{
					"geschlossen",
					"geschlossen",
					"geschlossen",
					"geschlossen",
					"geschlossen",
					"geschlossen",
					"geschlossen"
				};

				// Shop times use the same format and the same failure handling as station times.
				var TimeArr = Station.ShopTimes.Trim('§').Split('§');

				for (int i = 0; i < TimeArr.Length; i++)
				{
					var CurrentArray = TimeArr[i].Split('#');
					int day = int.Parse(CurrentArray[0]);
					tempTimes[day] = CurrentArray[1];
				}

				var tempObservable = new ObservableCollection<string>();
				foreach (var item in tempTimes)
				{
					tempObservable.Add(item);
				}

				ShopTimes = tempObservable;
			}
			catch (Exception) { }
		}
	}
}
