using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Mopups.Pages;
using Mopups.Services;
using TorroRel.Models;
using TorroRel.Services;

namespace TorroRel.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class popStationInfo : PopupPage
{
    /// <summary>
    /// Colours are chosen once here from App.IsDarkMode; a theme change while the popup is open
    /// does not recolour it, since nothing re-runs this choice.
    /// </summary>
    public popStationInfo()
    {
        InitializeComponent();
        
        if (App.IsDarkMode)
        {
            AccessibleTextColor = SharedColors.TextWhite;
            IconsUnderTextBackgroundColor = SharedColors.SurfaceDark;
            SeperationColor = SharedColors.SurfaceMedium;
            ArrowIconColor = SharedColors.PrimaryRed;
        }
        else
        {
            AccessibleTextColor = SharedColors.TextDark;
            IconsUnderTextBackgroundColor = SharedColors.SurfaceLight;
            SeperationColor = SharedColors.SurfaceSeperationer;
            ArrowIconColor = SharedColors.BrandTealBlue;
        }
        
        // Binding to itself lets the XAML bind directly to the colour properties below; these were
        // set before this line, so the first binding pass already reads the theme colours.
        BindingContext = this;
    }

    private Color _accessibleTextColor;
    /// <summary>
    /// Used for icons/text that needs to show on top of a normal background
    /// </summary>
    public Color AccessibleTextColor
    {
        get => _accessibleTextColor;
        set
        {
            // Skips the change notification when the same colour is assigned again, so bound views
            // are not refreshed needlessly.
            if (_accessibleTextColor != value)
            {
                _accessibleTextColor = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Background drawn behind icons that sit under text, switched between dark and light surfaces
    /// with the theme.
    /// </summary>
    private Color _iconsUnderTextBackgroundColor;
    public Color IconsUnderTextBackgroundColor
    {
        get => _iconsUnderTextBackgroundColor;
        set
        {
            if (_iconsUnderTextBackgroundColor != value)
            {
                _iconsUnderTextBackgroundColor = value;
                OnPropertyChanged();
            }
        }
    }

    private Color _seperationColor;
    public Color SeperationColor
    {
        get => _seperationColor;
        set
        {
            if (_seperationColor != value)
            {
                _seperationColor = value;
                OnPropertyChanged();
            }
        }
    }

    private Color _arrowIconColor;
    public Color ArrowIconColor
    {
        get => _arrowIconColor;
        set
        {
            if (_arrowIconColor != value)
            {
                _arrowIconColor = value;
                OnPropertyChanged();
            }
        }
    }
}
