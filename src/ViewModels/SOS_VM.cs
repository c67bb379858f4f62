using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.ApplicationModel.Communication;
using TorroRel.Helper;
using TorroRel.Models;
using TorroRel.Models.Sites;
using TorroRel.Services.Interfaces;

namespace TorroRel.ViewModels;

public partial class SOS_VM : ObservableObject
{
    private readonly ICustomLogger _logger;
    private readonly IHelperClass _helper;
    private readonly IPopupController _messageService;

    [ObservableProperty]
    private bool gPSactivated;

    [ObservableProperty]
    private ObservableCollection<SiteSmall> listOfStations;

    [ObservableProperty]
    private SiteInformation nearestStation;

    [ObservableProperty]
    private bool isLoading;

    [ObservableProperty]
    private bool showStation;

    private Location CurrentLocation;

    public SOS_VM(ICustomLogger logger, IHelperClass helper, IPopupController messageService)
    {
        _logger = logger;
        _helper = helper;
        _messageService = messageService;

        isLoading = true;
    }

    [RelayCommand]
    private async Task CallHotline()
    {
        try
        {
            await _logger.TrackEvent("HotlineCalled");

            if (PhoneDialer.IsSupported)
            {
                PhoneDialer.Open("0800/5550100");
            }
            else
            {
                await Messages.CustomError("Diese Funktion wird auf Deinem Gerät nicht unterstützt");
            }
        }
        catch (Exception ex)
        {
            await _logger.LogError(ex);
            Messages.UnknownError();
        }
    }

    [RelayCommand]
    private async Task Close() => await _messageService.PopLastPopup();

    public async Task Setup()
    {
        try
        {
#if ANDROID
            PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

            // The permission is requested only when it is not granted yet; the request must run
            // on the main thread.
            if (status != PermissionStatus.Granted)
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                });
            }
#else
            // Only Android asks for the permission; elsewhere the platform grants it.
            PermissionStatus status = PermissionStatus.Granted;
#endif

            // Any status other than Denied still tries the last known location, which may be null.
            if (status == PermissionStatus.Denied)
            {
                GPSactivated = false;
            }
            else
            {
                // Only the cached location is used, so this can return null if the device has no
                // recent fix.
                CurrentLocation = await Geolocation.GetLastKnownLocationAsync();
            }
        }
        catch (Exception ex)
        {
            await _logger.LogError(ex);
        }

        // With no location, GPS is shown as off and IsLoading stays true because GetData is
        // skipped.
        if (CurrentLocation == null)
        {
            GPSactivated = false;
        }
        else
        {
            await GetData();
            // Set only after the station lookup has finished.
            GPSactivated = true;
        }
    }

    private async Task GetData()
    {
        try
        {
            NearestStation = await _helper.GetNextStation(CurrentLocation);

            // The station panel is shown only when a station was found.
            ShowStation = NearestStation != null;
        }
        catch (Exception ex)
        {
            await _logger.LogError(ex);
            Messages.UnknownError();
        }

        // Reached on success and on failure, so the loading state always ends once a lookup ran.
        IsLoading = false;
    }
}
