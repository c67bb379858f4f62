/*
 * Builds the page's XAML controls, hides the navigation bar and binds the page to the supplied
 * view model.
 */
using Microsoft.Maui.Controls;
using TorroRel.ViewModels;

namespace TorroRel.Views
{
    public partial class Loading : ContentPage
    {
        public Loading(Loading_VM vm)
        {
            InitializeComponent();

            // Has a visible effect only when this page is shown inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = vm;
        }

    }

}
