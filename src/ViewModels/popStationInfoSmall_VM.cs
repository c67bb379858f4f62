/*
 * Backs a small station popup. Setup must run before the commands: it records the station, the
 * user's location and an optional charging site, then fills the price, plug availability, distance
 * and opening status, with IsLoading true until the last step ends. The commands close the popup
 * and then either open the site details through the popup controller or raise the static
 * onRouteClicked callback with the station coordinates. The waypoint command raises the static
 * OnHandleWaypoint event. These static members are shared by every instance.
 */
using System;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Devices.Sensors;
using Mopups;
using Mopups.Pages;
using Mopups.PreBuiltPopups;
using Mopups.Services;
using System.Threading.Tasks;
using TorroRel.Data;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Helper;
using TorroRel.Models;
using TorroRel.Models.Sites;
using TorroRel.Services.Interfaces;

namespace TorroRel.ViewModels
{
    public partial class popStationInfoSmall_VM : ObservableObject
    {
        private readonly ICustomLogger _logger;
        private readonly IHelperClass _helper;
        private readonly ISites_API _sites_API;
        private readonly IPopupController _messageService;

        // observable Properties
        [ObservableProperty] private SiteInformation selectedStation;
        [ObservableProperty] private ChargingSite evse;
        [ObservableProperty] private bool isLoading;
        [ObservableProperty] private double distance;
        [ObservableProperty] private bool noConnection;
        [ObservableProperty] private bool showWaypointButton;
        [ObservableProperty] private bool isWaypoint;
        [ObservableProperty] private bool isEMobility;
        [ObservableProperty] private string openingText;
        [ObservableProperty] private bool showPrice;
        [ObservableProperty] private string openingTextColor;
        [ObservableProperty] private string plugImageSource;
        [ObservableProperty] private string evseStatus;
        [ObservableProperty] private string favouritProductPrice;
        [ObservableProperty] private bool showHighwayConnections;

        public string FavouritFuelName => UserSettings.FavoriteProduct.Name;

        private Location? _location;

        /// <summary>
        /// Raised with the selected station as both sender and argument.
        /// </summary>
        public static EventHandler<SiteInformation>? OnHandleWaypoint;
        public static Action<Location> onRouteClicked;
        public static Action<SiteInformation> onOpenSiteInformation;

        public popStationInfoSmall_VM(ICustomLogger _logger, IHelperClass helper, IRepositoryFactory _repositoryFactory, IPopupController _popups)
        {
            this._logger = _logger;
            this._helper = helper;

            this._sites_API = _repositoryFactory.Sites_Api;

            this._messageService = _popups;
        }

        [RelayCommand]
        private async Task HandleWaypoint()
        {
            await _logger.LogBreadcrumb("popStationInfoSmall_HandleWaypoint");

            // Nothing happens when no handler is attached.
            OnHandleWaypoint?.Invoke(SelectedStation, SelectedStation);
        }

        [RelayCommand]
        private async Task OpenStationInfos()
        {
            await _logger.LogBreadcrumb("popStationInfoSmall_OpenSiteDetails");

            // Closes this popup first, then opens the detail view for the same station ID.
            await _messageService.PopLastPopup();
            await _messageService.CallSiteInformation(SelectedStation.StationID);
        }

        [RelayCommand]
        private async Task StartNavigation()
        {
            await _logger.TrackEvent("popStationInfoSmall_StartNavigation", null);

            await _messageService.PopLastPopup();

            onRouteClicked?.Invoke(new Location(SelectedStation.Latitude, SelectedStation.Longitude));
        }

