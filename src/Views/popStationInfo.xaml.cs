/*
 * A popup that shows one site's information. After construction, Setup must be called with a site
 * id. It waits for the view model to load that site, then binds the page to it. Next, on the main
 * thread, it fills the header grid and the opening-times grid with views built from template
 * selectors kept in the page's resources. It also runs a press animation on image buttons.
 */
using System;
using System.Threading.Tasks;
using Mopups.Interfaces;
using Mopups.Services;
using TorroRel.ViewModels;

namespace TorroRel.Views
{
    public partial class popStationInfo : Mopups.Pages.PopupPage
    {
        popStationInfo_VM _vm;

        public popStationInfo(popStationInfo_VM vm)
        {
            _vm = vm;

            InitializeComponent();
        }

        /// <summary>
        /// Returns false as soon as the view model's Setup fails, before the page is bound or any
        /// view is built, so callers should check the result before showing the popup.
        /// </summary>
        public async Task<bool> Setup(int siteId)
        {

            if (!await this._vm.Setup(siteId))
                return false;

            this.BindingContext = this._vm;

            // Load the site header
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                this.grdHeader.ClearLogicalChildren();
                TorroRel.Controls.SiteInformation_HeaderTemplateSelector templateSelector = (TorroRel.Controls.SiteInformation_HeaderTemplateSelector)this.Resources["HeaderTemplateSelector"];
                // The selector chooses a template from the view model. The template's content is
                // cast to View, and when the cast gives null nothing is added.
                View view = templateSelector.SelectTemplate(_vm, this).CreateContent() as View;
                if (view != null)
                {
                    view.BindingContext = _vm;
                    this.grdHeader.Children.Add(view);
                }
            });

            // Load the opening times
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                this.OpeningTimesGrid.ClearLogicalChildren();
                TorroRel.Controls.SiteInformation.TemplateSelector_OpeningTimes templateSelector = (TorroRel.Controls.SiteInformation.TemplateSelector_OpeningTimes)this.Resources["OpeninigTimesTemplateSelector"];
                View view = templateSelector.SelectTemplate(_vm, this).CreateContent() as View;
                if (view != null)
                {
                    view.BindingContext = _vm;
                    this.OpeningTimesGrid.Children.Add(view);
                }
            });

            return true;
        }

        private async void ImageButton_Clicked(object sender, EventArgs e)
        {
            var layout = (ImageButton)sender;

            // Sequence the animations
            await layout.ScaleTo(0.8, 250);
            // Each step lasts 250 ms. Awaiting the first finishes the shrink to 0.8 before the
            // button grows back, so the press takes 500 ms in all.
            await layout.ScaleTo(1, 250);
        }

        /// <summary>
        /// Whenever a child is added, the switcher goes back to index 0, the first view.
        /// </summary>
        private void ViewSwitcher_ChildAdded(object sender, ElementEventArgs e)
        {
            ((Sharpnado.Tabs.ViewSwitcher)sender).SelectedIndex = 0;
        }

        private void ViewSwitcher_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }
    }
}
