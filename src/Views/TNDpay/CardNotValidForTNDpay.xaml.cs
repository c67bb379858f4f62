/*
 * Displays a caller-supplied message and forwards button clicks to a static callback that every
 * instance shares.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace TorroRel.Views.TNDpay;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CardNotValidForTNDpay : ContentView
{
    public static Action onRefreshClicked;

	public CardNotValidForTNDpay(string Message)
	{
		InitializeComponent();

        txtText.Text = Message;
	}

    private void Button_Clicked(object sender, EventArgs e)
    {
        // Does nothing if no callback has been assigned.
        onRefreshClicked?.Invoke();
    }
}
