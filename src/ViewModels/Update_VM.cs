/*
 * Backs the update-notice popup: Setup copies an AppVersion's feature notes into UpdateNotes,
 * Close dismisses the popup, and OpenStore opens the platform's store page before dismissing it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Sentry;
using System.Collections.ObjectModel;
using TorroRel.Models.ApiResponses.Helper;
using TorroRel.Services.Interfaces;

namespace TorroRel.ViewModels
{
    public partial class  Update_VM : ObservableObject
    {
        private readonly IPopupController _popups;

        [ObservableProperty]
        ObservableCollection<string> updateNotes;

        public Update_VM(IPopupController _popups)
        {
            this._popups = _popups;
        }

        #region Commands

        [RelayCommand]
        async Task Close()
        {
            await _popups.PopLastPopup();
        }

        [RelayCommand]
        async Task OpenStore()
        {
            string url = "";

            // Android gets the Play Store page, and every other platform gets the App Store link.
            if(DeviceInfo.Platform == DevicePlatform.Android)
                url = "https://play.google.com/store/apps/details?id=de.raldavo";
            else
                url = "https://apps.apple.com/us/app/lantalor/id1155056626";

            await Launcher.OpenAsync(url);

            await _popups.PopLastPopup();
        }

        #endregion

        public void Setup(AppVersion version) {
            // Builds a fresh collection and assigns it once, so the view gets one property change
            // instead of one change per note.
            var notes = new ObservableCollection<string>();
            foreach (var item in version.Features)
            {
                notes.Add(item);
            }

            UpdateNotes = notes;
        }
    }
}
