/*
 * Popup page, shown through Mopups, that builds its XAML controls and binds them to a view model
 * created from the customer API and a card ID.
 */
using Mopups.Pages;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Controls.Xaml;
using TorroRel.ViewModels.CardData;
using Mopups.Animations;
using Mopups.Enums;

using SkiaSharp;
using Microsoft.Extensions.Logging;


namespace TorroRel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class popRequestCredit : Mopups.Pages.PopupPage
	{
        

        public popRequestCredit(TorroRel.Data.APIs.Interfaces.ICustomer_API customer_API, int cardID)
		{
			InitializeComponent ();
            // The view model is built here rather than passed in, so each popup gets a new one for
            // cardID.
            BindingContext=new popRequestCredit_VM(customer_API, cardID);
        }
	}
}
