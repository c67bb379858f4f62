/*
 * Product with a price string from which two display parts are derived. Setting Price signals
 * changes for all three.
 */
namespace TorroRel.Models
{
    using TorroRel.ViewModels;

    public class ProductWithPrice : BaseViewModel
    {
        private string _Price;

        public string Name { get; set; }

        public int ID { get; set; }

        public string Price
        {
            get => _Price;
            set
            {
                _Price = value;
                OnPropertyChanged(nameof(Price));
                OnPropertyChanged(nameof(PriceRaw));
                OnPropertyChanged(nameof(PriceTenth));
            }
        }

        /// <summary>
        /// "1,789" gives PriceRaw "1.78" and PriceTenth 9. Price needs at least five characters for
        /// both to work.
        /// </summary>
        public string PriceRaw => Price.Replace(',', '.').Substring(0, 4);

        public int PriceTenth => int.Parse(Price.Substring(4));

        public DateTime TransferTime { get; set; }

        public int Order { get; set; }
    }
}
