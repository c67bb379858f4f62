using CommunityToolkit.Mvvm.ComponentModel;
using Mopups.Services;
using System;
using System.Windows.Input;
using TorroRel.Data;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Models;
using static TorroRel.Helper.Messages;

namespace TorroRel.ViewModels.CardData
{
    public partial class popRequestCredit_VM : ObservableObject
    {
        /// <summary>
        /// Each read of the getter builds a new Command instance.
        /// </summary>
        public ICommand cmdOK
        {
            get
            {
                return new Command(SendRequest);
            }
        }

        public ICommand cmdClose
        {
            get
            {
                // Closes through MopupService directly instead of going through a popup controller
                // like the other popups.
                return new Command(async() => { await MopupService.Instance.PopAsync(); }); 
            }
        }

        public popRequestCredit_VM()
        {

        }

        private void SendRequest()
        {

        }
    }
}
