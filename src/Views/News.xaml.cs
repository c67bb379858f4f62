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
        /// <summary>
        /// The XAML compiles its bindings against News_VM, so this view's BindingContext must be a
        /// News_VM.
        /// </summary>
        public News()
        {
            // Builds the XAML tree, including the templates and selector declared in the view's
            // resources.
            InitializeComponent();
        }
    }
}
