/*
 * Chooses how a pump is shown. A mode of exactly "OUTDOOR" gets the selectable fuel template; any
 * other mode counts as indoor and gets one of two templates, depending on whether
 * transactionDetails is null.
 */
using TorroRel.Models.Transactions;

namespace TorroRel.Helper
{
    class SelectFuelTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SelectableFuelTemplate { get; set; }
        public DataTemplate IndoorModeNoTransactionTemplate { get; set; }
        public DataTemplate IndoorModeWithTransactionTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var data = (LANTALORPump)item;
            // The comparison is case-sensitive, so "outdoor" takes the indoor branch.
            if (data.mode == "OUTDOOR") return SelectableFuelTemplate;
            else
            {
                if (data.transactionDetails == null) return IndoorModeNoTransactionTemplate;
                else return IndoorModeWithTransactionTemplate;
            }
        }
    }
}
