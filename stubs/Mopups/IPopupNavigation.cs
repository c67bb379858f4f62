// Stand-in for the NuGet package Mopups (not served here); not the package itself.
using Mopups.Pages;

namespace Mopups.Interfaces;

/// <summary>The popup stack. PopupStack[0] is the lowest popup, PopupStack[^1] the one on top.</summary>
public interface IPopupNavigation
{
    IReadOnlyList<PopupPage> PopupStack { get; }

    Task PushAsync(PopupPage page, bool animate = true);

    Task PopAsync(bool animate = true);

    Task PopAllAsync(bool animate = true);
}

/// <summary>What PopupPage.Animation holds (e.g. a ScaleAnimation).</summary>
public interface IPopupAnimation
{
}
