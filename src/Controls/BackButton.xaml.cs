/*
 * A content view that acts as a back button; whatever it runs is supplied through the bindable
 * Command property, and its layout comes from InitializeComponent.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Layouts;

namespace TorroRel.Controls;

public partial class BackButton : ContentView
{
    public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(CustomImageButton));

    /// <summary>
    /// Backed by CommandProperty, so a value set from code and one set by XAML binding are stored
    /// in the same place.
    /// </summary>
    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }
    public BackButton()
	{
		InitializeComponent();
	}
}
