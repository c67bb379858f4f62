using Microsoft.Maui.Controls;
using Mopups.Pages;
using Mopups.Services;
using TorroRel.DTOs;
using TorroRel.Models;

namespace TorroRel.Views
{
    public partial class StationList : PopupPage
    {
        /// <summary>
        /// Constructor for the Mopups popup; the page shows nothing until a caller pushes it.
        /// </summary>
        public StationList()
        {
            // Must run first so XAML-named elements exist before any later use.
            InitializeComponent();
        }
    }
}
