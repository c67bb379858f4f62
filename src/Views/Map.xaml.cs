/*
 * Binds a map view to its Maps_VM and turns the view model's static events into UI work:
 * animations, focusing or unfocusing the two entries, and a pulse over the site marker. The
 * constructor subscribes these handlers after InitializeComponent, so the named XAML elements
 * exist first. Focus loss in either entry is passed back out through the static actions below.
 */
using System.Threading.Tasks;
using TorroRel.Helper;
using TorroRel.ViewModels;

namespace TorroRel.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Map : ContentView
{
    /// <summary>
    /// Static, so every Map instance raises the same shared listeners when its target entry loses
    /// focus.
    /// </summary>
    public static Action onTargetFocusLost;
    public static Action onSearchFocusLost;


    public Map(Maps_VM vm)
    {

        InitializeComponent();
        BindingContext = vm;

        Maps_VM.HightlightBin += HighlightBin;
        Maps_VM.onHideKeyboard += HideKeyboard;
        Maps_VM.onSearchTextFocus += () => txtSearch.Focus();
        Maps_VM.onTargetTextFocus += () => txtTarget.Focus();
        Maps_VM.onJumpedToSite += OnJumpedToSite;


	}

    /// <summary>
    /// Three pulses: siteFinder starts at scale 2, then 1.5, then 1, and each shrinks to 0 while
    /// fading over 300 ms. Scale and opacity are reset between pulses and restored to 1 once it is
    /// hidden.
    /// </summary>
    private async void OnJumpedToSite()
    {

        siteFinder.IsVisible = true;
		siteFinder.Scale = 2;
        siteFinder.ScaleTo(0,300).IgnoreAwait();
        await siteFinder.FadeTo(0,300);
        siteFinder.Scale = 1.5;
        siteFinder.Opacity = 1;
        siteFinder.ScaleTo(0, 300).IgnoreAwait();
        await siteFinder.FadeTo(0, 300);
        siteFinder.Scale = 1;
        siteFinder.Opacity = 1;
        siteFinder.ScaleTo(0, 300).IgnoreAwait();
        await siteFinder.FadeTo(0, 300);
        siteFinder.IsVisible = false;
        siteFinder.Scale = 1;
        siteFinder.Opacity = 1;

	}

    private void HideKeyboard()
    {
        txtSearch.Unfocus();
        txtTarget.Unfocus();
    }

    /// <summary>
    /// Four 200 ms steps in sequence, about 800 ms in all.
    /// </summary>
    private async void HighlightBin()
    {
        await frmColor.FadeTo(0.8, 200).ConfigureAwait(false);
        await frmSize.ScaleTo(1.2, 200);
        await frmColor.FadeTo(0, 200).ConfigureAwait(false);
        await frmSize.ScaleTo(1, 200);
    }
    private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        // The cast throws if this handler is attached to anything other than a Grid.
        var layout = (Grid)sender;
        await layout.ScaleTo(0.8, 50);
        await layout.ScaleTo(1, 50);
    }
    private async void Image_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Any change to Scale starts a 500 ms full turn.
        if (e.PropertyName == "Scale")
        {
            await ((Image)sender).RelRotateTo(360, 500, Easing.CubicInOut);
        }
    }

    private void TargetEntry_Unfocused(object sender, Microsoft.Maui.Controls.FocusEventArgs e)
    {
        onTargetFocusLost?.Invoke();
    }

    /// <summary>
    /// This handler fires on losing focus and raises onSearchFocusLost.
    /// </summary>
    private void SearchEntry_Unfocused(object sender, Microsoft.Maui.Controls.FocusEventArgs e)
    {
        onSearchFocusLost?.Invoke();
    }
}
