/*
 * Backs a filter popup in which the user toggles stored services, products and payment types and
 * picks a charging power. GetData loads the three lists from the database, flags the favorite
 * product, and replaces the bound collections. CheckCounts then rewrites the three summary texts.
 * Toggling an item, or the static BaseService.isClicked event, saves the change and recounts.
 * Close stores the charging power, raises OnFilterSet and pops the popup. CheckCounts and Reset
 * read all three lists, so GetData must have filled them first.
 */
using TorroRel.Services.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TorroRel.Data;
using TorroRel.Models;
using System.Collections.ObjectModel;

namespace TorroRel.ViewModels
{
    public partial class popSetFilter_VM : ObservableObject
    {
        /// <summary>
        /// Backing field; the CurrentWidth setter keeps it at 80 or below.
        /// </summary>
        private double _CurrentWidth;

        private readonly IDatabase _database;
        private readonly IPopupController _messageService;

        [ObservableProperty]
        string productText;
        [ObservableProperty]
        string serviceText;
        [ObservableProperty]
        string paymentText;
        [ObservableProperty]
        ObservableCollection<Service> listOfServices;
        [ObservableProperty]
        ObservableCollection<Product> listOfProducts;
        [ObservableProperty]
        ObservableCollection<Payment> listOfPayments;
        [ObservableProperty]
        int selectedChargingPower;
        [ObservableProperty]
        bool isEmobility = false;
        /// <summary>
        /// The setter clamps the value to 80. A 520-wide window gives (520 - 120) / 4 = 100, stored
        /// as 80, while a 400-wide window gives 70, kept as is.
        /// </summary>
        public double CurrentWidth
        {
            get 
            {
                return _CurrentWidth;
            }
            set 
            {
                if (value < 80) 
                {
                    _CurrentWidth = value;
                }
                else 
                {
                    _CurrentWidth = 80;
                }
                OnPropertyChanged(nameof(CurrentWidth));
            }
        }
        /// <summary>
        /// Static, so every instance raises the same events and any subscriber hears them all.
        /// </summary>
        public static Action OnFilterSet;
        public static Action onSwitchtoSettings;

        [RelayCommand]
        private async Task SelectFilterItem(object item) 
        {
            // The command parameter must be a BaseService, or the cast throws
            // InvalidCastException.
            BaseService baseService = (BaseService)item;
            baseService.isSelected = !baseService.isSelected;
            // The flipped flag is written before recounting, so the database and the summary texts
            // agree.
            await _database.UpdateItem(item);
            CheckCounts();
        }

        [RelayCommand]
        public async Task Close()
        {
            // The charging power is only copied into UserSettings here, so changing it and leaving
            // without Close does not store it.
            UserSettings.FavoriteCharingPower = SelectedChargingPower;
            OnFilterSet?.Invoke();
            await _messageService.PopLastPopup();
        }
        [RelayCommand]
        public void ChangeFavorit() 
        {
            onSwitchtoSettings?.Invoke();
        }

        [RelayCommand]
        private async Task Reset()
        {
            foreach (var service in ListOfServices.Where(x => x.isSelected))
            {
                service.isSelected = false;
                await _database.UpdateItem(service);
            }
            foreach (var product in ListOfProducts.Where(x => x.isSelected))
            {
                product.isSelected = false;
                await _database.UpdateItem(product);
            }
            foreach (var payment in ListOfPayments.Where(x => x.isSelected))
            {
                // A payment is deselected and written only when its name contains both of the two
                // card strings or neither of them. A payment whose name contains exactly one of
                // them stays selected.
                if (payment.Name.Contains("Tankkarte LANTALOR") == payment.Name.Contains("Raiffeisen Card")) 
                {
                    payment.isSelected = false;
                    await _database.UpdateItem(payment);
                }
            }
            // The charging power goes back to 11 only when e-mobility is on. Otherwise both values
            // stay unchanged.
            if (UserSettings.IsEmobility)
            {
                SelectedChargingPower = 11;
                UserSettings.FavoriteCharingPower = 11;
            }
            CheckCounts();
        }

