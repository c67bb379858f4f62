/*
 * Fills a popup with station details: Setup first lets the view model load the station, then picks
 * one of four price templates from page resources, and binds the view model last. Tapping the
 * background raises the static closed action.
 */
using System;
using CommunityToolkit.Maui.Core.Extensions;
using Mopups.Pages;
using TorroRel.Data;

using TorroRel.Models.Sites;
using TorroRel.ViewModels;

namespace TorroRel.Views;

public partial class popStationInfoSmall : PopupPage
{
	public static Action onStationInformationIsOpend;
	public static Action onStationInformationIsClosed;

	readonly popStationInfoSmall_VM _vm;

	public popStationInfoSmall(popStationInfoSmall_VM vm)
	{
		InitializeComponent();
		_vm = vm;
		BackgroundClicked += (s, o) =>
		{
			onStationInformationIsClosed?.Invoke();
		};
	}

	public async Task Setup(SiteInformation station, Microsoft.Maui.Devices.Sensors.Location location, bool button, bool waypoint, Models.ChargingSite? point = null)
	{
		// Must run first, since the template choice reads the view model's favourite product
		// price.
		await _vm.Setup(station, location, button, waypoint, point);

		FillPriceField(station);

		BindingContext = _vm;
	}

	private void FillPriceField(SiteInformation site)
	{
		DataTemplate dataTemplate = new DataTemplate();
		
		// Order decides: no favourite product (null or ID 0) beats e-mobility, which beats a price
		// of "0.000" or empty.
		if (UserSettings.FavoriteProduct == null || UserSettings.FavoriteProduct.ID == 0)
		{
			dataTemplate = (DataTemplate)Resources["NoFavorit"];
		}
		else if (UserSettings.IsEmobility)
		{
			dataTemplate = (DataTemplate)Resources["Plug"];
		}
		else if(_vm.FavouritProductPrice == "0.000" || _vm.FavouritProductPrice == "")
		{
			dataTemplate = (DataTemplate)Resources["FuelNoPrice"];
		}
		else
		{
			dataTemplate = (DataTemplate)Resources["Fuels"];
		}

        var view = (View)dataTemplate.CreateContent();

		// The popup is kept for the next station, so the last price view goes first.
		priceGrid.Children.Clear();
		priceGrid.Children.Add(view);
    }
}
