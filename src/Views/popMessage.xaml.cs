/*
 * Shows a caller-supplied message in a popup and closes it on a button press. The text arrives
 * through the constructor and goes into the txtText element once the XAML layout is built.
 */
using AsyncAwaitBestPractices;
using CommunityToolkit.Maui;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Maui.Tabs;
using Microsoft.Maui.Graphics;
using Mopups.Services;
using Newtonsoft.Json;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using System;
using System.Net.Http.Json;
using Colors = Microsoft.Maui.Graphics.Colors;
using Color = Microsoft.Maui.Graphics.Color;
using Size = Microsoft.Maui.Graphics.Size;
using Mopups.Pages;
using Mopups.Enums;
using Mopups.Animations;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Controls.StyleSheets;
using Style = Microsoft.Maui.Controls.Style;

namespace TorroRel.Views;

public partial class popMessage : PopupPage
{
    public popMessage(string Message)
	{
		InitializeComponent();
		// This must come after InitializeComponent, because txtText is created there.
		txtText.Text = Message;
	}

    private async void Button_Clicked(object sender, EventArgs e)
    {
        // Pops only when a popup is on the stack, as in the close handler of popImpressum.
        if (MopupService.Instance.PopupStack.Count > 0)
        {
            await MopupService.Instance.PopAsync(true);
        }
    }
}
