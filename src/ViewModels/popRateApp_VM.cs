/*
 * Backs a rate-the-app popup: each of its three commands closes the topmost popup through the
 * injected controller. Rate changes no settings, while NextTime and Cancel first write the
 * UserSettings flags.
 */
using CommunityToolkit.Mvvm.Input;
using TorroRel.Services.Interfaces;
using TorroRel.Data;
using CommunityToolkit.Mvvm.ComponentModel;

namespace TorroRel.ViewModels
{
    public partial class popRateApp_VM : ObservableObject
    {
        IPopupController popupController;

        public popRateApp_VM(IPopupController _popupController)
        {
            popupController = _popupController;
        }

        [RelayCommand]
        private async Task Rate(object obj)
        {
            await popupController.PopLastPopup();
        }

        [RelayCommand]
        private async Task NextTime()
        {
            // Clearing the rated flag and zeroing the start count puts both settings back to their
            // not-yet-rated state before the popup closes.
            UserSettings.AppIsRated = false;
            UserSettings.AppStartCount = 0;

            await popupController.PopLastPopup();
        }

        [RelayCommand]
        private async Task Cancel(object obj)
        {
            // Only this path marks the app as rated; Rate leaves both settings untouched.
            UserSettings.AppIsRated = true;
            await popupController.PopLastPopup();
        }
    }
}
