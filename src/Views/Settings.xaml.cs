/*
 * Code-behind for a settings view that binds its layout to the given view model and animates
 * buttons, briefly enlarging one when its Text changes and shrinking one when clicked.
 */
using AsyncAwaitBestPractices;
using TorroRel.Models;
using Microsoft.VisualBasic;
using Microsoft.Extensions.Logging;
using SkiaSharp;
using Sentry;
using Microsoft.Maui.Animations;

namespace TorroRel.Views;

public partial class Settings : ContentView
{
    public Settings(ViewModels.Settings_VM vm)
	{
		InitializeComponent();
		this.BindingContext = vm;
	}

    private async void Button_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        try
        {
            // ScaleTo changes Scale, which raises PropertyChanged again, so filtering on Text
            // keeps the animation from re-triggering itself.
            if (e.PropertyName == "Text")
            {
                await ((Button)sender).ScaleTo(1.2, 100);
                await ((Button)sender).ScaleTo(1, 100);
            }
        }
        catch (Exception)
        {
        }
    }

    private async void Button_Clicked(object sender, EventArgs e)
    {
        // An async void handler has no caller to observe exceptions, so animation failures are
        // caught and dropped here.
        try
        {
            await ((Button)sender).ScaleTo(0.8, 100);
            await ((Button)sender).ScaleTo(1, 50);
        }
        catch (Exception)
        {
        }
    }
}
