using Mopups.Pages;
using System.Threading.Tasks;
using TorroRel.Services;
using TorroRel.ViewModels;

namespace TorroRel.Views;

public partial class popStationInfo : PopupPage
{
    #region Popup Page Implementation

    #region Closing Events

    /// <summary>
    /// Sets the shared close flag before the base call, so whatever reads
    /// GlobalVariables.bCloseInfoPopup sees the close request however the base decides to dismiss.
    /// </summary>
    protected override bool OnBackgroundClicked()
    {
        GlobalVariables.bCloseInfoPopup = true;
        return base.OnBackgroundClicked();
    }

    /// <summary>
    /// Only raises the close flag; returning false leaves the back press unhandled here.
    /// </summary>
    public static bool IsBackButtonPressed()
    {
        GlobalVariables.bCloseInfoPopup = true;

        return false;
    }

    #endregion

    #region Close Animation

    protected override Task OnAppearingAnimationBeginAsync()
    {
        return base.OnAppearingAnimationBeginAsync();
    }

    /// <summary>
    /// Awaits the base so the disappearing animation fully completes before this task finishes.
    /// </summary>
    protected override async Task OnDisappearingAnimationEndAsync()
    {
        await base.OnDisappearingAnimationEndAsync();
    }

    #endregion

    #endregion
}
