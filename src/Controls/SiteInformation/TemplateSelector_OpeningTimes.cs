/*
 * Picks one of five opening-time templates for a popStationInfo_VM from three facts: whether every
 * station time is "geschlossen", whether any shop time is not, and whether any listed service has
 * ID 1. When the shop is open, Check247Shop also tests whether each shop entry spans the whole
 * day. The checks run in a fixed order, and the first match decides the template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;
using TorroRel.Models;
using TorroRel.ViewModels;
namespace TorroRel.Controls.SiteInformation
{
    class TemplateSelector_OpeningTimes : DataTemplateSelector
    {
        popStationInfo_VM vm = null;

        public DataTemplate Service247 { get; set; }
        public DataTemplate Automated { get; set; }
        public DataTemplate ShopAndStationDifferentTimes { get; set; }
        public DataTemplate ShopDifferentTimes { get; set; }
        public DataTemplate StationDifferentTimes { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            vm = item as popStationInfo_VM;

            // An empty StationTimes list also counts as automated, because Any returns false.
            bool isAutomated = !vm.StationTimes.Any(x => x != "geschlossen");
            // An empty ShopTimes list counts as closed.
            bool isShopOpen = vm.ShopTimes.Any(x => x != "geschlossen");
            bool Has247Service = vm.ListOfServices.Any(x => x.ID == 1);
            bool Shop247 = false;
            if (isShopOpen)
            {
                try
                {
                    // Shop247 stays false when the shop is closed or when the check throws.
                    Shop247 = Check247Shop(vm.ShopTimes.ToList());
                }
                catch (Exception e) { }
            }

            // Trace: with service 1 and all-day shop entries the result is Service247. With
            // service 1 and a closed shop it is Automated. Without service 1 the shop state alone
            // decides. The only case left is service 1 with an open shop that is not all day:
            // automated stations get ShopDifferentTimes, and all others fall through to the final
            // return.
            if (Has247Service & Shop247)
                return Service247;
            else if (Has247Service && !isShopOpen)
                return Automated;
            else if (!Has247Service & isShopOpen)
                return ShopAndStationDifferentTimes;
            else if (!Has247Service && !isShopOpen)
                return StationDifferentTimes;
            else if (isAutomated)
                return ShopDifferentTimes;

            return ShopAndStationDifferentTimes;

        }

        /// <summary>
        /// Fails on the first entry that is neither "00:00 - 00:00" nor "00:00 - 23:59", so ["00:00
        /// - 23:59","08:00 - 20:00"] returns false at its second entry, and an empty list returns
        /// true.
        /// </summary>
        private bool Check247Shop(List<string> ShopTimes)
        {
            foreach (string time in ShopTimes)
            {
                if (time != "00:00 - 00:00" && time != "00:00 - 23:59")
                    return false;
            }
            return true;
        }
    }
}
