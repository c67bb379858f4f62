/*
 * Backs a popup where the user picks one to five stars and types an optional message about a
 * station. Setup must run first: it stores the station ID and builds the star list that
 * StarClicked and SendFeedback loop over, and until then ListOfStars is null. StarClicked selects
 * every star up to the clicked one. SendFeedback counts the selected stars, sends them with the
 * message through the customer API, logs an event and closes the popup.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Services.Interfaces;

namespace TorroRel.ViewModels
{
    public partial class popRateStation_VM : ObservableObject
    {
        readonly ICustomer_API _customerAPI;

        ICustomLogger _logger;
        IPopupController _messageService;

        [ObservableProperty]
        ObservableCollection<RatingStar> listOfStars;

        [ObservableProperty]
        string message;
        public popRateStation_VM(IRepositoryFactory repositoryFactory, ICustomLogger _logger, IPopupController _messageService)
        {
            this._logger = _logger;
            this._messageService = _messageService;
            _customerAPI = repositoryFactory.Customer_Api;
        }

        [RelayCommand]
        private async Task Cancel()
        {
            await _logger.LogBreadcrumb("RateSite_Cancel");
            await _messageService.PopLastPopup();
        }

        [RelayCommand]
        private async Task SendFeedback()
        {
            int stars = 0;
            // StarClicked always selects a run of stars starting at index 1, so this count is the
            // rating. For example, clicking star 3 gives 3, and with no click it gives 0.
            foreach (RatingStar star in ListOfStars)
            {
                if (star.isSelected)
                {
                    stars++;
                }
            }

           _customerAPI.SendStationFeedback(StationID, stars, Message);
           await _logger.TrackEvent("StationRated", new Dictionary<string, string> { { "StationID", StationID.ToString() }, { "Stars", stars.ToString() }, { "Message", Message } });

            await _messageService.PopLastPopup();
        }

        int StationID;
        public void Setup(int stationID)
        {
            _logger.LogBreadcrumb("RateSite_Setup");
            StationID = stationID;

            ListOfStars = new ObservableCollection<RatingStar>();

            // Indexes run from 1 through 5, so a clicked number compares directly against Index.
            for (int i = 1; i < 6; i++)
            {
                ListOfStars.Add(new RatingStar(false, i));
            }
        }

        [RelayCommand]
        void StarClicked(object Number)
        {
            foreach(RatingStar ratingStar in ListOfStars)
            {
                // The argument is parsed from its string form, so it may arrive as a string or an
                // int. For example, "4" selects stars 1 to 4 and clears star 5, and non-numeric
                // text makes int.Parse throw.
                if (ratingStar.Index <= int.Parse(Number.ToString()))
                {
                    ratingStar.isSelected = true;
                }
                else
                {
                    ratingStar.isSelected = false;
                }
            }
        }
    }

    public class RatingStar : BaseViewModel
    {
        public RatingStar(bool sel, int index) 
        {
            isSelected = sel;
            Index = index;
        }

        public int Index { get; set; }

        private bool _isSelected;
        public bool isSelected 
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                // ObservableCollection does not report changes to its items' properties, so each
                // star raises its own notification for the view.
                OnPropertyChanged("isSelected");
            }
        }
    }
}
