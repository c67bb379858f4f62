/*
 * Backs the loading screen and hands over to Home. The constructor starts site initialisation and
 * the version check on pool threads without awaiting them, raises a warning on the very first
 * launch, resets the stored station update date on a build's first launch, and queues a switch of
 * the first window's page to the injected Home. Its bindable properties raise change notification
 * by hand.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using TorroRel.Data;
using CommunityToolkit.Maui.Core.Extensions;
using TorroRel.Services.Interfaces;
using CommunityToolkit.Mvvm.Input;

namespace TorroRel.ViewModels
{
    public partial class Loading_VM : ObservableObject
    {
        string _LoadingText;
        string _StationCount;
        bool _ShowProgressBar;
        double _Progress;
        bool _NoInternet;
        private readonly ICustomLogger _logger;
        private readonly TorroRel.Home _home;
        private readonly IUpdateChecker _updateChecker;
        private readonly IPopupController _messageService;

        bool _showWarning = false;

        [RelayCommand]
        async Task GettingCustomer()
        {
            await _messageService.GetGettingCustomer();
        }

        [RelayCommand]
        Task Retry()
        {
            // Completes at once with no other work, so running the retry command changes nothing.
            return Task.FromResult(true);
        }

        /// <summary>
        /// These setters raise PropertyChanged on every assignment, including one that keeps the
        /// same value.
        /// </summary>
        public string LoadingText { get => _LoadingText;
            set { 
                _LoadingText = value; 
                OnPropertyChanged();
            } 
        }
        public string StationCount { get => _StationCount; 
            set { 
                _StationCount = value; 
                OnPropertyChanged();
            } 
        }
        public bool ShowProgressBar { get => _ShowProgressBar; 
            set
            {
                _ShowProgressBar = value;
                OnPropertyChanged();
            }         
        }
        public double Progress { get => _Progress; 
            set
            {
                _Progress = value;
                OnPropertyChanged();
            } 
        }
        public bool NoInternet { get => _NoInternet;
            set
            {
                _NoInternet = value;
                OnPropertyChanged();
            } 
        }

        public bool showWarning { get => _showWarning;
            set
            {
                _showWarning = value;
                OnPropertyChanged();
            }
        }



        /// <summary>
        /// Both background tasks are started here as well: the version check is also started by the
        /// home view model, and the site import by the map's view model.
        /// </summary>
        public Loading_VM(ICustomLogger logger,  TorroRel.Home home, IUpdateChecker updateChecker, IPopupController messageService, ISiteService _siteService)
        {
            _logger = logger;
            _home = home;
            _updateChecker = updateChecker;
            _messageService = messageService;

            LoadingText = "Einen Moment...";

            // The returned tasks are discarded, so their exceptions are not observed here.
            _ = Task.Run(_siteService.Init);
            _ = Task.Run(_updateChecker.CheckVersion);



            if (VersionTracking.IsFirstLaunchEver)
            {
                showWarning = true;
                _ = _logger.TrackEvent("FirstLaunch");
            }

            if (VersionTracking.IsFirstLaunchForCurrentBuild)
            {
                // A fixed early date is stored as the last station update whenever a new build
                // starts for the first time.
                UserSettings.LastStationUpdate = new DateTime(1980, 01, 01);
            }

            // Queued to the main thread, the swap runs after the constructor has returned; with no
            // window yet, the page is left as it is.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (Application.Current.Windows.Count > 0)
                    Application.Current.Windows[0].Page = _home;
            }
            );

        }
    }
}
