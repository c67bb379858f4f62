using Microsoft.Maui.Controls.Xaml;
using Mopups.Pages;
using Mopups.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using TorroRel.Controls;
using TorroRel.Helpers;
using TorroRel.Models;
using TorroRel.Resources;

namespace TorroRel.Views;

/// <summary>
/// Shared popup sheet showing a station name + tappable list of services.
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class popStationInfo : PopupPage
{
    public int stationCode;
    public string stationName = "";

    /// <summary>Raised when the user selects a service icon.</summary>
    public event Action<OpenServices>? ServiceSelected;

    public popStationInfo(string name, List<OpenServices> services)
    {
        InitializeComponent();

        lblStationName.Text = name;

        // A null list is treated as empty so Take, Count and the tap check below never see null.
        var svcs = services ?? new();

        List<(string icon, bool active)> normalizedActive = svcs
            .Take(4)
            .Select(b =>
            {
                BaseService s = b;
                // A null entry becomes a default tuple with a null icon, keeping slot positions
                // aligned with svcs so a tapped index maps to the same service.
                if (b == null)
                    return default((string, bool));
                return (s.IconActive, true);
            })
            .ToList();

        IconStrip.IconsActive = normalizedActive;
        IconStrip.IconsInactive = Enumerable.Empty<(string icon, bool active)>().ToList();
        IconStrip.ItemSize = 24;
        IconStrip.Spacing = 6;
        IconStrip.ClickedCommand = ClickedIconCommand;
        IconStrip.ServicesDisplayed = true;
        IconStrip.MaxServices = 4;
        // Only the first four are shown; more than four sets the "and more" marker.
        IconStrip.AndMore = svcs.Count > 4;
        IconStrip.IsVisible = normalizedActive.Count > 0 && (normalizedActive[0].icon != Consts.gatekeeper);
        IconStrip.IconTapped = idx =>
        {
            // Guards against indexes outside the list before notifying the opener.
            if (idx >= 0 && idx < svcs.Count)
                ServiceSelected?.Invoke(svcs[idx]);
        };
    }

    /// <summary>
    /// Throws if station is null, since the null-forgiving operator only silences the warning.
    /// </summary>
    public popStationInfo(StationLine? station, int index) : this(station!.StationName, station!.Services) { }
}
