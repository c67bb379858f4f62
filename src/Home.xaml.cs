/*
 * Places five injected views in a tab switcher and shakes a logo when static view-model events
 * fire. A nearby-station event starts a repeating shake loop, a pay tap stops it for good, and a
 * reset returns to the first tab. The isAnimating and animateLogo flags are shared by these
 * handlers and the loop.
 */
using TorroRel.ViewModels;

namespace TorroRel;

public partial class Home : ContentPage
{
    private bool isAnimating;
    private bool animateLogo = true;
    public Home(Home_VM vm, Views.Map map, Views.UserProfile userProfile, Views.News news, Views.Settings settings, Views.Pay pay, Views.popStationInfo stationInfo)
    {
        InitializeComponent();

        BindingContext = vm;

        this.Switcher.Add(map);
        this.Switcher.Add(userProfile);
        this.Switcher.Add(news);
        this.Switcher.Add(settings);
        this.Switcher.Add(pay);

        // Passing through index 1 makes the assignment of 0 a change of value, whatever the
        // starting index.
        Switcher.SelectedIndex = 1;
        Switcher.SelectedIndex = 0;

        Maps_VM.TNDpayStationNearby += () => AnimateTNDpayLogo(true);

        Home_VM.onPayTapped += () => {
            // The flag is never set back to true, so the running loop ends after its current pause
            // and later nearby events never start another shake.
            animateLogo = false;
            AnimateTNDpayLogo(false);
        };

        Settings_VM.onReset += () => {
            Switcher.SelectedIndex = 0;
        };
    }

    public async void AnimateTNDpayLogo(bool animate) {
        // While a loop is running, further calls return here, so repeated nearby events never
        // stack loops.
        if(isAnimating)
            return;
        isAnimating = true;

        uint timeout = 50;

        // Each pass runs seven 50 ms moves, about 350 ms of shaking, and then waits 3 s before the
        // flag is checked again.
        while(animate && animateLogo) {
            await MainThread.InvokeOnMainThreadAsync(async () => {
                await logo.TranslateTo(-15, -15, timeout);
                await logo.TranslateTo(15, -15, timeout);
                await logo.TranslateTo(-10, -15, timeout);
                await logo.TranslateTo(10, -15, timeout);
                await logo.TranslateTo(-5, -15, timeout);
                await logo.TranslateTo(5, -15, timeout);
                await logo.TranslateTo(0, -15, timeout);

                logo.TranslationX = 0;
            });
            await Task.Delay(3000);
            await Task.Yield();
        }
        
        isAnimating = false;
    }
}
