/*
 * Code-behind for a news view that binds to its injected view model and briefly shrinks tapped
 * cells as feedback.
 */
using CommunityToolkit.Maui.Alerts;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using TorroRel.Helper;
using TorroRel.Models;
using TorroRel.ViewModels;
using TorroRel.Views;
using static System.Net.WebRequestMethods;

namespace TorroRel.Views
{
    public partial class News : ContentView
    {
        public News(News_VM vm)
        {
            InitializeComponent();
            // Bindings in the markup resolve against this injected view model.
            BindingContext = vm;
        }

        /// <summary>
        /// Tap feedback on a news cell; the cell's ClickCommand does the expanding.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var view = (View)sender;
            // Shrinks to 95% over 50 ms, then restores over another 50 ms.
            await view.ScaleTo(0.95, 50);
            await view.ScaleTo(1, 50);
        }
    }
}