        public popSetFilter_VM(IRepositoryFactory _repositoryFactory, IPopupController messageService)
        {
            _database = _repositoryFactory!.Database;
            _messageService = messageService;

            // Runs on a thread-pool thread and is not awaited, so the constructor returns before
            // the width is set.
            Task.Run(SetResolution);
            
            // These static subscriptions let clicks and favorite changes made elsewhere refresh
            // this instance.
            BaseService.isClicked += CheckCounts;
            popSelectFavoriteProduct_VM.FavoriteChanged += GetData;
        }

        void SetResolution() 
        {
            double width = Microsoft.Maui.Controls.Application.Current.Windows[0].Width;
            CurrentWidth = (width - 120) / 4;
        }

        /// <summary>
        /// Counts the selected items in each list and picks a zero, one or plural text. Three
        /// selected products give "3 Produkte ausgewählt".
        /// </summary>
        void CheckCounts() 
        {
            var counterService = ListOfServices.Where(x => x.isSelected).Count();
            var counterProduct = ListOfProducts.Where(x => x.isSelected).Count();
            var counterPayment = ListOfPayments.Where(x => x.isSelected).Count();
            if (counterPayment == 0)
            {
                PaymentText = "Keine Zahlarten ausgewählt";
            }
            else if (counterPayment == 1)
            {
                PaymentText = "Eine Zahlart ausgewählt";
            }
            else 
            {
                PaymentText = counterPayment.ToString() + " Zahlarten ausgewählt";
            }
            if (counterProduct == 0)
            {
                ProductText = "Kein Produkt ausgewählt";
            }
            else if (counterProduct == 1)
            {
                ProductText = "Ein Produkt ausgewählt";
            }
            else
            {
                ProductText = counterProduct.ToString() + " Produkte ausgewählt";
            }
            if (counterService == 0)
            {
                ServiceText = "Kein Service ausgewählt";
            }
            else if (counterService == 1)
            {
                ServiceText = "Ein Service ausgewählt";
            }
            else
            {
                ServiceText = counterService.ToString() + " Services ausgewählt";
            }
        }

        /// <summary>
        /// Being async void, it returns at the first await. Callers cannot wait for the lists to
        /// load.
        /// </summary>
        public async void GetData()
        {
            IsEmobility = UserSettings.IsEmobility;
            SelectedChargingPower = UserSettings.FavoriteCharingPower;
            var products = (await _database.GetListOfProducts()).ToList();
            foreach (var item in products)
            {
                // Every product is cleared first, so only products whose ID equals the stored
                // favorite's ID end up flagged.
                item.IsFavorit = false;
                if (item.ID == UserSettings.FavoriteProduct.ID)
                {
                    item.IsFavorit = true;
                }
            }
            var newListOfProduct = new ObservableCollection<Product>();
            foreach (var item in products)
            {
                newListOfProduct.Add(item);
            }
            // Assigning a new collection raises the property change, so bound views pick up the
            // new list as a whole.
            ListOfProducts = newListOfProduct;
            var newListOfService = new ObservableCollection<Service>();
            foreach (var item in await _database.GetListOfServices())
            {
                newListOfService.Add(item);
            }
            ListOfServices = newListOfService;

            var shownServices = new ObservableCollection<Service>();
            // Hides service 22 and services 31 through 38 from the shown list. Those items are not
            // changed in the database.
            foreach (var item in ListOfServices.Where(x=>x.ID != 22 && (x.ID < 31 || x.ID > 38)))
            {
                shownServices.Add(item);
            }
            ListOfServices = shownServices;

            var newListOfPayment = new ObservableCollection<Payment>();
            foreach (var item in await _database.GetListOfPayment())
            {
                newListOfPayment.Add(item);
            }
            ListOfPayments = newListOfPayment;
            CheckCounts();
        }
    }
}
