/*
 * Backs the main tab page: SelectedIndex picks the tab, and a change to tabs 1 to 4 is tracked,
 * clears the card or news badge and fires a static callback. The constructor counts the app start,
 * starts the version check and hooks static events of the card, news, map and filter view models
 * that set the badge strings, swap the pay icon, show start prompts once the map has loaded, or
 * jump to settings. Badges are the strings "0" and "1".
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using Mopups.Services;
using TorroRel.Data;
using TorroRel.Services.Interfaces;
using Sentry;
using CommunityToolkit.Maui;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Maui.Core.Extensions;
using TorroRel.ViewModels.CardData;

namespace TorroRel.ViewModels
{
    public partial class Home_VM : ObservableObject
    {

        private readonly ICustomLogger _logger;
        private readonly IPopupController _messageService;

        [ObservableProperty]
        string showCardBadge;
        [ObservableProperty]
        string showNewsBadge;
        [ObservableProperty]
        string payIcon;
        [ObservableProperty]
        int selectedIndex;

        /// <summary>
        /// Static, so they are shared by every instance and fired by whichever Home_VM changes tab.
        /// </summary>
        public static Action onPayTapped;
        public static Action onNewsTapped;
        public static Action onCardTapped;

        [RelayCommand]
        public void PayTapped()
        {
            // Only while UserSettings.IsEmobility is false does the tap move to the pay tab;
            // otherwise it does nothing here.
            if (UserSettings.IsEmobility == false)
                SelectedIndex = 4;
        }

        public Home_VM(ICustomLogger logger, IPopupController messageService, ISiteService _siteService, IUpdateChecker updateChecker)
        {
            PayIcon = "logo";
            _messageService = messageService;
            _logger = logger;
            ShowCardBadge = "0";
            ShowNewsBadge = "0";

            // The version check starts on a background thread so the constructor does not wait for
            // it. The site data import is started by the map (Maps_VM), which Home always builds
            // next; a second import running alongside it breaks the catalogue tables.

            VersionTracking.Track();
            // ShowStartPrompts needs a count above 5, so the rating prompt can appear from the
            // sixth Home_VM construction on.
            UserSettings.AppStartCount++;
            // These handlers go onto static events and are never removed, so each Home_VM created
            // stays subscribed.
            Card_VM.onCreditIsCharged += delegate { ShowCardBadge = "1"; };
            News_VM.NewNewsRecieved += delegate { ShowNewsBadge = "1"; };
            Maps_VM.TNDpayStationNearby += delegate { PayIcon = "tndpaylogo"; };
            Maps_VM.onMapIsLoaded += delegate { ShowStartPrompts(); };
            popSetFilter_VM.onSwitchtoSettings += SwitchToSettings;
            _ = Task.Run(updateChecker.CheckVersion);
            // The tag takes IsEmobility as it is at construction; later changes to the setting do
            // not update it.
            SentrySdk.ConfigureScope(scope =>
                                {
                                    scope.SetTag("isEmobility", UserSettings.IsEmobility.ToString());
                                });
        }

        private async void SwitchToSettings()
        {
            // All popups close first so the settings tab is not left hidden behind one.
            await MopupService.Instance.PopAllAsync();
            SelectedIndex = 3;
        }

        private async void ShowStartPrompts()
        {
            if (VersionTracking.IsFirstLaunchEver)
            {
                await Task.Run(async () =>
                {
                    // On a first launch this waits one second on a pool thread, then asks for a
                    // type only if none is set yet.
                    Thread.Sleep(1000);
                    if (UserSettings.TypeIsSet == false)
                        await _messageService.GetSelectType();
                });
            }
            else if (UserSettings.AppIsRated == false && UserSettings.AppStartCount > 5)
                await _messageService.CallRateApp();
        }

        partial void OnSelectedIndexChanged(int value)
        {
            _ = _logger.LogBreadcrumb($"Home_SelectedIndex changed to {value}");
            // Only 1 to 4 do anything beyond the breadcrumb; 0 and 5 or above are just logged.
            if (value < 5)
                switch (value)
                {
                    case 1:
                        _ = _logger.TrackEvent("CardPageOpend");
                        ShowCardBadge = "0";
                        onCardTapped?.Invoke();
                        break;
                    case 2:
                        _ = _logger.TrackEvent("NewsPageOpened");
                        ShowNewsBadge = "0";
                        onNewsTapped?.Invoke();
                        break;
                    case 3:
                        _ = _logger.TrackEvent("SettingsPageOpened");
                        onNewsTapped?.Invoke();
                        break;
                    case 4:
                        _ = _logger.TrackEvent("PayPageOpened");
                        onPayTapped?.Invoke();
                        break;
                }
        }
    }
}
