// Stand-in for the NuGet package Mopups (not served here); not the package itself.
// A popup page is an ordinary ContentPage that MopupService keeps on its own stack above the app's pages.
using Microsoft.Maui.Controls;
using Mopups.Interfaces;
using Mopups.Services;

namespace Mopups.Pages;

public class PopupPage : ContentPage
{
    public static readonly BindableProperty AnimationProperty =
        BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage));

    public static readonly BindableProperty BackgroundInputTransparentProperty =
        BindableProperty.Create(nameof(BackgroundInputTransparent), typeof(bool), typeof(PopupPage), false);

    /// <summary>Raised when the user taps outside the popup's content (see <see cref="SendBackgroundClick"/>).</summary>
    public event EventHandler? BackgroundClicked;

    /// <summary>How the popup enters and leaves. Kept as data: there is no screen to animate on.</summary>
    public IPopupAnimation? Animation
    {
        get => (IPopupAnimation?)GetValue(AnimationProperty);
        set => SetValue(AnimationProperty, value);
    }

    /// <summary>True lets taps on the dimmed background pass through to the page below.</summary>
    public bool BackgroundInputTransparent
    {
        get => (bool)GetValue(BackgroundInputTransparentProperty);
        set => SetValue(BackgroundInputTransparentProperty, value);
    }

    /// <summary>
    /// What a tap on the background does: raises <see cref="BackgroundClicked"/> and then closes this
    /// popup when it is the top one. The host calls this for a tap outside the popup.
    /// </summary>
    public async Task SendBackgroundClick()
    {
        BackgroundClicked?.Invoke(this, EventArgs.Empty);
        var stack = MopupService.Instance.PopupStack;
        if (stack.Count > 0 && ReferenceEquals(stack[^1], this))
            await MopupService.Instance.PopAsync();
    }
}
