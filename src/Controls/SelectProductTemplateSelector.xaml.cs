/*
 * Chooses the template for a payment view model from its selected pump. Indoor pumps get one of
 * two templates, depending on whether transaction details are present. Any other mode gets
 * SelectableFuel.
 */
using TorroRel.ViewModels;

namespace TorroRel.Controls
{
    public class SelectProductTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SelectableFuel { get; set; }
        public DataTemplate IndoorNoTransaction { get; set; }
        public DataTemplate IndoorWithTransaction { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // An item that is not a Pay_VM throws InvalidCastException here.
            var payvm = (Pay_VM)item;

            // ToUpper makes the match case-insensitive, so "indoor" and "Indoor" both match.
            if (payvm.SelectedPump.mode.ToUpper() == "INDOOR")
            {
                return payvm.SelectedPump.transactionDetails == null ? IndoorNoTransaction : IndoorWithTransaction;
            }

            return SelectableFuel;
        }
    }
}
