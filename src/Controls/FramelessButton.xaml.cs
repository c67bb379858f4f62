/*
 * Declares an icon button's bindable icon source, selection flag, command and command parameter;
 * this code only stores those values. Tapping plays a press animation that shrinks the tapped
 * image to 70% and grows it back, about 300 ms in all.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls.Xaml;

namespace TorroRel.Controls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class FramelessButton : ContentView
{
    public static readonly BindableProperty IconSourceProperty = BindableProperty.Create(nameof(IconSource), typeof(string), typeof(Image));
    public static readonly BindableProperty isSelectedProperty = BindableProperty.Create(nameof(isSelected), typeof(bool), typeof(Image));
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CustomImageButton));
    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(CustomImageButton));

    public string IconSource
    {
        get => (string)GetValue(IconSourceProperty);
        set => SetValue(IconSourceProperty, value);
    }
    
    public bool isSelected
    {
        get => (bool)GetValue(isSelectedProperty);
        set => SetValue(isSelectedProperty, value);
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    
    public FramelessButton()
    {
        InitializeComponent();
        
    }
    
    /// <summary>
    /// The sender is cast to Image, so this handler must be attached to an Image's gesture
    /// recognizer, and any other sender throws InvalidCastException.
    /// </summary>
    private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        var layout = (Image)sender;
        // Animate on its tapped state
        await layout.ScaleTo(0.7, 150, Easing.SinIn);
 
        // Return to normal size
        await layout.ScaleTo(1, 150, Easing.SinOut);
    }

}
