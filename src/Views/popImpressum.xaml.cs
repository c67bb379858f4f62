/*
 * Shows a popup page whose only code-side behavior is closing itself. The constructor builds the
 * layout from the paired XAML, and the button handler removes the topmost popup from the Mopups
 * stack with animation.
 */
using Aptabase.Maui;
using AsyncAwaitBestPractices;
using CommunityToolkit.Maui;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Maui.Tabs;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Maps;
using Microsoft.Maui.Storage;
using Mopups.Services;
using Newtonsoft.Json;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using System;
using System.Net.Http.Json;
using System.Security.Cryptography;
using TorroRel.Controls;
using TorroRel.Views;
using ArgumentException = System.ArgumentException;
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

public partial class popImpressum : PopupPage
{
    public popImpressum()
    {
        // Creates the controls declared in the XAML file; nothing named there exists before this
        // call.
        InitializeComponent();
    }

    private async void Button_Clicked(object sender, EventArgs e)
    {
        // The count check skips the pop when no popup is on the stack.
        if (MopupService.Instance.PopupStack.Count > 0)
        {
            // Pops whichever popup is topmost; passing true animates the close.
            await MopupService.Instance.PopAsync(true);
        }
    }
}