        /// <summary>
        /// Steps run in sequence: the price lookup first, then the plug status and the preload on
        /// the thread pool. PreloadStation is the step that sets IsLoading back to false.
        /// </summary>
        public async Task Setup(SiteInformation station, Location location, bool showWaypointButton, bool isWaypoint, ChargingSite? point = null)
        {
            this.ShowWaypointButton = showWaypointButton;
            this.IsWaypoint = isWaypoint;

            // The placeholder "0.000" is the value that GetFavoriteProductPrice treats as having
            // no price.
            FavouritProductPrice = "0.000";

            _location = location;
            SelectedStation = station;
            IsLoading = true;

            // When HighwayConnections is null, ShowHighwayConnections keeps whatever value it had
            // before.
            if (SelectedStation.HighwayConnections != null)
                ShowHighwayConnections = SelectedStation.HighwayConnections.Count > 0;

            Evse = point;

            await GetFavoriteProductPrice();

            await Task.Run(HandleEvseStatus);
            await Task.Run(PreloadStation);
        }

        private async Task GetFavoriteProductPrice()
        {
            FavouritProductPrice = await _sites_API.GetProductPrice(SelectedStation.StationID, UserSettings.FavoriteProduct.ID);

            // In e-mobility mode the fuel price is hidden whatever the lookup returned. Otherwise
            // the price is shown only when it is neither empty nor "0.000".
            if (UserSettings.IsEmobility)
            {
                IsEMobility = true;
                ShowPrice = false;
            }
            else if (FavouritProductPrice != "" & FavouritProductPrice != "0.000")
            {
                ShowPrice = true;
            }
        }

        /// <summary>
        /// Counts the charge points whose plug list contains the favourite product ID, and how many
        /// of those are available. For example, 4 matching points with 1 available gives "1 / 4".
        /// When Evse is null, the status and image keep their earlier values.
        /// </summary>
        private void HandleEvseStatus()
        {
            if (Evse != null)
            {
                int favorit = UserSettings.FavoriteProduct.ID;
                PlugImageSource = $"{Const.PlugImage_Host}/Images/Products/plug{favorit}.jpg";

                int countPlugs = Evse.ChargePoints
                    .Where(x => x.Plugs.Any(y => y == favorit))
                    .Count();

                int countPlugsAvailable = Evse.ChargePoints
                    .Where(x => x.Plugs.Any(y => y == favorit))
                    .Where(x => x.State == EvseState.available)
                    .Count();

                // Availability is shown as "available / total".
                EvseStatus = $"{countPlugsAvailable} / {countPlugs}";

                // With no free matching plug, the image switches to the variant with "d" added to
                // its name.
                if (countPlugsAvailable == 0)
                    PlugImageSource = $"{Const.PlugImage_Host}/Images/Products/plug{favorit}d.jpg";
            }
        }

        /// <summary>
        /// Distance is computed only when both the location and the station are set.
        /// </summary>
        private async Task PreloadStation()
        {
            if (_location != null && SelectedStation != null)
            {
                Distance = await _sites_API.GetDistanceToStation(_location, new Location(SelectedStation.Latitude, SelectedStation.Longitude));
            }

            // If any ';'-separated entry in ServicesString equals "1", the station is shown as
            // open without checking its times.
            if (SelectedStation.ServicesString.Split(';').Any(x => x == "1"))
            {
                OpeningText = "JETZT GEÖFFNET";
                OpeningTextColor = "Green";
            }
            else
            {
                try
                {
                    // For station ID 0 the opening text stays unset.
                    if (SelectedStation.StationID.ToString() != "0")
                    {
                        // The helper decides from the shop and station opening times.
                        if (_helper.isOpen(SelectedStation.ShopTimes, SelectedStation.StationTimes))
                        {
                            OpeningText = "JETZT GEÖFFNET";
                            OpeningTextColor = "Green";
                        }
                        else
                        {
                            OpeningText = "JETZT GESCHLOSSEN";
                            OpeningTextColor = "Red";
                        }
                        SelectedStation.HighwayConnectionsString = SelectedStation.HighwayConnectionsString;
                    }
                }
                catch (Exception ex)
                {
                    // A failed check is logged, and the opening text keeps its previous value.
                    await _logger.LogError(ex, null);
                }
            }

            // Hyphens in the street become spaces, so "A-B" turns into "A B".
            SelectedStation.Street = SelectedStation.Street.Replace('-', ' ');
            SelectedStation = SelectedStation;

            IsLoading = false;
        }
    }
}
