/*
 * A content view with a bindable Command; tapping its Image plays a short shrink-and-restore
 * animation.
 */
#nullable disable
using System.Windows.Input;
using TorroRel.Controls;
namespace TorroRel.Controls;

public partial class TextBoxDeleteButton : ContentView
{
    /// <summary>
    /// Binds one way from source to view and defaults to null.
    /// </summary>
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(
        "Command", typeof(ICommand), typeof(TextBoxDeleteButton),default(ICommand),defaultBindingMode:BindingMode.OneWay);
    public ICommand Command {
        get => (ICommand)GetValue(CommandProperty);
        set => this.SetValue(CommandProperty, value);
    }

    public TextBoxDeleteButton()
    {
        this.InitializeComponent();
    }



    /// <summary>
    /// The sender must be an Image, or the cast throws; it scales to 0.7 and back in two awaited
    /// 150 ms steps.
    /// </summary>
    private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        var layout = (Image)sender;
        await layout.ScaleTo(0.7, 150, Easing.SinIn);
        await layout.ScaleTo(1, 150, Easing.SinOut);
    }
}
