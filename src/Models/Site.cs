/*
 * Full station model that extends SiteSmall with address, contact, product, service and payment
 * details and a favourite toggle command. Properties marked Ignore stay out of SQLite columns. The
 * constructor creates the product, payment and service lists, while StationTimes and ShopTimes
 * start as null.
 */
namespace TorroRel.Models
{
    using System.Collections.Generic;
    using System.Windows.Input;
    using Microsoft.Maui.Devices.Sensors;
    using Newtonsoft.Json;
    using SQLite;
    using TorroRel.ViewModels;

    public class Site : SiteSmall
    {
        [Ignore]
        public string ServicesString { get; set; } = string.Empty;

        [Ignore]
        public string ProductsString { get; set; } = string.Empty;

        /// <summary>
        /// Unlike the two strings above, PaymentsString has no Ignore attribute, so it is mapped as
        /// a column.
        /// </summary>
        public string PaymentsString { get; set; } = string.Empty;

        public string StationNumber { get; set; }

        public string Country { get; set; }

        public string PhoneNumber { get; set; }

        public string Website { get; set; }

        public string EMail { get; set; }

        public bool HasDisturbance { get; set; }

        [Ignore]
        public List<Product> ListOfProducts { get; set; }

        [Ignore]
        public List<Service> ListOfService { get; set; }

        [Ignore]
        public List<Payment> ListOfPayments { get; set; }

        [Ignore]
        public List<string> StationTimes { get; set; }

        [Ignore]
        public List<string> ShopTimes { get; set; }

        public string? StationImage { get; set; }

        /// <summary>
        /// A new Command is built on each read. It runs SetFav, which flips isFav through the
        /// notifying setter in SiteSmall.
        /// </summary>
        public ICommand cmdSetFav => new Command(SetFav);

        public Site()
        {
            ListOfProducts = new List<Product>();
            ListOfPayments = new List<Payment>();
            ListOfService = new List<Service>();
        }

        private void SetFav()
        {
            isFav = !isFav;
        }

        public override string ToString()
        {
            return StationID.ToString();
        }
    }
}
